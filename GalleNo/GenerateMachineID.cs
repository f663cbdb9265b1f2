/*
 * Builds a machine fingerprint from five hardware identifiers: the processor ID, a MAC address,
 * the motherboard serial, the system volume serial and a physical disk serial. The values come
 * from WMI queries and the network stack and are joined in that fixed order. Each private getter
 * handles its own exceptions and returns an empty string, so a component that is missing or cannot
 * be read shortens the fingerprint instead of throwing. GetHashedMachineId hashes the joined
 * string, so callers that compare stored IDs depend on both the order and the set of parts staying
 * the same.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;
using System.Security.Cryptography;

namespace GalleNo
{
    public class GenerateMachineID
    {
        /// <summary>
        /// retrieve the machine id always, without having any dependency on reading from file
        /// Processor ID + MAC Address + Motherboard Serial No + System Drive Serial No + Physical Drive Serial No.
        /// </summary>
        public static string GetMachineIDInternally()
        {
            // No separator goes between the parts, so a change in any one component, including it
            // becoming empty, gives a different ID.
            StringBuilder machineID = new StringBuilder();

            string processorId = GetProcID();
            machineID.Append(processorId);
            string macAddress = GetMacAddress();
            machineID.Append(macAddress);
            string motherboardSerial = GetMotherboardSerial();
            machineID.Append(motherboardSerial);
            string systemDriveSerial = GetSystemDriveSerial();
            machineID.Append(systemDriveSerial);
            string physicalDriveSerial = GetPhysicalDriveSerial();
            machineID.Append(physicalDriveSerial);

            return machineID.ToString();
        }

        private static string GetProcID()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                {
                    // Only the first row returned is read; on a machine with several processors
                    // the later ones are ignored.
                    foreach (ManagementBaseObject obj in searcher.Get())
                    {
                        ManagementObject mgmtObj = (ManagementObject)obj;
                        // A null property value becomes an empty string rather than failing the
                        // append.
                        return mgmtObj["ProcessorId"]?.ToString() ?? string.Empty;
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            // Reached when the query returns no rows at all.
            return string.Empty;
        }

        /// <summary>
        /// Get the MAC address of the first active Ethernet or Wi-Fi adapter.
        /// </summary>
        private static string GetMacAddress()
        {
            try
            {
                // Interfaces are tried in the order the OS lists them, so the chosen adapter can
                // change if that order or the set of active adapters changes.
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Filter for real network adapters (not loopback, tunnel, virtual etc.)
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                        nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        if (nic.OperationalStatus == OperationalStatus.Up)
                        {
                            // PhysicalAddress.ToString gives uppercase hex digits with no
                            // separators, so a six-byte address becomes twelve characters.
                            return nic.GetPhysicalAddress().ToString();
                        }
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            // Reached when no Ethernet or Wi-Fi adapter is up, for example when all adapters are
            // disabled.
            return string.Empty;
        }

        /// <summary>
        /// Serial number of the motherboard
        /// </summary>
        private static string GetMotherboardSerial()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
                {
                    foreach (ManagementBaseObject obj in searcher.Get())
                    {
                        ManagementObject mgmtObj = (ManagementObject)obj;
                        return mgmtObj["SerialNumber"]?.ToString() ?? string.Empty;
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Volume Serial Number of the Windows System Drive (C: if not set)
        /// </summary>
        private static string GetSystemDriveSerial()
        {
            try
            {
                // "C:" is used only when the variable is unset; the drive letter, such as "C:",
                // becomes the DeviceID key in the WMI object path.
                string systemDrive = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
                ManagementObject disk = new ManagementObject($@"Win32_LogicalDisk.DeviceID='{systemDrive}'");
                // Get binds the object to WMI and throws if no such drive exists; the catch turns
                // that into an empty string.
                disk.Get();
                return disk["VolumeSerialNumber"]?.ToString() ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Device serial number of the first fixed physical drive (HDD/SSD) that has one
        /// </summary>
        private static string GetPhysicalDriveSerial()
        {
            try
            {
                // Only disks that report this media type are enumerated; drives reporting any
                // other media type are skipped.
                string query = "SELECT SerialNumber FROM Win32_DiskDrive WHERE MediaType='Fixed hard disk media'";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementBaseObject obj in searcher.Get())
                    {
                        ManagementObject disk = (ManagementObject)obj;
                        string serial = disk["SerialNumber"]?.ToString();
                        // Disks with a null or empty serial are skipped so that a later disk with
                        // a serial can still be used.
                        if (!string.IsNullOrEmpty(serial))
                        {
                            // Trim removes surrounding whitespace, so padding in the reported
                            // serial does not change the ID.
                            return serial.Trim();
                        }
                    }
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// SHA-256 hash of the machine id, Base64 encoded
        /// </summary>
        public static string GetHashedMachineId()
        {
            string rawId = GetMachineIDInternally();
            using (SHA256 sha256 = SHA256.Create())
            {
                // SHA-256 gives 32 bytes, which Base64 encodes as a fixed 44 characters however
                // long the raw ID is.
                byte[] bytes = Encoding.UTF8.GetBytes(rawId);
                return Convert.ToBase64String(sha256.ComputeHash(bytes));
            }
        }
    }
}
