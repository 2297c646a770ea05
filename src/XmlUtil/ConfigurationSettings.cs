/*
 * A missing or empty setting returns default_value as given. Otherwise the value comes back
 * trimmed, so all-space text becomes empty.
 */
using System.Configuration;

namespace Com.XmlUtil
{
    public static class ConfigurationSettings
    {
        public static string AppSettings(string key, string default_value)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(value))
            {
                return default_value;
            }

            return value.Trim();
        }
    }
}
