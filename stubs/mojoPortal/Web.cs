// Stand-in for the host CMS (not its code): the page, module and control classes that the menu
// module builds on. A signed-in user is an editor.
using System;
using System.Collections;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using mojoPortal.Business;
using mojoPortal.Web.Framework;

namespace mojoPortal.Web
{
    public class mojoBasePage : Page
    {
        protected SiteSettings siteSettings = new SiteSettings();

        public bool AllowSkinOverride { get; set; }

        /// <summary>
        /// The application's root URL, without a trailing slash.
        /// </summary>
        public string SiteRoot
        {
            get { return Request.ApplicationPath.TrimEnd('/'); }
        }

        public string ImageSiteRoot
        {
            get { return SiteRoot; }
        }

        public string PageTitle
        {
            get { return Title; }
            set { Title = value; }
        }

        public bool UserCanEditPage()
        {
            return Request.IsAuthenticated;
        }

        public bool UserCanViewPage()
        {
            return Request.IsAuthenticated;
        }

        public bool UserCanEditModule(int moduleId)
        {
            return Request.IsAuthenticated;
        }

        /// <summary>
        /// The stand-in's layout has no page menu and no side columns.
        /// </summary>
        public void SuppressPageMenu()
        {
        }

        protected void LoadSideContent(bool showLeft, bool showRight, bool showTop, bool showBottom, int showCenter)
        {
        }
    }

    /// <summary>
    /// A module on a page: the host sets ModuleId, and Settings are that module's settings.
    /// </summary>
    public class SiteModuleControl : UserControl
    {
        private Hashtable settings;

        public int ModuleId { get; set; }

        public Hashtable Settings
        {
            get { return settings ?? (settings = ModuleSettings.GetModuleSettings(ModuleId)); }
        }

        public string SiteRoot
        {
            get { return Request.ApplicationPath.TrimEnd('/'); }
        }

        public string ImageSiteRoot
        {
            get { return SiteRoot; }
        }
    }

    public static class SiteUtils
    {
        public static string FormatPageTitle(SiteSettings siteSettings, string title)
        {
            return title;
        }

        public static string GetCurrentPageUrl()
        {
            return HttpContext.Current.Request.RawUrl;
        }
    }

    /// <summary>
    /// Reads appSettings.
    /// </summary>
    public static class WebConfigSettings
    {
        public static string EditContentImage
        {
            get { return ConfigurationManager.AppSettings["EditContentImage"]; }
        }

        public static string DeleteLinkImage
        {
            get { return ConfigurationManager.AppSettings["DeleteLinkImage"]; }
        }
    }
}

namespace mojoPortal.Web.UI
{
    public class mojoPanel : Panel
    {
    }

    public class ModulePanel : Panel
    {
        public int ModuleId { get; set; }
    }

    public class mojoButton : Button
    {
    }

    /// <summary>
    /// Shows editors a link, EditText, to EditUrl for this page and the module that holds it.
    /// </summary>
    public class ModuleTitleControlCustom : Control
    {
        public string EditText { get; set; }

        public string EditUrl { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            Control module = Parent;
            while (module != null && !(module is SiteModuleControl))
            {
                module = module.Parent;
            }
            if (module == null || !Page.Request.IsAuthenticated)
                return;

            writer.AddAttribute(HtmlTextWriterAttribute.Href, EditUrl + "?pageid=" + WebUtils.ParseInt32FromQueryString("pageid", -1).ToInvariantString()
                + "&mid=" + ((SiteModuleControl)module).ModuleId.ToInvariantString());
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ModuleEditLink");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(EditText ?? string.Empty);
            writer.RenderEndTag();
        }
    }
}

namespace mojoPortal.Web.Controls
{
    public class CornerRounderTop : Control
    {
    }

    public class CornerRounderBottom : Control
    {
    }

    public class mojoGridView : GridView
    {
    }

    /// <summary>
    /// Shows the global resource ConfigKey of the file ResourceFile.
    /// </summary>
    public class SiteLabel : Label
    {
        public string ResourceFile { get; set; }

        public string ConfigKey { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Text = HttpContext.GetGlobalResourceObject(ResourceFile, ConfigKey) as string;
        }
    }
}
