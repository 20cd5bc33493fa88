// Stand-in for the host CMS (not its code): the helpers that the menu module calls.
using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace mojoPortal.Web.Framework
{
    public static class WebUtils
    {
        public static string ParseStringFromHashtable(Hashtable settings, string key, string defaultIfNotFound)
        {
            return settings != null && settings[key] != null ? settings[key].ToString() : defaultIfNotFound;
        }

        /// <summary>
        /// "true" or "false" in any case; anything else gives defaultIfNotFound.
        /// </summary>
        public static bool ParseBoolFromHashtable(Hashtable settings, string key, bool defaultIfNotFound)
        {
            bool result;
            return bool.TryParse(ParseStringFromHashtable(settings, key, null), out result) ? result : defaultIfNotFound;
        }

        public static int ParseInt32FromQueryString(string paramName, int defaultIfNotFound)
        {
            int result;
            return int.TryParse(HttpContext.Current.Request.QueryString[paramName], NumberStyles.Integer, CultureInfo.InvariantCulture, out result)
                ? result : defaultIfNotFound;
        }

        /// <summary>
        /// With requirePositive, a value below 1 gives defaultIfNotFound too.
        /// </summary>
        public static int ParseInt32FromQueryString(string paramName, bool requirePositive, int defaultIfNotFound)
        {
            int result = ParseInt32FromQueryString(paramName, defaultIfNotFound);
            return requirePositive && result < 1 ? defaultIfNotFound : result;
        }

        public static Guid ParseGuidFromQueryString(string paramName, Guid defaultIfNotFound)
        {
            Guid result;
            return Guid.TryParse(HttpContext.Current.Request.QueryString[paramName], out result) ? result : defaultIfNotFound;
        }

        /// <summary>
        /// Sends the browser to url and ends the request.
        /// </summary>
        public static void SetupRedirect(Control control, string url)
        {
            control.Page.Response.Redirect(url, true);
        }
    }

    /// <summary>
    /// Reads appSettings.
    /// </summary>
    public static class ConfigHelper
    {
        public static bool GetBoolProperty(string key, bool defaultValue)
        {
            bool result;
            return bool.TryParse(ConfigurationManager.AppSettings[key], out result) ? result : defaultValue;
        }

        public static int GetIntProperty(string key, int defaultValue)
        {
            int result;
            return int.TryParse(ConfigurationManager.AppSettings[key], out result) ? result : defaultValue;
        }
    }

    public static class ExtensionMethods
    {
        public static string ToInvariantString(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
