/*
 * Renders a navigation menu for one module instance into a Literal. Each load rebuilds the
 * configuration from the module's Settings, sets the labels and container visibility, and then
 * builds the markup. When UseMenuContext is false, the markup is a flat list from BindMenuHTML.
 * Otherwise it is a category tree up to three levels deep, built by PopulateRootCategories,
 * PopulateChildNode and PopulateLevel3ChildNode. In the tree, a "current" flag travels upward
 * through out parameters so ancestors of the page being viewed are highlighted. All data comes
 * from the DBMenuHTML repository, and names and links are HTML-encoded before they enter the
 * markup.
 */
using System;
using System.Web.UI.HtmlControls;
using mojoPortal.Web;
using mojoPortal.Web.UI;
using mojoPortal.Web.Controls;
using mojoPortal.Business.WebHelpers;
using System.Text;
using System.Collections.Generic;
using ud_MenuHTML.Business;

namespace ud_MenuHTML
{
    public class MenuHTMLModule : SiteModuleControl
    {
        #region Protected or Public Properties

        protected ModulePanel pnlContainer;
        protected mojoPanel mp1;
        protected CornerRounderTop ctop1;
        protected System.Web.UI.WebControls.Panel pnlWrapper;
        protected ModuleTitleControlCustom Title1;
        protected mojoPortal.Web.UI.mojoPanel MojoPanel1;
        protected HtmlGenericControl divmenuhtml;
        protected System.Web.UI.WebControls.Label lblHeader;
        protected System.Web.UI.WebControls.Literal ltrMenu;
        protected System.Web.UI.WebControls.Label lblFooter;
        protected HtmlGenericControl divmenucontexthtml;
        protected System.Web.UI.WebControls.Label lblltitle;
        protected System.Web.UI.WebControls.Literal ltrMenuContext;
        protected CornerRounderBottom cbottom1;

        #endregion

        #region Private Properties

        /// <summary>
        /// Starts as a settings-less instance; LoadSettings replaces it before PopulateLabels or
        /// PopulateControls read it.
        /// </summary>
        private MenuHTMLConfiguration config = new MenuHTMLConfiguration();
        /// <summary>
        /// Parent key passed to GeteStoreRootCategoriesByModuleID to select the first level of the
        /// category tree.
        /// </summary>
        private System.Guid RootParentGuid = new System.Guid("9774816E-46DF-4506-91A3-8986D7BFD497");
        private readonly DBMenuHTML repository = new DBMenuHTML();
        #endregion

        #region OnInit

        override protected void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Page_Load is attached by hand here and is virtual, so subclasses can override it.
            this.Load += new EventHandler(this.Page_Load);

            // In module controls that inherit SiteModuleControl this is a minor optimization
            // When view state isn't needed it should be disabled, especially on controls
            // which might be extended by custom versions created by developers
            // view state only wastes bandwith in these cases
            this.EnableViewState = false;

        }

#endregion

        #region Event Handlers

        /// <summary>
        /// Settings, labels and the menu markup are applied on every request because view state is
        /// off.
        /// </summary>
        protected virtual void Page_Load(Object sender, EventArgs e)
        {
            // The order matters, because LoadSettings replaces config and the next two calls read
            // it. Run earlier, they would see the default instance, with UseMenuContext false and
            // HeaderText null.
            this.LoadSettings();
            PopulateLabels();
            PopulateControls();
        }

        #endregion

        private void SetupScript()
        {
        }

        private void PopulateControls()
        {

            // The same flag decides in PopulateLabels which container is visible, so only the
            // literal filled here is shown.
            if (config.UseMenuContext)
                this.BindMenuContextHtml();
            else
                this.BindMenuHTML();
            



        }

