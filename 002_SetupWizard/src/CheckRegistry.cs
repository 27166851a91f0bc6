/*
 * Answers two yes/no questions from HKEY_LOCAL_MACHINE: whether a value exists under a key, both
 * named by decrypted strings, and whether one fixed key exists.
 */
using Microsoft.Win32;

namespace SetupWizard
{
    public class CheckRegistry 
    {
        public static bool IsRegistered()
        {
            // A missing key gives false. Otherwise the result is true only when the value exists,
            // whatever data it holds.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(Crypt.Decrypt("w2V+9ObNovAQerJ3qWKRSA=="));
            if (rk == null)
                return false;
            if (rk.GetValue(Crypt.Decrypt("D3W9oqLmaHQ=")) != null)
            {
                rk.Close();
                return true;
            }
            rk.Close();
            return false;           
        }

        public static bool IsKaraokeInstalled()
        {         
            RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Karaoke-DX");
            if (rk == null)
                return false;           
            rk.Close();
            return true;            
        }
    }
}
