using System;

namespace ud_MenuHTML.Business
{
    /// <summary>
    /// One menu entry of a module. A root entry's ParentGuid is the fixed root key that the module
    /// and the admin page share.
    /// </summary>
    public class tbl_MenuHTML
    {
        public Guid Guid { get; set; }

        public int ModuleID { get; set; }

        public string Name { get; set; }

        public string Link { get; set; }

        public string Target { get; set; }

        public Guid ParentGuid { get; set; }

        public int SortOrder { get; set; }

        private string imageUrl = string.Empty;

        /// <summary>
        /// The bare file name in the images folder, or an empty string (never null) when the entry
        /// has no image.
        /// </summary>
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value ?? string.Empty; }
        }

        public bool HideUnauthenticate { get; set; }

        public DateTime LastModified { get; set; }
    }
}