        private void BindMenuHTML()
        {
            List<tbl_MenuHTML> items = repository.GetAll(this.ModuleId);
            StringBuilder sb = new StringBuilder();
            int i;
            if (config.UseArtisteer)
            {
                sb.Append("<div class='art-nav'><div class='l'></div><div class='r'></div>");
                // The ul id is the numeric module id, which gives each module instance on a page
                // its own id.
                sb.Append("<ul id='" + this.ModuleId + "' class='art-menu'>");
            }
            else{
                sb.Append("<ul id='" + this.ModuleId + "' class='menuhtml'>");
            }

            if (items.Count > 0)
            {
                // i counts only rendered items, so the item classes stay consecutive when items
                // are skipped. For example, with A hidden, B and C shown to an anonymous user, B
                // gets item0 and C gets item1.
                i = 0;
                if (config.UseIconSetting)
                {
                    foreach(tbl_MenuHTML item in items)
                    {
                        // Items flagged HideUnauthenticate are left out for anonymous requests,
                        // and i is not advanced.
                        if (item.HideUnauthenticate && !Request.IsAuthenticated)
                            continue;

                        sb.Append("<li class='item" + i + "'>");

                        // The image path is ImageSiteRoot, "/", the ArticleImagesFolder setting
                        // and ImageUrl joined in that order, with no separator added between the
                        // folder and ImageUrl.
                        if (item.ImageUrl != string.Empty)
                            sb.Append("<img src='" + System.Web.HttpUtility.HtmlEncode(ImageSiteRoot + "/" + System.Configuration.ConfigurationManager.AppSettings["ArticleImagesFolder"] + item.ImageUrl) + "' alt='' />");

                        // Link, target and name are HTML-encoded because they go into
                        // single-quoted attributes and element text.
                        sb.Append("<a href='" + System.Web.HttpUtility.HtmlEncode(item.Link) + "' target='" + System.Web.HttpUtility.HtmlEncode(item.Target) + "' ><span class='l'></span><span class='r'></span><span class='t'>" + System.Web.HttpUtility.HtmlEncode(item.Name) + "</span></a>");
                        sb.Append("</li>");
                        i++;
                    }
                }
                else
                {
                    foreach (tbl_MenuHTML item in items)
                    {
                        if (item.HideUnauthenticate && !Request.IsAuthenticated)
                            continue;

                        // Same markup as the icon branch, without the img element.
                        sb.Append("<li class='item" + i + "'><a href='" + System.Web.HttpUtility.HtmlEncode(item.Link) + "' target='" + System.Web.HttpUtility.HtmlEncode(item.Target) + "' ><span class='l'></span><span class='r'></span><span class='t'>" + System.Web.HttpUtility.HtmlEncode(item.Name) + "</span></a>");
                        sb.Append("</li>");
                        i++;
                    }
                }

            }

            sb.Append("</ul>");
            // Closes the art-nav wrapper; the opening and closing both test UseArtisteer, so the
            // markup stays balanced.
            if (config.UseArtisteer)
                sb.Append("</div>");

            // With no items, or all of them hidden, the output is still an empty ul, plus the
            // wrapper when Artisteer is on.
            ltrMenu.Text = sb.ToString();
            
        }

        #region Construct MenuContext Navigation

        private void BindMenuContextHtml()
        {
            ltrMenuContext.Text = PopulateRootCategories();
        }

        /// <summary>
        /// Builds the first level, and each root's subtree comes from PopulateChildNode.
        /// </summary>
        private string PopulateRootCategories()
        {
            StringBuilder navStructure = new StringBuilder();
            
            navStructure.Append("<div id='top-navigation-menu' class='subMenu clearfix'>");
            navStructure.Append("<div id='sublevel1' class='sublevel1' >");
            navStructure.Append("<ul class='menu'>");

            // Root categories of this module under RootParentGuid; each becomes one top-level li.
            var rootnodeList = repository.GeteStoreRootCategoriesByModuleID(base.ModuleId, RootParentGuid);
            for (int i = 0; i < rootnodeList.Count; i++)
            {
                // The class alternates by zero-based index: indexes 0, 2, … get "event " and
                // indexes 1, 3, … get "odd ".
                string classodd = "odd ";
                if (i % 2 == 0)
                    classodd = "event ";

                navStructure.Append("<li class='" + classodd + "menu-item'>");

                bool iscurrent = false;
                // Child markup is built before the root anchor because it reports through
                // iscurrent whether any descendant link matches the request.
                string childNodeString = PopulateChildNode(rootnodeList[i].Guid, i, out iscurrent);
                // An exact string match against Request.RawUrl, which includes the query string. A
                // link "/shop" is therefore not current for "/shop?page=2".
                string _current = rootnodeList[i].Link == Request.RawUrl ? " class='current'" : "";
                // A matching descendant marks the root current even when the root's own link does
                // not match.
                _current = iscurrent ? " class='current'" : _current;

                // The rel on the root's span carries the root category's Guid.
                navStructure.Append(@"<a href='" + System.Web.HttpUtility.HtmlEncode(rootnodeList[i].Link) + @"' " + _current + @"><span class='l'></span><span rel='" + rootnodeList[i].Guid + @"' class='m'>" + System.Web.HttpUtility.HtmlEncode(rootnodeList[i].Name) + @"</span><span class='r'></span></a>");
                
                navStructure.Append(childNodeString);

                navStructure.Append("</li>");

            }
            navStructure.Append("<div class='cleared'></div>");
            navStructure.Append("</ul></div>");
            navStructure.Append("</div>");

            return navStructure.ToString();
        }
        /// <summary>
        /// Returns an empty string when the category has no children, so the root li gets no nested
        /// ul and iscurrent stays false.
        /// </summary>
        private string PopulateChildNode(Guid itemguid, int number,out bool iscurrent)
        {
            iscurrent = false; // flag if one of the childs or leaf nodes is the current page
            StringBuilder level2CategoryStructure = new StringBuilder();

            // The same lookup serves level three, but PopulateLevel3ChildNode does not recurse, so
            // the tree stops at three levels.
            var secondlevelCategoryList = repository.GeteStoreChildCategoryByCatID(itemguid);

            if (secondlevelCategoryList.Count <= 0)
            {
                return "";
            }
            level2CategoryStructure.Append("<ul class='sub-menu sub-menu-level2 clearfix'>");
            for (int j = 0; j < secondlevelCategoryList.Count; j++)
            {
                level2CategoryStructure.Append("<li>");

                string _current;
                // Once set, iscurrent is never reset in the loop, so any one matching entry marks
                // the root as current.
                if (secondlevelCategoryList[j].Link == Request.RawUrl)
                {
                    _current = @" class='current'";
                    iscurrent = true;
                }else
                    _current="";

                bool isthirdcurrent = false;
                // The root Guid is passed as text so that level-three rel attributes refer to the
                // root, not to this level-two entry.
                string level3NodeString = PopulateLevel3ChildNode(secondlevelCategoryList[j].Guid, itemguid.ToString(),out isthirdcurrent);
                if (isthirdcurrent)
                {
                    iscurrent = true;
                }
                // A matching leaf beneath marks this entry current too; iscurrent, shared across
                // the loop, only tells the root.
                _current = isthirdcurrent ? " class='current'" : _current;

                // rel here is also the root Guid, so every span under one root shares a single rel
                // value. The level-three list is placed inside this same li, right after the
                // anchor.
                level2CategoryStructure.Append(@"<a class='clearfix' href='" + System.Web.HttpUtility.HtmlEncode(secondlevelCategoryList[j].Link) + "' " + _current + @"><span class='l'></span><span class='m' rel='" + itemguid + @"' >" + System.Web.HttpUtility.HtmlEncode(secondlevelCategoryList[j].Name) + @"</span><span class='r'></span></a>" + level3NodeString);

                level2CategoryStructure.Append("</li>");
            }
            level2CategoryStructure.Append("</ul>");

            return level2CategoryStructure.ToString();
        }

