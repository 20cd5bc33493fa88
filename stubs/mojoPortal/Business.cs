// Stand-in for the host CMS (not its code): the business classes that the menu module calls.
using System;
using System.Collections;
using System.Configuration;
using Mono.Data.Sqlite;

namespace mojoPortal.Business
{
    /// <summary>
    /// The site's settings; the stand-in keeps none.
    /// </summary>
    public class SiteSettings
    {
    }

    public static class ModuleSettings
    {
        /// <summary>
        /// The rows of mp_ModuleSettings for one module, as SettingName to SettingValue.
        /// </summary>
        public static Hashtable GetModuleSettings(int moduleId)
        {
            Hashtable settings = new Hashtable();
            using (SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["SqliteConnectionString"].ConnectionString))
            using (SqliteCommand command = new SqliteCommand("SELECT SettingName, SettingValue FROM mp_ModuleSettings WHERE ModuleID = @ModuleID", connection))
            {
                command.Parameters.AddWithValue("@ModuleID", moduleId);
                connection.Open();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        settings[reader.GetString(0)] = Convert.ToString(reader.GetValue(1));
                    }
                }
            }
            return settings;
        }
    }

    /// <summary>
    /// The stand-in keeps no content metadata, so there is nothing to delete.
    /// </summary>
    public class ContentMetaRespository
    {
        public void DeleteByModule(Guid moduleGuid)
        {
        }
    }

    /// <summary>
    /// The stand-in keeps no friendly URLs, so there is nothing to delete.
    /// </summary>
    public static class FriendlyUrl
    {
        public static void DeleteByPageGuid(Guid pageGuid)
        {
        }
    }
}

namespace mojoPortal.Business.WebHelpers
{
    /// <summary>
    /// A feature's handler that the host calls when one of its modules is deleted.
    /// </summary>
    public abstract class ContentDeleteHandlerProvider
    {
        public abstract void DeleteContent(int moduleId, Guid moduleGuid);
    }
}
