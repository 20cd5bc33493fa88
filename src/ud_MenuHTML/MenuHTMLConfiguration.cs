/*
 * Wraps a module's settings Hashtable and turns it into typed, read-only menu options. The
 * Hashtable constructor stores the table and parses every option once through WebUtils helpers,
 * each with its own fallback value. Callers then only read the properties, and nothing is re-read
 * from the table later. The parameterless constructor skips parsing entirely, so an instance built
 * that way holds only type defaults until it is replaced. ImageDirectory is the one property that
 * reads application configuration rather than the module settings.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using mojoPortal.Business;
using mojoPortal.Web.Framework;

namespace ud_MenuHTML
{
    public class MenuHTMLConfiguration
    {
        /// <summary>
        /// Every field keeps its type default: strings are null and all flags are false, including
        /// UseArtisteer and UseMouseOut, whose parsed fallbacks are true.
        /// </summary>
        public MenuHTMLConfiguration()
        {
        }

        /// <summary>
        /// Throws ArgumentException when settings is null.
        /// </summary>
        public MenuHTMLConfiguration(Hashtable settings)
        {
            if (settings == null)
            {
                throw new ArgumentException("must pass in a hashtable of settings");
            }
            _settings = settings;
            // LoadSettings reads _settings, so it must run after the assignment above.
            LoadSettings();

        }


        #region Private Instance Fields

        private Hashtable _settings;

        #endregion

        #region Public Instance Properties


        public string HeaderText
        {
            get { return _headerText; }
        }


        public string FooterText
        {
            get { return _footerText; }
        }

        public bool UseMenuContext
        {
            get { return _usemenucontext; }
        }

        public bool UseArtisteer
        {
            get { return _useartisteer; }
        }
        public bool UseMouseOut
        {
            get { return _useMouseOut; }
        }

        /// <summary>
        /// A read-only alias of UseMouseOut.
        /// </summary>
        public bool UseMouseOutMenu
        {
            get { return _useMouseOut; }
        }

        public string ImageDirectory
        {
            // Read from application configuration on every access, not from module settings; the
            // AppSettings indexer yields null when the key is absent.
            get { return System.Configuration.ConfigurationManager.AppSettings["ArticleImagesFolder"]; }
        }
        #endregion

        #region Private Instance Methods

        private void LoadSettings()
        {


            // The last argument of each parse call is the value used as the fallback for that
            // option.
            _headerText = WebUtils.ParseStringFromHashtable(_settings, "HeaderTextSetting", string.Empty);
            _footerText = WebUtils.ParseStringFromHashtable(_settings, "FooterTextSetting", string.Empty);
            _usemenucontext = WebUtils.ParseBoolFromHashtable(_settings, "UseMenuContextSetting", false);
            UseIcons = WebUtils.ParseBoolFromHashtable(_settings, "UseIconSetting", false);
            // Artisteer markup and mouse-out behaviour fall back to true, while the menu-context
            // and icon flags fall back to false.
            _useartisteer = WebUtils.ParseBoolFromHashtable(_settings, "UseArtisteerSetting", true);
            _useMouseOut = WebUtils.ParseBoolFromHashtable(_settings, "UseMouseOutMenuSetting", true);
            CustomCssClass = WebUtils.ParseStringFromHashtable(_settings, "CustomCssClassSetting", String.Empty);

        }

        #endregion

        #region Private Instance Variables

        private string _headerText;
        private string _footerText;
        private bool _usemenucontext;
        private bool _useartisteer;
        private bool _useMouseOut;

        #endregion

        #region Other Properties

        /// <summary>
        /// Returns the same value as UseIcons.
        /// </summary>
        public bool UseIconSetting
        {
            get { return UseIcons; }
        }

        /// <summary>
        /// CustomCssClass and UseIcons have public setters, so callers can change them after
        /// loading, unlike the other options.
        /// </summary>
        public string CustomCssClass { get; set; }

        public bool UseIcons { get; set; }

        #endregion
    }
}
