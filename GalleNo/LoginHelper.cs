/*
 * Decides whether to show a login window. It is never shown while a network is available;
 * otherwise it is shown at most once per 72 hours, tracked by a timestamp under the current user's
 * registry key.
 */
using System;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace GalleNo
{
    public class LoginHelper
    {
        const string RegistryPath = @"Software\Garreren\GarneRex";
        const string LastLoginCheckKey = "LastLoginCheck";

        public static bool LoginWindowDisplayStatus()
        {
            // GetIsNetworkAvailable is true when any interface is up; it does not confirm that the
            // internet can be reached.
            if (HasInternetConnected())
                return false;

            RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath);

            // A missing or unparseable value fails TryParse, and the code falls through to show
            // the window.
            if (DateTime.TryParse(key.GetValue(LastLoginCheckKey) as string, out var lastCheck))
            {
                if ((DateTime.Now - lastCheck).TotalHours < 72)
                {
                    //No need to show the login window until next 72hrs
                    key.Close();
                    return false;    
                }
            }

            // The "o" format parses back reliably, and writing it before returning starts the next
            // 72-hour window.
            key.SetValue(LastLoginCheckKey, DateTime.Now.ToString("o")); // ISO format
            key.Close();

            return true;  
        }

        private static bool HasInternetConnected()
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
            catch
            {
                return false;
            }
        }
    }
}
