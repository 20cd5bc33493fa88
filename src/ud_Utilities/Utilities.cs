using System;
using System.Configuration;
using System.Web;
using System.Web.UI.WebControls;

namespace ud_Utilities
{
    /// <summary>
    /// Helpers shared by the admin pages: delete confirmation, upload checks against app settings,
    /// and image sizes.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The control's click asks message in a browser confirm and goes on only on OK.
        /// </summary>
        public static void AddConfirmButton(WebControl control, string message)
        {
            control.Attributes["onclick"] = "if (!confirm('" + HttpUtility.JavaScriptStringEncode(message) + "')) return false;";
        }

        /// <summary>
        /// True when extension is one of the list in the app setting appSettingKey (its entries
        /// split by '|', ',' or ';'), ignoring case.
        /// </summary>
        public static bool IsValidFileExtension(string extension, string appSettingKey)
        {
            string allowed = ConfigurationManager.AppSettings[appSettingKey] ?? string.Empty;
            foreach (string item in allowed.Split(new char[] { '|', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (string.Equals(item.Trim(), extension, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when sizeKb is not over the KB in the app setting appSettingKey.
        /// </summary>
        public static bool IsValidFileSize(double sizeKb, string appSettingKey)
        {
            double maxKb;
            double.TryParse(ConfigurationManager.AppSettings[appSettingKey], out maxKb);
            return sizeKb <= maxKb;
        }

        /// <summary>
        /// Sets width and height to the largest size within maxWidth x maxHeight that keeps the
        /// image's ratio, or to 0 x 0 when no resize is wanted: the image fits already, or a limit
        /// is 0.
        /// </summary>
        public static void ResizeImage(ref int width, ref int height, int maxWidth, int maxHeight, int imageWidth, int imageHeight)
        {
            width = 0;
            height = 0;
            if (maxWidth <= 0 || maxHeight <= 0 || (imageWidth <= maxWidth && imageHeight <= maxHeight))
                return;

            double ratio = Math.Min((double)maxWidth / imageWidth, (double)maxHeight / imageHeight);
            width = Math.Max(1, (int)(imageWidth * ratio));
            height = Math.Max(1, (int)(imageHeight * ratio));
        }
    }
}
