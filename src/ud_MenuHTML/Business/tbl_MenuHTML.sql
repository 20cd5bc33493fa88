-- The menu entries of every module (SQLite). Guids are stored as their lower-case text.
CREATE TABLE IF NOT EXISTS tbl_MenuHTML (
    Guid TEXT NOT NULL PRIMARY KEY,
    ModuleID INTEGER NOT NULL,
    Name TEXT NOT NULL,
    Link TEXT NOT NULL,
    Target TEXT NOT NULL,
    ParentGuid TEXT NOT NULL,
    SortOrder INTEGER NOT NULL,
    ImageUrl TEXT NOT NULL DEFAULT '',
    HideUnauthenticate INTEGER NOT NULL DEFAULT 0,
    LastModified DATETIME NOT NULL
);
CREATE INDEX IF NOT EXISTS IX_tbl_MenuHTML_ModuleID ON tbl_MenuHTML (ModuleID);
CREATE INDEX IF NOT EXISTS IX_tbl_MenuHTML_ParentGuid ON tbl_MenuHTML (ParentGuid);
