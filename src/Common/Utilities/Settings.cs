/*
 * Looks up each outside service's address, key or account in appSettings by a fixed key, on every
 * call and with nothing held here, so a key that is missing gives the caller null.
 */
using System.Configuration;
using System.Net;

namespace Common.Utilities
{
    /// <summary>
    /// The addresses and keys of the outside services, read from Web.config's appSettings.
    /// </summary>
    public static class Settings
    {
        public static bool EnableProxy()
        {
            // A missing key (null) or any text that bool.TryParse rejects leaves the proxy off, so
            // only a value that parses as true turns it on.
            return bool.TryParse(ConfigurationManager.AppSettings["EnableProxy"], out var enabled) && enabled;
        }

        /// <summary>
        /// Makes a new proxy on each call; callers check EnableProxy first, as SnowIncidentService
        /// does.
        /// </summary>
        public static IWebProxy GetProxy()
        {
            return new WebProxy(ConfigurationManager.AppSettings["ProxyUri"]);
        }

        /// <summary>
        /// Ends with "q=", so the escaped utterance is appended to it.
        /// </summary>
        public static string GetLuisUri()
        {
            return ConfigurationManager.AppSettings["LuisUri"];
        }

        public static string GetTranslatorUri()
        {
            return ConfigurationManager.AppSettings["TranslatorUri"];
        }

        public static string GetTokenUri()
        {
            return ConfigurationManager.AppSettings["TranslatorTokenUri"];
        }

        public static string GetTranslatorClientSecret()
        {
            return ConfigurationManager.AppSettings["TranslatorClientSecret"];
        }

        public static string GetSnowUri()
        {
            return ConfigurationManager.AppSettings["SnowInstanceUri"];
        }

        public static string GetSnowUser()
        {
            return ConfigurationManager.AppSettings["SnowUser"];
        }

        public static string GetSnowPassword()
        {
            return ConfigurationManager.AppSettings["SnowPassword"];
        }
    }
}
