-- Stand-in for the host CMS's module settings table (SQLite).
CREATE TABLE IF NOT EXISTS mp_ModuleSettings (
    ModuleID INTEGER NOT NULL,
    SettingName TEXT NOT NULL,
    SettingValue TEXT,
    PRIMARY KEY (ModuleID, SettingName)
);
