using System;
using System.Collections;
using mojoPortal.Web.Framework;

namespace ud_MenuHTML
{
    /// <summary>
    /// Read-only view of one module's settings. Any key that is absent keeps the default below:
    /// false for flags and an empty string for texts.
    /// </summary>
    public class MenuHTMLConfiguration
    {
        public MenuHTMLConfiguration()
        { 
            //no op
        }

        /// <summary>
        /// Throws ArgumentException when settings is null. The parameterless constructor gives all
        /// defaults.
        /// </summary>
        public MenuHTMLConfiguration(Hashtable settings)
        {

            LoadSettings(settings);

        }

        private void LoadSettings(Hashtable settings)
        {
            if (settings == null)
            {
                throw new ArgumentException("must pass in a hashtable of settings");
            }

            // Stored as the raw string, and MenuEdit appends it straight onto the panel's
            // CssClass.
            if (settings.Contains("CustomCssClassSetting"))
            {
                customCssClass = settings["CustomCssClassSetting"].ToString();
            }
            // Each current default is passed back in, so a missing or unparseable value leaves the
            // field unchanged.
            useMenuContext = WebUtils.ParseBoolFromHashtable(settings, "UseMenuContextSetting", useMenuContext);
            useMouseOutMenu = WebUtils.ParseBoolFromHashtable(settings, "UseMouseOutMenuSetting", useMouseOutMenu);
            useArtisteer = WebUtils.ParseBoolFromHashtable(settings, "UseArtisteerSetting", useArtisteer);
            useIconSetting = WebUtils.ParseBoolFromHashtable(settings, "UseIconSetting", useIconSetting);
            if (settings.Contains("HeaderTextSetting"))
            {
                headerText = settings["HeaderTextSetting"].ToString();
            }
            if (settings.Contains("FooterTextSetting"))
            {
                footerText = settings["FooterTextSetting"].ToString();
            }
        }

        private bool useMenuContext = false;
        private bool useMouseOutMenu = false;
        private bool useArtisteer = false;
        private string customCssClass = string.Empty;
        private bool useIconSetting = false;
        private string headerText = string.Empty;
        private string footerText = string.Empty;

        public string CustomCssClass
        {
            get { return customCssClass; }
        }

        /// <summary>
        /// Controls whether the parent picker is shown on the edit page.
        /// </summary>
        public bool UseMenuContext
        {
            get { return useMenuContext; }
        }

        public bool UseMouseOutMenu
        {
            get { return useMouseOutMenu; }
        }

        public bool UseArtisteer
        {
            get { return useArtisteer; }
        }

        public string HeaderText
        {
            get { return headerText; }
        }

        public string FooterText
        {
            get { return footerText; }
        }

        public bool UseIconSetting
        {
            get { return useIconSetting; }
        }
    }
}
