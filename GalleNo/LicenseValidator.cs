/*
 * Decides whether the product may run, using a fixed calendar cutoff and a trial file in the
 * current user's roaming application data. The trial file ties the trial to one machine and dates
 * it by the file's creation time. It holds the hashed machine ID, AES-encrypted and Base64
 * encoded; the first check on a machine writes it, and later checks decrypt it and compare.
 * ExpiryDate is shared state: IsProductAlive sets it to the cutoff, and ValidateTrialIntegrity
 * sets it 15 days ahead when no file exists, so its value depends on which ran last.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GalleNo
{
    public static class LicenseValidator
    {
        private static readonly string TrialFileName = "trial_info.dat";
        private static readonly string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static readonly string TrialFilePath = Path.Combine(AppDataPath, "GarneRex", TrialFileName);
        /// <summary>
        /// Holds DateTime.MinValue until one of the methods assigns it.
        /// </summary>
        public static DateTime ExpiryDate { get; private set; }

        public static bool IsProductAlive()
        {
            DateTime today = DateTime.Today;
            // Today has no time part and the cutoff is midnight, so the cutoff day itself still
            // passes.
            ExpiryDate = new DateTime(2025, 11, 30);
            return today <= ExpiryDate;
        }

        /// <summary>
        /// Compare generated machine id with encrypted content of the trial info file
        /// </summary>
        private static bool IsTrialAllowedForThisMachine()
        {
            try
            {
                // Any exception from hashing, file access or decryption ends in the catch below
                // and denies the trial.
                string machineId = GenerateMachineID.GetHashedMachineId();
                // Creates the GarneRex folder so that the first write cannot fail on a missing
                // directory.
                Directory.CreateDirectory(Path.GetDirectoryName(TrialFilePath));

                // Read & validate stored machine ID hash
                if (File.Exists(TrialFilePath))
                {
                    string storedData = File.ReadAllText(TrialFilePath);
                    string storedMachineId = DecryptString(storedData);
                    // This is an exact string match of the Base64 hashes, so any change in a
                    // hardware component makes it false.
                    return storedMachineId == machineId;
                }
                else
                {
                    // File does not exist, save it with this machine ID
                    string encrypted = EncryptString(machineId);
                    // Writing the file also sets the creation time that ValidateTrialIntegrity
                    // later reads as the trial start.
                    File.WriteAllText(TrialFilePath, encrypted);
                    return true;
                }
            }
            catch(Exception ex)
            {
                // Also reached when a damaged file fails Base64 decoding or the decryption padding
                // check.
                return false;
            }
        }

        /// <summary>
        /// secondary validation for the trial activation
        /// </summary>
        private static bool ValidateTrialIntegrity()
        {
            try
            {
                FileInfo fileInfo = new FileInfo(TrialFilePath);
                if (fileInfo.Exists)
                {
                    DateTime created = fileInfo.CreationTime;
                    // Example: with a file created on day 1, day 16 gives a gap of 15 and passes,
                    // while day 17 gives 16 and fails; a creation date later than today also
                    // fails.
                    DateTime today = DateTime.Today;

                    // Future time check (if user moved time forward then moved to backward. Avoid it)
                    if (created.Date > today.Date)
                        return false;

                    // Trial expired check
                    if ((today.Date - created.Date).TotalDays > 15)
                        return false;
                }
                else
                {
                    // When no file exists, the 15 days are counted from the day of this call.
                    ExpiryDate = DateTime.Today.AddDays(15); // Set expiry date for 15 days trial
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The key is the SHA-256 of a fixed passphrase, which gives a 32-byte AES-256 key. The IV
        /// is sixteen zero bytes, so the same input always gives the same ciphertext. Both must
        /// match DecryptString.
        /// </summary>
        private static string EncryptString(string text)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("YOUR_TRIAL_FILE_PASSPHRASE"));
                aes.IV = new byte[16];

                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
        }

        private static string DecryptString(string encryptedText)
        {
            // Input that is not Base64 throws FormatException, and a different key or altered data
            // throws during TransformFinalBlock; callers rely on catching these.
            byte[] cipherBytes = Convert.FromBase64String(encryptedText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("YOUR_TRIAL_FILE_PASSPHRASE"));
                aes.IV = new byte[16];

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] decryptedBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    return System.Text.Encoding.UTF8.GetString(decryptedBytes);
                }
            }
        }
    }
}
