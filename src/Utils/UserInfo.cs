/*
 * Keeps named values in the executable's appSettings in encrypted form. Reads decrypt a stored
 * entry and fall back to an empty string. Writes encrypt a value, replace any existing entry, save
 * the file and refresh the cached section so the next read sees the new value.
 */
using System;
using System.Configuration;

namespace PeltaVio.Utils
{
    class UserInfo
    {
        public static String GetSettingString(string settingName)
        {
            try
            {
                string sValue = ConfigurationManager.AppSettings[settingName];
                // A missing key, an empty value, or any exception raised while reading or
                // decrypting all return an empty string.
                if (sValue == null) { return ""; }
                if ("".Equals(sValue)) { return ""; }
                String value = DesUtil.Decrypt(sValue, "YOUR_KEY");
                return value;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static void UpdateSettingString(string settingName, string valueName)
        {
            var conf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (ConfigurationManager.AppSettings[settingName] != null)
            {
                conf.AppSettings.Settings.Remove(settingName);
            }
            var encryptValueName = DesUtil.Encrypt(valueName, "YOUR_KEY");
            conf.AppSettings.Settings.Add(settingName, encryptValueName);
            conf.Save(ConfigurationSaveMode.Modified);
            // Without this refresh, ConfigurationManager.AppSettings keeps its cached copy, and
            // GetSettingString would return the old value.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
