/*
 * Stores menu entries in the SQLite table tbl_MenuHTML through Mono.Data.Sqlite. Each public query
 * selects the Columns list through Query, which opens a connection, binds name/value pairs with
 * Command and turns each row into a tbl_MenuHTML. Each command goes the same way through Execute
 * and ExecuteNonQuery. No state is kept between calls, because each call opens and disposes its
 * own connection. Guids are written as Guid.ToString() text and parsed back with new Guid, so a
 * stored key matches only in that same text form.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

namespace ud_MenuHTML.Business
{
    /// <summary>
    /// Reads and writes the menu entries in the site's SQLite file, named by the
    /// "SqliteConnectionString" connection string in web.config. Every value is a parameter.
    /// </summary>
    public class DBMenuHTML
    {
        /// <summary>
        /// Every SELECT and the INSERT in Create share this list. Query reads columns by name, so
        /// the order matters only to Create, whose VALUES list pairs with this list by position; a
        /// column added here needs a placeholder and a parameter there too.
        /// </summary>
        private const string Columns = "Guid, ModuleID, Name, Link, Target, ParentGuid, SortOrder, ImageUrl, HideUnauthenticate, LastModified";

        #region Queries

        /// <summary>
        /// All entries of a module, by SortOrder.
        /// </summary>
        public List<tbl_MenuHTML> GetAll(int moduleId)
        {
            return Query("SELECT " + Columns + " FROM tbl_MenuHTML WHERE ModuleID = @ModuleID ORDER BY SortOrder",
                "@ModuleID", moduleId);
        }

        /// <summary>
        /// The entry with this Guid, or null when there is none.
        /// </summary>
        public tbl_MenuHTML GetOne(Guid guid)
        {
            // The text column is compared exactly with Guid.ToString(), which gives lowercase hex
            // with hyphens, so a key stored in another case or form is not found.
            List<tbl_MenuHTML> li = Query("SELECT " + Columns + " FROM tbl_MenuHTML WHERE Guid = @Guid",
                "@Guid", guid.ToString());
            return li.Count > 0 ? li[0] : null;
        }

        /// <summary>
        /// The module's entries whose parent is parentGuid, by SortOrder.
        /// </summary>
        public List<tbl_MenuHTML> GeteStoreRootCategoriesByModuleID(int moduleId, Guid parentGuid)
        {
            // Passing the root key as parentGuid gives the module's top level. Entries with equal
            // SortOrder come in no set order.
            return Query("SELECT " + Columns + " FROM tbl_MenuHTML WHERE ModuleID = @ModuleID AND ParentGuid = @ParentGuid ORDER BY SortOrder",
                "@ModuleID", moduleId, "@ParentGuid", parentGuid.ToString());
        }

        /// <summary>
        /// The entries whose parent is guid, by SortOrder.
        /// </summary>
        public List<tbl_MenuHTML> GeteStoreChildCategoryByCatID(Guid guid)
        {
            // There is no ModuleID filter, so children are found by ParentGuid alone, in any
            // module.
            return Query("SELECT " + Columns + " FROM tbl_MenuHTML WHERE ParentGuid = @ParentGuid ORDER BY SortOrder",
                "@ParentGuid", guid.ToString());
        }

        #endregion

        #region Commands

        public void Create(tbl_MenuHTML entry)
        {
            Execute("INSERT INTO tbl_MenuHTML (" + Columns + ") VALUES (@Guid, @ModuleID, @Name, @Link, @Target, @ParentGuid, @SortOrder, @ImageUrl, @HideUnauthenticate, @LastModified)",
                "@Guid", entry.Guid.ToString(), "@ModuleID", entry.ModuleID, "@Name", entry.Name, "@Link", entry.Link,
                "@Target", entry.Target, "@ParentGuid", entry.ParentGuid.ToString(), "@SortOrder", entry.SortOrder,
                "@ImageUrl", entry.ImageUrl, "@HideUnauthenticate", entry.HideUnauthenticate, "@LastModified", entry.LastModified);
        }

        /// <summary>
        /// Writes the form's values in entry onto original's row. original's image stays when entry
        /// brings none.
        /// </summary>
        public void Update(tbl_MenuHTML entry, tbl_MenuHTML original)
        {
            // ImageUrl's setter turns null into an empty string, so Length needs no null check. An
            // empty value keeps the stored image: entry "" with original "A.png" writes "A.png",
            // so this overload cannot clear an image.
            string imageUrl = entry.ImageUrl.Length > 0 ? entry.ImageUrl : original.ImageUrl;
            // The row is picked by original.Guid, not entry.Guid, and ModuleID keeps its stored
            // value.
            Execute("UPDATE tbl_MenuHTML SET Name = @Name, Link = @Link, Target = @Target, ParentGuid = @ParentGuid, SortOrder = @SortOrder, ImageUrl = @ImageUrl, HideUnauthenticate = @HideUnauthenticate, LastModified = @LastModified WHERE Guid = @Guid",
                "@Name", entry.Name, "@Link", entry.Link, "@Target", entry.Target, "@ParentGuid", entry.ParentGuid.ToString(),
                "@SortOrder", entry.SortOrder, "@ImageUrl", imageUrl, "@HideUnauthenticate", entry.HideUnauthenticate,
                "@LastModified", entry.LastModified, "@Guid", original.Guid.ToString());
        }

        /// <summary>
        /// Writes exactly the values given onto the row of guid.
        /// </summary>
        public void Update(Guid guid, string name, string link, string target, int sortOrder, Guid parentGuid, string imageUrl, bool hideUnauthenticate)
        {
            // Unlike the other overload, this one stamps LastModified with local DateTime.Now and
            // writes imageUrl as given, so an empty string clears the image.
            Execute("UPDATE tbl_MenuHTML SET Name = @Name, Link = @Link, Target = @Target, SortOrder = @SortOrder, ParentGuid = @ParentGuid, ImageUrl = @ImageUrl, HideUnauthenticate = @HideUnauthenticate, LastModified = @LastModified WHERE Guid = @Guid",
                "@Name", name, "@Link", link, "@Target", target, "@SortOrder", sortOrder, "@ParentGuid", parentGuid.ToString(),
                "@ImageUrl", imageUrl, "@HideUnauthenticate", hideUnauthenticate, "@LastModified", DateTime.Now, "@Guid", guid.ToString());
        }

        public void Delete(Guid guid)
        {
            // Only this row is removed; entries whose ParentGuid is this Guid stay in the table.
            Execute("DELETE FROM tbl_MenuHTML WHERE Guid = @Guid", "@Guid", guid.ToString());
        }

        public void DeleteByModule(int moduleId)
        {
            Execute("DELETE FROM tbl_MenuHTML WHERE ModuleID = @ModuleID", "@ModuleID", moduleId);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// parameters alternate name and value.
        /// </summary>
        private static SqliteCommand Command(SqliteConnection connection, string sql, object[] parameters)
        {
            SqliteCommand command = new SqliteCommand(sql, connection);
            // The pairs are read two at a time: ("@Guid", "x", "@ModuleID", 5) binds two
            // parameters, and an empty array binds none. An odd count makes parameters[i + 1]
            // throw IndexOutOfRangeException, and a name that is not a string throws
            // InvalidCastException.
            for (int i = 0; i < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
            }
            return command;
        }

        private static SqliteConnection Open()
        {
            // A missing SqliteConnectionString entry makes the indexer give null, and
            // .ConnectionString then throws NullReferenceException.
            SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["SqliteConnectionString"].ConnectionString);
            // The connection is returned already open. The caller owns it and must dispose it, as
            // Execute and Query do with using.
            connection.Open();
            return connection;
        }

        private static void Execute(string sql, params object[] parameters)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, parameters))
            {
                // The count of affected rows is dropped, so updating or deleting a Guid that has
                // no row does nothing and raises no error.
                command.ExecuteNonQuery();
            }
        }

        private static List<tbl_MenuHTML> Query(string sql, params object[] parameters)
        {
            List<tbl_MenuHTML> li = new List<tbl_MenuHTML>();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, parameters))
            using (IDataReader reader = command.ExecuteReader())
            {
                // The usings close the reader, then the command, then the connection. No rows
                // gives an empty list, not null.
                while (reader.Read())
                {
                    tbl_MenuHTML entry = new tbl_MenuHTML();
                    // Convert.ToString turns a NULL key into an empty string, and new Guid then
                    // throws FormatException, as it does for any text that is not a Guid. NULL
                    // text columns below likewise come back as empty strings.
                    entry.Guid = new Guid(Convert.ToString(reader["Guid"]));
                    entry.ModuleID = Convert.ToInt32(reader["ModuleID"]);
                    entry.Name = Convert.ToString(reader["Name"]);
                    entry.Link = Convert.ToString(reader["Link"]);
                    entry.Target = Convert.ToString(reader["Target"]);
                    entry.ParentGuid = new Guid(Convert.ToString(reader["ParentGuid"]));
                    entry.SortOrder = Convert.ToInt32(reader["SortOrder"]);
                    entry.ImageUrl = Convert.ToString(reader["ImageUrl"]);
                    // An integer column works here: 0 gives false and any other number gives true.
                    entry.HideUnauthenticate = Convert.ToBoolean(reader["HideUnauthenticate"]);
                    // A NULL value throws InvalidCastException here.
                    entry.LastModified = Convert.ToDateTime(reader["LastModified"]);
                    li.Add(entry);
                }
            }
            return li;
        }

        #endregion
    }
}
