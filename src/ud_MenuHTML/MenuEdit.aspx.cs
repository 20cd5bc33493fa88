/*
 * Admin page for one module's menu entries. It shows every entry in a paged grid and the entries
 * as an indented tree in a parent list box, and a form that creates or updates one entry with an
 * optional uploaded image. Page_Load reads page, module and item ids from the query string, loads
 * the edited entry and checks rights. On the first request it fills the lists, grid and form.
 * After saving or deleting an entry, the handlers redirect back here, so which entry is edited
 * travels in the query string. One fixed Guid is both the parent of top-level entries and the item
 * id that means a new entry.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Configuration;
using System.Drawing;
using System.Collections;
using mojoPortal.Business;
using mojoPortal.Web;
using mojoPortal.Web.Framework;
using ud_Utilities;
using ud_MenuHTML.Business;

namespace ud_MenuHTML
{
    /// <summary>
    /// SiteRoot, ImageSiteRoot, siteSettings, PageTitle and the UserCan... checks used below are
    /// inherited from mojoBasePage.
    /// </summary>
    public class MenuEdit : mojoPortal.Web.mojoBasePage
    {
        /// <summary>
        /// Protected fields the page framework assigns to the markup's controls of the same ID;
        /// their events are wired in OnInit.
        /// </summary>
        protected mojoPortal.Web.UI.mojoPanel mp1;
        protected mojoPortal.Web.Controls.CornerRounderTop ctop1;
        protected Panel pnlStoreManager;
        protected mojoPortal.Web.UI.mojoPanel MojoPanel1;
        protected Literal ltrTitle;
        protected UpdatePanel upGrid;
        protected mojoPortal.Web.Controls.mojoGridView gvItems;
        protected Panel pnlEdit;
        protected mojoPortal.Web.Controls.SiteLabel lblName;
        protected TextBox txtName;
        protected RequiredFieldValidator rfvName;
        protected mojoPortal.Web.Controls.SiteLabel lblLink;
        protected TextBox txtLink;
        protected RequiredFieldValidator rfvLink;
        protected mojoPortal.Web.Controls.SiteLabel lblOrder;
        protected TextBox txtOrder;
        protected RequiredFieldValidator rfvOrder;
        protected RegularExpressionValidator rev;
        protected mojoPortal.Web.Controls.SiteLabel lblImage;
        protected FileUpload fuImageUrl;
        protected Label lblImageUrlError;
        protected UpdatePanel updImgDel;
        protected HtmlGenericControl divImage;
        protected System.Web.UI.WebControls.Image imgView;
        protected ImageButton btnDeleteImg;
        protected mojoPortal.Web.Controls.SiteLabel lblTarget;
        protected DropDownList ddlTarget;
        protected mojoPortal.Web.Controls.SiteLabel lblHideUnauthenticate;
        protected CheckBox chkHide;
        protected mojoPortal.Web.UI.mojoButton btnSave;
        protected mojoPortal.Web.UI.mojoButton btnBack;
        protected mojoPortal.Web.UI.mojoButton btnDelete;
        protected HtmlGenericControl divparent;
        protected ListBox lbCategoryParent;
        protected ImageButton ibtnEdit;
        protected ImageButton ibtnDelete;
        protected mojoPortal.Web.Controls.CornerRounderBottom cbottom1;

        /// <summary>
        /// Both stay -1 until the query string is read; moduleId is read once in LoadPanels during
        /// OnInit and again in LoadSettings.
        /// </summary>
        private int pageId = -1;
        private int moduleId = -1;
        /// <summary>
        /// After LoadSettings this is RootParentGuid when the query string has no item id, and Save
        /// reads that as a new entry.
        /// </summary>
        private Guid itemGuid = Guid.Empty;
        /// <summary>
        /// Replaced in LoadPanels by one built from the module's settings, so this default is seen
        /// only before OnInit.
        /// </summary>
        private MenuHTMLConfiguration config = new MenuHTMLConfiguration();

        /// <summary>
        /// Bare image file names; PopulateLabels prefixes them with ImageSiteRoot and
        /// /Data/SiteImages/.
        /// </summary>
        protected string EditContentImage = mojoPortal.Web.WebConfigSettings.EditContentImage;
        protected string DeleteLinkImage = mojoPortal.Web.WebConfigSettings.DeleteLinkImage;
        protected string DeleteLinkText = Resources.MenuHTMLResource.ButtonDelete;
        /// <summary>
        /// This and EditLinkImageUrl are recomputed in PopulateLabels on every request.
        /// </summary>
        protected string DeleteLinkImageUrl = string.Empty;
        protected string EditLinkText = Resources.MenuHTMLResource.ButtonEdit;
        protected string EditLinkImageUrl = string.Empty;

        private readonly DBMenuHTML repository = new DBMenuHTML();
        /// <summary>
        /// Reloaded from the repository for itemGuid on each request; its fields fill the form, are
        /// passed to Update and name the image files to delete.
        /// </summary>
        private tbl_MenuHTML item = new tbl_MenuHTML();

        /// <summary>
        /// Fixed marker Guid: the ParentGuid of top-level entries, the value of the "choose parent"
        /// list item, and the default itemGuid for a new entry.
        /// </summary>
        private Guid RootParentGuid = new Guid("9774816E-46DF-4506-91A3-8986D7BFD497");

        private void Page_Load(object sender, EventArgs e)
        {
            this.Page.EnableViewState = true;
            // Must run before the checks below, because UserCanEditModule needs moduleId.
            LoadSettings();
            // All three checks must pass. Any failure schedules a redirect to the access-denied
            // page and ends the request, so no posted-back event runs.
            if (!UserCanEditPage() || !UserCanViewPage() || (!UserCanEditModule(moduleId)))
            {
                WebUtils.SetupRedirect(this, SiteRoot + "/AccessDenied.aspx");
                Response.End();
            }

            // Runs on postbacks as well, so button texts, image URLs and delete visibility are set
            // again each time.
            this.PopulateLabels();
            if (!Page.IsPostBack)
            {
                // Lists, grid and form are filled only on the first request; on postbacks view
                // state and the posted values keep them.
                PopulateControls();
            }
        }
        
        private void PopulateControls()
        {
            PopulateRootCategories(lbCategoryParent);

            // Inserted after the tree is built, so the "choose" item sits at index 0 above it;
            // picking it saves a top-level entry.
            lbCategoryParent.Items.Insert(0, new ListItem(Resources.MenuHTMLResource.ParentCategoryChoose, RootParentGuid.ToString()));
            // Root is the default; BindParent then moves the selection to the edited entry's
            // parent if that is listed.
            lbCategoryParent.SelectedValue = RootParentGuid.ToString();
            // BindTarget must precede BindEdit, which selects the entry's target in the filled
            // drop-down.
            BindParent();
            BindTarget();
            BindData();
            BindEdit();
        }

        private void BindTarget()
        {
            if (!Page.IsPostBack)
            {
                ListItemCollection lic = new ListItemCollection();

                // The values are HTML link target names and are what an entry's Target stores.
                lic.Add(new ListItem("Self", "_self"));
                lic.Add(new ListItem("New", "_blank"));
                ddlTarget.DataSource = lic;
                ddlTarget.DataTextField = "Text";
                ddlTarget.DataValueField = "Value";
                ddlTarget.DataBind();

            }
        }

        private void BindEdit()
        {
            if (!Page.IsPostBack)
            {
                // With the default RootParentGuid the form is filled only if the repository
                // returns an entry for it.
                if (!itemGuid.Equals(Guid.Empty))
                {
                    if (item != null)
                    {
                        txtName.Text = item.Name;
                        txtLink.Text = item.Link;
                        txtOrder.Text = item.SortOrder.ToString();
                        ddlTarget.Items.FindByValue(item.Target).Selected = true;
                        chkHide.Checked = item.HideUnauthenticate;
                        if (!string.IsNullOrEmpty(item.ImageUrl))
                        {
                            divImage.Visible = true;
                            // ImageUrl holds just the file name; the folder comes from
                            // ArticleImagesFolder, the same setting SaveImageUrl writes into.
                            imgView.ImageUrl = "~/" + ConfigurationManager.AppSettings["ArticleImagesFolder"] + item.ImageUrl;
                        }
                        else
                        {
                            divImage.Visible = false;
                        }
                    }
                }
            }
        }

        private void BindData()
        {
            // Fetches every entry of the module.
            List<tbl_MenuHTML> li = repository.GetAll(moduleId);
            gvItems.DataSource = li;
            // Paging is switched on only when there are more entries than fit on one page.
            gvItems.AllowPaging = (li.Count > gvItems.PageSize);
            gvItems.DataBind();
        }

        /// <summary>
        /// Selects the edited entry's parent, so that saving keeps it.
        /// </summary>
        private void BindParent()
        {
            // With no loaded entry, or a parent missing from the list, the root selection set
            // earlier stays.
            ListItem parent = item == null ? null : lbCategoryParent.Items.FindByValue(item.ParentGuid.ToString());
            if (parent != null)
            {
                lbCategoryParent.SelectedValue = parent.Value;
            }
        }

        /// <summary>
        /// Without an "itemid" the id falls back to RootParentGuid, not Guid.Empty, and Save treats that
        /// value as "new entry".
        /// </summary>
        private void LoadSettings()
        {
            // pageid keeps -1 when absent or unparsable.
            pageId = WebUtils.ParseInt32FromQueryString("pageid", pageId);
            moduleId = WebUtils.ParseInt32FromQueryString("mid", true, moduleId);
            itemGuid = WebUtils.ParseGuidFromQueryString("itemid", RootParentGuid);
            // Appended with no separator, so the configured class text must bring its own leading
            // space.
            mp1.CssClass += config.CustomCssClass;
            item = repository.GetOne(itemGuid);
        }

        private void PopulateLabels()
        {
            PageTitle = SiteUtils.FormatPageTitle(siteSettings, Resources.MenuHTMLResource.MenuEditPage);

            ltrTitle.Text = Resources.MenuHTMLResource.MenuEditPage;
            btnBack.Text = Resources.MenuHTMLResource.ButtonBack;
            btnDelete.Text = Resources.MenuHTMLResource.ButtonDelete;
            btnSave.Text = Resources.MenuHTMLResource.ButtonSave;
            gvItems.Columns[0].HeaderText = Resources.MenuHTMLResource.MenuName;
            gvItems.Columns[1].HeaderText = Resources.MenuHTMLResource.MenuOrder;
            EditLinkImageUrl = ImageSiteRoot + "/Data/SiteImages/" + EditContentImage;
            DeleteLinkImageUrl = ImageSiteRoot + "/Data/SiteImages/" + DeleteLinkImage;
            ibtnEdit.ImageUrl = ImageSiteRoot + "/Data/SiteImages/" + EditContentImage;
            ibtnDelete.ImageUrl = ImageSiteRoot + "/Data/SiteImages/" + DeleteLinkImage;
            // Only Guid.Empty hides the delete buttons; the default RootParentGuid does not.
            if (itemGuid.Equals(Guid.Empty))
            {
                btnDelete.Visible = false;
                ibtnDelete.Visible = false;
            }
            // The confirmation prompt is attached before the click can post back.
            Utilities.AddConfirmButton(btnDelete, Resources.MenuHTMLResource.DeleteConfirmWarning);

            // Otherwise the parent picker keeps whatever visibility the markup gives it.
            if (config.UseMenuContext)
            {
                divparent.Visible = true;
            }
        }
        
        #region Event handlers

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Deletes the entry named by the query string's item id, then reloads without an item
            // id.
            repository.Delete(itemGuid);
            Refresh(string.Empty);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // Reloading without itemid puts the form back into new-entry mode.
            WebUtils.SetupRedirect(this, SiteRoot + "/MenuHTML/Admin/MenuEdit.aspx?pageid="
            + pageId.ToInvariantString() + "&mid=" + moduleId.ToInvariantString());
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Creates or updates one entry from the form. Nothing is written when no parent is
        /// selected. Either way the page redirects without an item id, unless the image upload is
        /// refused.
        /// </summary>
        private void Save()
        {
            string fileName = string.Empty;
            // A refused upload leaves the page showing its message, and nothing is saved.
            if (!SaveImageUrl(out fileName))
            {
                return;
            }
            // Values are Guid strings, or RootParentGuid for a top-level entry.
            string parenguid = lbCategoryParent.SelectedValue;
            if (!string.IsNullOrEmpty(parenguid))
            {
                tbl_MenuHTML it = new tbl_MenuHTML();
                // The bare stored name from SaveImageUrl, or empty when no file was posted.
                it.ImageUrl = fileName;
                it.ModuleID = moduleId;
                it.Name = txtName.Text;
                it.Link = txtLink.Text;
                it.Target = ddlTarget.SelectedValue;
                it.HideUnauthenticate = chkHide.Checked;
                // Every list value is a Guid string, so this parse gets a valid input for any
                // selection.
                it.ParentGuid = new Guid(parenguid);
                int sortOrder = 0;
                // A non-numeric order leaves sortOrder at 0, so the entry sorts with order 0.
                int.TryParse(txtOrder.Text, out sortOrder);
                it.SortOrder = sortOrder;
                it.LastModified = DateTime.Now;
                // RootParentGuid here means the page was opened without "itemid", so a fresh Guid is
                // assigned and a new row is created.
                if (itemGuid.Equals(RootParentGuid))
                {
                    it.Guid = Guid.NewGuid();
                    repository.Create(it);
                }
                else
                {
                    // Gets the new values and the loaded entry; how they are combined is left to
                    // DBMenuHTML.
                    repository.Update(it, item);
                    itemGuid = Guid.Empty;
                }
            }
            Refresh(string.Empty);
        }

        private void Refresh(string itemguid)
        {
            // itemguid is appended unchanged, so callers pass either an empty string or a full
            // "&itemid=..." fragment.
            WebUtils.SetupRedirect(this, SiteRoot + "/MenuHTML/Admin/MenuEdit.aspx?pageid="
            + pageId.ToInvariantString() + "&mid=" + moduleId.ToInvariantString() + itemguid);
        }

        private void gvItems_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // CommandArgument carries the row entry's Guid; editing reopens this page with it as
            // itemid.
            if (e.CommandName.Equals("EditItem"))
            {
                itemGuid = new Guid(e.CommandArgument.ToString());
                WebUtils.SetupRedirect(this, SiteRoot + "/MenuHTML/Admin/MenuEdit.aspx?pageid="
                    + pageId.ToInvariantString() + "&mid=" + moduleId.ToInvariantString() + "&itemid=" + itemGuid);
            }
            else if (e.CommandName.Equals("DeleteItem"))
            {
                itemGuid = new Guid(e.CommandArgument.ToString());
                repository.Delete(itemGuid);
                // Reloads the current URL, so any item id already in the query string is kept.
                WebUtils.SetupRedirect(this, SiteUtils.GetCurrentPageUrl());
            }
        }

        private void gvItems_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            // Data is rebound because the grid needs its source again to show the new page.
            gvItems.PageIndex = e.NewPageIndex;
            BindData();
        }

        void gvItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // if this is a data row (not a header or footer row)
                ImageButton ibDelete = e.Row.FindControl("ibtnDelete") as ImageButton;
                // Finds the row's own delete button by ID and adds the confirmation prompt to it.
                Utilities.AddConfirmButton(ibDelete, Resources.MenuHTMLResource.DeleteConfirmWarning);
            }
        }
        #endregion

        #region Additional

        /// <summary>
        /// Returns true when no file was posted or both copies were written, and false when the
        /// type or size is refused or a step throws. Save uses fileName only after true.
        /// </summary>
        private bool SaveImageUrl(out string fileName)
        {
            bool success = false;
            int iWidth = 0, iHeight = 0;
            fileName = string.Empty;

            try
            {
                if (fuImageUrl.FileName.Length > 0)
                {
                    string extension = Path.GetExtension(fuImageUrl.PostedFile.FileName);
                    // ContentLength / 1024 is integer division, so size is whole kilobytes rounded
                    // down: 1536 bytes gives 1.
                    double size = fuImageUrl.PostedFile.ContentLength / 1024;
                    //validate file
                    if (!Utilities.IsValidFileExtension(extension, "AllowedImageFileExtensions"))
                    {
                        lblImageUrlError.Text = Resources.MenuHTMLResource.ImageUrlErrorFileExtension;
                        return false;
                    }
                    if (!Utilities.IsValidFileSize(size, "AllowedImageSize"))
                    {
                        lblImageUrlError.Text = Resources.MenuHTMLResource.ImageUrlErrorFileSize + ConfigurationManager.AppSettings["AllowedImageSize"] + " KB";
                        return false;
                    }

                    string FolderPath = Server.MapPath("~/" + ConfigurationManager.AppSettings["ArticleImagesFolder"]);
                    // A new Guid as 32 upper-case hex digits, dashes removed, is the base name
                    // shared by both written files.
                    string imageName = System.Guid.NewGuid().ToString().Replace("-", "").ToUpper();

                    // Decoded once; the same Image supplies the source size and pixels for both
                    // copies and is disposed in the finally block.
                    System.Drawing.Image image = System.Drawing.Image.FromStream(fuImageUrl.PostedFile.InputStream);
                    try
                    {
                        int iMaxWidth, iMaxHeight;
                        int iMaxThumbnailWidth, iMaxThumbnailHeight;
                        // A missing or non-numeric setting leaves that maximum at 0.
                        int.TryParse(ConfigurationManager.AppSettings["ArticleImageMaxWidth"], out iMaxWidth);
                        int.TryParse(ConfigurationManager.AppSettings["ArticleImageMaxHeight"], out iMaxHeight);
                        int.TryParse(ConfigurationManager.AppSettings["ArticleImageMaxThumbnailWidth"], out iMaxThumbnailWidth);
                        int.TryParse(ConfigurationManager.AppSettings["ArticleImageMaxThumbnailHeight"], out iMaxThumbnailHeight);

                        // ResizeImage sets iWidth and iHeight from the limits and the source size;
                        // a height of 0 afterwards means the posted bytes are written unscaled.
                        Utilities.ResizeImage(ref iWidth, ref iHeight, iMaxWidth, iMaxHeight, image.Width, image.Height);
                        // The copy sized by the main limits gets the "_t" suffix.
                        fileName = FolderPath + imageName + "_t" + extension;
                        if (iHeight != 0)
                        {
                            using (Bitmap b = new Bitmap(image, iWidth, iHeight))
                            {
                                // Written in the source image's own format.
                                b.Save(fileName, image.RawFormat);
                            }
                        }
                        else
                        {
                            fuImageUrl.PostedFile.SaveAs(fileName);
                        }

                        // Same steps with the thumbnail limits; this copy has no suffix and its
                        // name is the one recorded for the entry.
                        Utilities.ResizeImage(ref iWidth, ref iHeight, iMaxThumbnailWidth, iMaxThumbnailHeight, image.Width, image.Height);
                        fileName = FolderPath + imageName + extension;
                        if (iHeight != 0)
                        {
                            using (Bitmap b = new Bitmap(image, iWidth, iHeight))
                            {
                                b.Save(fileName, image.RawFormat);
                            }
                        }
                        else
                        {
                            fuImageUrl.PostedFile.SaveAs(fileName);
                        }
                    }
                    finally
                    {
                        if (image != null) image.Dispose();
                    }

                    // Only name plus extension is returned; display and deletion prepend
                    // ArticleImagesFolder.
                    fileName = imageName + extension;

                    // The old files are removed only after both new ones are written, so an
                    // earlier failure leaves them in place.
                    if (item != null && !item.ImageUrl.Equals(string.Empty))
                    {
                        DeleteImageFromServer();
                    }
                    success = true;
                }
                else
                {
                    // No file posted counts as success, with fileName left empty.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a posted file that does not decode as an image, is shown
                // and makes the method return false.
                lblImageUrlError.Visible = true;
                lblImageUrlError.Text = ex.Message;
            }
            return success;
        }

        private void DeleteImageFromServer()
        {
            // Built from the physical application path, with slashes turned into backslashes for a
            // Windows file path.
            string imageSource = Request.PhysicalApplicationPath + ConfigurationManager.AppSettings["ArticleImagesFolder"] + item.ImageUrl;
            imageSource = imageSource.Replace("/", "\\");
            // "_t" goes in before the last dot: "ABC.jpg" becomes "ABC_t.jpg", matching the name
            // SaveImageUrl gives that copy.
            string thumbSource = imageSource.Substring(0, imageSource.LastIndexOf(".")) + "_t" + imageSource.Substring((imageSource.LastIndexOf(".")));
            //Del thumb
            if (File.Exists(thumbSource))
            {
                File.Delete(thumbSource);
            }
            //Del Image normal
            if (File.Exists(imageSource))
            {
                File.Delete(imageSource);
            }
        }

        #region Populating categories
        /// <summary>
        /// Fills the list box in tree order: the module's top-level entries first, then
        /// PopulateChildNode inserts each entry's children right after it.
        /// </summary>
        private void PopulateRootCategories(ListBox root)
        {
            // Root entries are those whose parent is RootParentGuid within this module.
            List<tbl_MenuHTML> li = repository.GeteStoreRootCategoriesByModuleID(moduleId, RootParentGuid);

            foreach (tbl_MenuHTML category in li)
            {
                ListItem item = new ListItem();
                // Shows the name with its sort order, e.g. "Home (1)".
                item.Text = category.Name + " (" + category.SortOrder + ")";
                item.Value = category.Guid.ToString();
                root.Items.Add(item);
            }
            // Drops the edited entry so it cannot become its own parent; when it is not top-level,
            // nothing is removed here.
            root.Items.Remove(root.Items.FindByValue(itemGuid.ToString()));

            PopulateChildNode(root);
        }

        private void PopulateChildNode(ListBox root)
        {
            // Items.Count is re-read each pass, so inserted children are visited later and get
            // their own children below them, to any depth.
            for (int index = 0; index < root.Items.Count; index++)
            {
                // get parent's child category
                List<tbl_MenuHTML> li = repository.GeteStoreChildCategoryByCatID(new Guid(root.Items[index].Value));
                // check if node is not empty
                if (li.Count <= 0)
                {
                    continue;
                }
                string indent = string.Empty;
                // Peels the leading indent off three characters at a time, so a "---" prefix is
                // assumed to come in whole groups of three. The text is then rebuilt unchanged and
                // indent becomes the prefix for the children.
                while (root.Items[index].Text.StartsWith("-"))
                {
                    indent += root.Items[index].Text.Substring(0, 3);
                    root.Items[index].Text = root.Items[index].Text.Remove(0, 3);
                }
                root.Items[index].Text = indent + root.Items[index].Text;
                // Children go right after their parent in repository order: with the parent at
                // index 2, children A and B land at 3 and 4.
                int offset = 1;
                foreach (tbl_MenuHTML category in li)
                {
                    //Edit guid
                    if (category.Guid.Equals(itemGuid)) continue;

                    // The edited entry is never inserted, so its whole subtree is kept out of the
                    // parent choices too.
                    ListItem item = new ListItem();
                    // Each level adds "---": a child of "A (1)" reads "---B (2)" and its child
                    // "------C (3)".
                    item.Text = indent + "---" + category.Name + " (" + category.SortOrder + ")";
                    item.Value = category.Guid.ToString();
                    root.Items.Insert(root.Items.IndexOf(root.Items[index]) + offset, item);
                    offset++;
                }
            }
        }
        #endregion
        #endregion

        #region LoadPanels
        protected override void OnPreInit(EventArgs e)
        {
            AllowSkinOverride = true;
            base.OnPreInit(e);
            // Page_Load is attached by hand here, not by name matching.
            this.Load += new EventHandler(Page_Load);
        }

        protected override void OnInit(EventArgs e)
        {
            // Runs before base.OnInit so module settings and side columns are ready first.
            LoadPanels();
            base.OnInit(e);
            this.SuppressPageMenu();
            btnSave.Click += new EventHandler(btnSave_Click);
            btnBack.Click += new EventHandler(btnBack_Click);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            gvItems.RowCommand += new GridViewCommandEventHandler(gvItems_RowCommand);
            gvItems.RowDataBound += new GridViewRowEventHandler(gvItems_RowDataBound);
            gvItems.PageIndexChanging += new GridViewPageEventHandler(gvItems_PageIndexChanging);
            btnDeleteImg.Click += new ImageClickEventHandler(btnDeleteImg_Click);
            ibtnEdit.Click += new ImageClickEventHandler(ibtnEdit_Click);
            ibtnDelete.Click += new ImageClickEventHandler(ibtnDelete_Click);
        }

        void ibtnDelete_Click(object sender, ImageClickEventArgs e)
        {
            // Acts only on a selected real entry; the "choose" item with RootParentGuid is never
            // deleted.
            if (lbCategoryParent.SelectedIndex > -1 && lbCategoryParent.SelectedValue != RootParentGuid.ToString())
            {
                repository.Delete(new Guid(lbCategoryParent.SelectedValue));
                Refresh(string.Empty);
            }
        }

        void ibtnEdit_Click(object sender, ImageClickEventArgs e)
        {
            if (lbCategoryParent.SelectedIndex > -1 && lbCategoryParent.SelectedValue != RootParentGuid.ToString())
            {
                // Reopens the page with the selected entry as itemid; with nothing real selected
                // it reloads in new-entry mode.
                Refresh("&itemid=" + lbCategoryParent.SelectedValue);
            }
            else
            {
                Refresh(string.Empty);
            }
        }

        private void LoadPanels()
        {
            // Read here because OnInit runs before LoadSettings in Page_Load, and the settings
            // below need the module id.
            moduleId = WebUtils.ParseInt32FromQueryString("mid", true, moduleId);
            Hashtable settings = ModuleSettings.GetModuleSettings(moduleId);
            config = new MenuHTMLConfiguration(settings);
            bool ShowLeftColumnAdmin = ConfigHelper.GetBoolProperty("ShowLeftColumnAdmin", false);
            bool ShowRightColumnAdmin = ConfigHelper.GetBoolProperty("ShowRightColumnAdmin", false);
            bool ShowTopColumnAdmin = ConfigHelper.GetBoolProperty("ShowTopColumnAdmin", false);
            bool ShowBottomColumnAdmin = ConfigHelper.GetBoolProperty("ShowBottomColumnAdmin", false);
            // Unlike the other four column options, the centre one is a number with default 0.
            int ShowCenterColumnAdmin = ConfigHelper.GetIntProperty("ShowCenterColumnAdmin", 0);
            LoadSideContent(ShowLeftColumnAdmin, ShowRightColumnAdmin, ShowTopColumnAdmin, ShowBottomColumnAdmin, ShowCenterColumnAdmin);
        }
        #endregion

        /// <summary>
        /// Removes the image files and clears the stored image by writing the row back with an
        /// empty image URL. The row keeps its parent.
        /// </summary>
        void btnDeleteImg_Click(object sender, ImageClickEventArgs e)
        {
            // item is normally set by LoadSettings; this retries when that lookup returned null.
            if (item == null)
            {
                item = repository.GetOne(itemGuid);
            }
            DeleteImageFromServer();
            divImage.Visible = false;
            // Writes the form's current name, link, target and order with an empty image name,
            // keeping the stored parent and hide flag; no redirect follows, so the form stays as
            // posted.
            repository.Update(itemGuid, txtName.Text, txtLink.Text, ddlTarget.SelectedValue, int.Parse(txtOrder.Text), item.ParentGuid, string.Empty, item.HideUnauthenticate);
        }
    }
}