        /// <summary>
        /// Renders level three under childGuid, with parentGuid written into each rel. iscurrent
        /// tells the level-two caller that a leaf matched.
        /// </summary>
        private string PopulateLevel3ChildNode(Guid childGuid,string parentGuid,out bool iscurrent)
        {
            iscurrent = false; // level three node flag - pass to parent that this is the current node
            var thirdLevelCategoryList = repository.GeteStoreChildCategoryByCatID(childGuid);
            // No children yields an empty string, so the level-two li gets no nested ul.
            if (thirdLevelCategoryList.Count <= 0)
                return string.Empty;

            StringBuilder stb = new StringBuilder();
            stb.Append("<ul class='sub-menu2'>");
            for (int m = 0; m < thirdLevelCategoryList.Count; m++)
            {
                stb.Append("<li>");

                string _current;

                // Same exact RawUrl comparison as the upper levels; several leaves may match, and
                // any one of them sets the flag.
                if (thirdLevelCategoryList[m].Link == Request.RawUrl)
                {
                    _current = @" class='current'";
                    iscurrent = true; // pass this to parent node the flag for current
                }
                else
                     _current = "";
                
                // _current begins with a space, which separates it from the closing quote of href.
                stb.Append(@"<a class='clearfix' href='" + System.Web.HttpUtility.HtmlEncode(thirdLevelCategoryList[m].Link) + @"'"+_current+@"><span class='l'></span><span class='m' rel='" + System.Web.HttpUtility.HtmlEncode(parentGuid) + @"'>" + System.Web.HttpUtility.HtmlEncode(thirdLevelCategoryList[m].Name) + @"</span><span class='r'></span></a>");

                stb.Append("</li>");

            }
            stb.Append("</ul>");
            return stb.ToString();
        }
        #endregion

        protected virtual void PopulateLabels()
        {
            this.Title1.EditText = Resources.MenuHTMLResource.ButtonEdit;
            // The edit link is built from SiteRoot and a fixed admin path.
            Title1.EditUrl = SiteRoot + "/MenuHTML/Admin/MenuEdit.aspx";

            lblHeader.Text = config.HeaderText;
            lblFooter.Text = config.FooterText;


            // Exactly one container is visible, matching the branch PopulateControls takes. In
            // context mode, lblltitle shows the same HeaderText as lblHeader.
            divmenucontexthtml.Visible = config.UseMenuContext;
            divmenuhtml.Visible = !config.UseMenuContext;
            lblltitle.Text = config.HeaderText;
        }


        protected virtual void LoadSettings()
        {
            // The container panel receives the module id before the settings are parsed.
            this.pnlContainer.ModuleId = this.ModuleId;

            // Rebuilt on every load from the module's Settings; the constructor throws
            // ArgumentException when Settings is null.
            config = new MenuHTMLConfiguration(Settings);

            if (!config.CustomCssClass.Equals(string.Empty))
            {
                // The custom class is added after the panel's existing classes, separated by a
                // space; an empty value leaves CssClass unchanged.
                pnlContainer.CssClass += " " + config.CustomCssClass;
            }
        }

    }
}
