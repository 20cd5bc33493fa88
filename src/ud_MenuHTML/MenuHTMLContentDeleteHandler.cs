using System;
using mojoPortal.Business;

namespace ud_MenuHTML 
{
    public class MenuHTMLContentDeleteHandler 
        : mojoPortal.Business.WebHelpers.ContentDeleteHandlerProvider
    {
        /// <summary>
        /// Removes this module's menu rows by module id, and then its content metadata and friendly
        /// URLs by module Guid.
        /// </summary>
        public override void DeleteContent(int moduleId, Guid moduleGuid)
        {
            ud_MenuHTML.Business.DBMenuHTML db = new ud_MenuHTML.Business.DBMenuHTML();
            db.DeleteByModule(moduleId);

            // delete ContentMeta for this module ifd it contains any
            mojoPortal.Business.ContentMetaRespository meta = new mojoPortal.Business.ContentMetaRespository();
            meta.DeleteByModule(moduleGuid);

            // delete any friendly url records if exist
             mojoPortal.Business.FriendlyUrl.DeleteByPageGuid(moduleGuid);
        }
    }
}
