CREATE TABLE LocalSetting (ID TEXT PRIMARY KEY NOT NULL, Name TEXT, Value TEXT, CreationDstamp TEXT NOT NULL DEFAULT (strftime('%s','now')));
CREATE TABLE Account (LocalID TEXT PRIMARY KEY NOT NULL, PwdEnc TEXT, PwdSalt TEXT, PwdMD5 TEXT, Version TEXT, LocalCreationDstamp TEXT NOT NULL DEFAULT (strftime('%s','now')));
CREATE TABLE Workspace (LocalID TEXT PRIMARY KEY NOT NULL, SynchronizerID TEXT, FullSyncStatus TEXT, Indexed TEXT, LastUpdateDstamp TEXT, LastSyncDstamp TEXT, LastFullSyncDstamp TEXT, LocalCreationDstamp TEXT DEFAULT (strftime('%s','now')));
CREATE TABLE Acl (LocalID TEXT PRIMARY KEY NOT NULL, WorkspaceKey TEXT, Status TEXT DEFAULT 'Active', LocalCreationDstamp TEXT NOT NULL DEFAULT (strftime('%s','now')));
CREATE TABLE LocalReplica (LocalID TEXT PRIMARY KEY NOT NULL, Type TEXT, Version TEXT, DataPath TEXT, PreferredPath TEXT, CurrentPath TEXT, LocalCreationDstamp TEXT DEFAULT (strftime('%s','now')));
CREATE TABLE Synchronizer (ID TEXT PRIMARY KEY NOT NULL, WorkspaceArchiveDir TEXT, LocalRootAlias TEXT, CreationDstamp TEXT DEFAULT (strftime('%s','now')));
CREATE TABLE SyncPath (ID TEXT PRIMARY KEY NOT NULL, WorkspaceID TEXT, FileName TEXT, Status TEXT, SyncDirection TEXT DEFAULT 'TwoWay', Type TEXT, HighPriority TEXT, CreationDstamp TEXT DEFAULT (strftime('%s','now')));
CREATE TABLE ProxyCredential (ID TEXT PRIMARY KEY NOT NULL, Uri TEXT, Username TEXT, PasswordEnc TEXT);
