/*
 * Builds ordered lists of SQL statements that bring a database from its stored version up to the
 * current schema and settings. Each block has a version threshold, and a database gets every block
 * whose threshold is above its version. Version compares component by component as numbers. Blocks
 * are written newest threshold first, and each list is reversed before return, so statements come
 * out oldest first. A few blocks also depend on the running platform or the branding ID, read at
 * call time. The methods only build strings and execute nothing.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Business;
using Utilities;
using DaldeNor;

namespace BelnoZo.Upgrade {
internal class SqlQueries {
	public static List<string> GetRoamingSqlQueries(Version pVersion) {
		var lReturnList = new List<string>();
		if(pVersion < new Version("7.8.14.0")) {
			// SQLite rejects adding a column that already exists, so running this block against a
			// database that already has these columns makes the statement fail.
			lReturnList.Add("ALTER TABLE Account ADD COLUMN HeaderImage TEXT;");
			lReturnList.Add("ALTER TABLE Account ADD COLUMN HeaderColor TEXT;");
			lReturnList.Add("ALTER TABLE Account ADD COLUMN LinkColor TEXT;");
		}
		if(pVersion < new Version("7.8.10.0")) {
			// Each row pairs a regular expression in FSWatcherPattern with a "Name ..." rule in
			// UnisonPattern for the same file name, under a fixed ID. The C# literal \\. reaches
			// SQL as \., a regex-escaped dot.
			lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17445','\\.Sync','Name .Sync','1');");
		}
		if(pVersion < new Version("7.8.6.0")) {
			lReturnList.Add("DELETE FROM Setting WHERE Name='DefaultMacVirtualDriveType';");
		}
		if(pVersion < new Version("7.8.4.0")) {
			lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17444','^Icon[^0-9a-zA-Z]$','Regex ^Icon[^0-9a-zA-Z]$','1');");
		}
		if(pVersion < new Version("7.8.2.0")) {
			// Setting values are written exactly as the literal strings shown, with no conversion
			// here. Any new value must already be in the form the Setting table stores.
			lReturnList.Add("UPDATE Setting SET Value='6B1kE1+f5bngnm4BEuHznw==' WHERE Name='MaxSyncErrorCount';");
			lReturnList.Add("UPDATE Setting SET Value='TT7pNrt4MYziwGUWm1OceQ==' WHERE Name='MaxFilePathSyncErrorCount';");
		}
		if (pVersion < new Version("7.6.10.0")) {
			lReturnList.Add("UPDATE Setting SET Value='zBtR9DgDU9iZ6vi45n4aAA==' WHERE Name='AutoHide';");
			lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17443','\\.DocumentRevisions-V100','Name .DocumentRevisions-V100','1');");
		}
		if (pVersion < new Version("7.6.8.0")) {
			// Rewrites the watcher pattern of an existing row by its ID; if no row has that ID,
			// nothing changes.
			lReturnList.Add("UPDATE SystemIgnore SET FSWatcherPattern = '^\\.VolumeIcon\\.icns$' WHERE ID = '84f93e01-2f52-427a-bc90-17b91ea17404';");
		}
		if (pVersion < new Version("7.6.8.0")) {
			lReturnList.Add("UPDATE SystemIgnore SET FSWatcherPattern = '^\\.VolumeIcon\\.icns$' WHERE ID = '84f93e01-2f52-427a-bc90-17b91ea17442';");
		}
	    if (pVersion < new Version("7.0.8.0")) {
	        // Only rows still at 5 are moved to 3, so a replica set to any other delay keeps it.
	        lReturnList.Add("UPDATE LocalReplica SET FileSystemSyncDelay = '3' WHERE FileSystemSyncDelay = '5';");
	    }
	    if (pVersion < new Version("7.0.4.0")) {
			// Removes settings by name. A DELETE for a name that is absent affects no rows and
			// does not fail.
			lReturnList.Add("DELETE FROM Setting WHERE Name='SyncHelperAddinInstalled';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='CheckSyncHelperFilesDelay';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='Tracking.Term';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='Tracking.Medium';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='Tracking.Content';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='Tracking.Campaign';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='Tracking.Source';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='Tracking.Source';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='TrustedDomains';");
			lReturnList.Add("DELETE FROM Setting WHERE Name='ApiUrl';");
		}
	    if (pVersion < new Version("7.0.2.0")) {
			lReturnList.Add("ALTER TABLE SyncPath ADD COLUMN HighPriority TEXT;");
			lReturnList.Add("ALTER TABLE Account ADD COLUMN TwoFactorSecret TEXT;");
		}
		if (pVersion < new Version("7.0.0.0")) {
			lReturnList.Add("DELETE FROM SystemIgnore WHERE ID = '84f93e01-2f52-427a-bc90-17b91ea17441';");
			lReturnList.Add("UPDATE Setting SET Value='w/Yu8jeb1DdhRds6tEaYgQ==' WHERE Name='TeamIconWin';");
		}
		if(pVersion < new Version("6.0.10.0")) {
			lReturnList.Add("ALTER TABLE Workspace ADD COLUMN WebdavUrl TEXT;");
		}
		if(pVersion < new Version("6.0.8.10")) {
			lReturnList.Add("UPDATE Setting SET Value='WkAYATeSK5ZsHbSXl/kPyw==' WHERE Name='SynchronizerVersion';");
		}
		if(pVersion < new Version("6.0.8.0")) {
			lReturnList.Add("ALTER TABLE Account ADD COLUMN PasswordExpiryDstamp TEXT;");
			lReturnList.Add("UPDATE Setting SET Value='tmt5Fcsb0K5iX34GdE4afQ==' WHERE Name='DefaultWindowsVirtualDriveType';");
			lReturnList.Add("UPDATE Setting SET Value='ACXMwQ96BytzNzj7UGws2A==' WHERE Name='DefaultMacVirtualDriveType';");
		}
		if(pVersion < new Version("6.0.6.0")) {
			lReturnList.Add("ALTER TABLE Account ADD COLUMN SamlType TEXT Default 'Basic';");
		}
		if(pVersion < new Version("6.0.4.0")) {
			lReturnList.Add("UPDATE Setting SET Value='zBtR9DgDU9iZ6vi45n4aAA==' WHERE Name='MountForAllUsers';");
		}
		if(pVersion < new Version("6.0.2.0")) {
			// Creates the Permission table with no IF NOT EXISTS, so the statement fails if the
			// table is already there. Flag columns default to 'False', Status to 'None' and
			// AccessType to 'ReadWrite'.
			lReturnList.Add("Create Table Permission ( ID Text Primary Key Not Null, AccountID Text Not Null, WorkspaceID Text Not Null, Path Text Not Null, AllowWidget Text Not Null Default 'False', AllowFolderLink Text Not Null Default 'False', AllowInvite Text Not Null Default 'False', AllowEmail2Folder Text Not Null Default 'False', Status Text Not Null Default 'None', AccessType Text Not Null Default 'ReadWrite', CreationDstamp Text );");
		}
		if(pVersion < new Version("6.0.0.0")) {
			// Existing Account rows read 'Password' in AuthMethod from the column default;
			// SamlUsername stays NULL.
			lReturnList.Add("ALTER TABLE Account ADD COLUMN AuthMethod TEXT Default 'Password';");
			lReturnList.Add("ALTER TABLE Account ADD COLUMN SamlUsername TEXT;");
		}
		if(pVersion < new Version("5.6.6.0")) {
			lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17435','\\.apdisk','Name .apdisk','1');");
			lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17436','\\.TemporaryItems','Name .TemporaryItems','1');");
			lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17437','\\.fseventsd','Name .fseventsd','1');");
			lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17438','^System Volume Information','Name System Volume Information','1');");
			lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17439','\\.DS_Store','Name .DS_Store','1');");
		    lReturnList.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17440','\\._.DS_Store','Name ._.DS_Store','1');");

            #region Hyperdrive
            if (Settings.BrandingID == "HyperDrive")
			{
				lReturnList.Add("DELETE FROM SETTING WHERE Name = 'ArchivesDir';");
				lReturnList.Add("DELETE FROM SETTING WHERE Name = 'TempDir';");
				lReturnList.Add("DELETE FROM SETTING WHERE Name = 'LogDir';");
				lReturnList.Add("DELETE FROM SETTING WHERE Name = 'DataDir';");
				lReturnList.Add("UPDATE Setting SET Value = 'VW60cNsEHxe49rE6D9t5lw==' WHERE Name = 'BrandingID';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE+2yEhk21FI65DmpKGcnds1wGPd3kBddX2qt+TlO83p9w==' WHERE Name = 'ForgotPasswordUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE8YlBT5qNLKqnqNhBE3c2fnwYkxxjrwltbznSYnUJ+YoQ==' WHERE Name = 'ActionRequiredFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE+at9pAfLw/m9IX9OaAoP7ifDDYNd1vp0HU/jWXzq3z2g==' WHERE Name = 'ConfirmEmailAddressFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mT8ZuG+jFvgTLkpiNaf0qKv8=' WHERE Name = 'ConflictFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE+Ge+t7pjlAe7A0PueFW2vDPDvk+mMdDK4IPTSsTuGODw==' WHERE Name = 'DeleteWorkspaceFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE8XVZ2Lp3W2bOuuzqmPonYvU4FyYVb7j5YEzb3N0J3UZQ==' WHERE Name = 'DuplicateFileNamesFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mT8ZuG+jFvgTLkpiNaf0qKv8=' WHERE Name = 'ErrorCreatingDirectoryFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE/KKW7W38PBHBJHzkqRNU4Twz8ydfeOll0wgyYk68QMPA==' WHERE Name = 'InvalidCharactersFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE/bBBc56Uh5xvLxC+k0S2cLTOz9ybO0G3PMFZ+fg+6hkgMVuMSy42fvR/XvdU4UfOo=' WHERE Name = 'LocalDiskSpaceWarningFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE94Ebs7Wl7w6usvDfvFFtPgkV9FsfBMTzUPLtyB4xoiaTtVvO3Yj0e+v3+L06Rkk6g=' WHERE Name = 'LocalFileNameTooLongFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE8WR7bBbj2gacrnpbreACtmTPOIkDrv6AQ3Cijv1mV6Pg==' WHERE Name = 'PathTooLongFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mT8ZuG+jFvgTLkpiNaf0qKv8=' WHERE Name = 'ServerDiskQuotaExceededFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mTxUfCdhhBoaxBILWYf4UtE/6OC1EnjM+1KrwEjJHEnlssdRvSiiO2juKWmpwf8qGnw==' WHERE Name = 'UnableToMountFAQUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mT8ZuG+jFvgTLkpiNaf0qKv8=' WHERE Name = 'ActiveDirectoryAddressBookHelpUrl';");
				lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mT8ZuG+jFvgTLkpiNaf0qKv8=' WHERE Name = 'CustomerSupportUrl';");
				lReturnList.Add("UPDATE Setting SET Value = 'DRlx0GX1VTMVB5SyTaN20Dt+1v6smdctEJmcmRN3cqg=' WHERE Name = 'HomePageUrl';");
				lReturnList.Add("UPDATE Setting SET Value = 'DRlx0GX1VTMVB5SyTaN20GmTXL+i4K4mGqPSdIy70zOtFPAZ2VYzw8CNv5TqMH5d' WHERE Name = 'WebHelpUrl';");
				lReturnList.Add("UPDATE Setting SET Value = 'DRlx0GX1VTMVB5SyTaN20Dt+1v6smdctEJmcmRN3cqg=' WHERE Name = 'WhatsNewURL';");
				lReturnList.Add("UPDATE Setting SET Value = 'DRlx0GX1VTMVB5SyTaN20BBkVKzxqPdSRxFPNLk5559ZDvaa5QP558v8EW9J1tE+' WHERE Name = 'TermsOfServiceURL';");
				lReturnList.Add("UPDATE Setting SET Value = 'DRlx0GX1VTMVB5SyTaN20LAIfh2j5mJVVMmLX859UPZQ7DSJoAt4BfMtb01spQd/' WHERE Name = 'PricingURL';");
				lReturnList.Add("UPDATE Setting SET Value = 'DRlx0GX1VTMVB5SyTaN20GmTXL+i4K4mGqPSdIy70zNXJgihPEJcq7aYyJ4rmol2etwAR1YWlxO5j2pcZCgW5g==' WHERE Name = 'GettingStartedGuideUrl';");
				lReturnList.Add("UPDATE Setting SET Value = 'DRlx0GX1VTMVB5SyTaN20LAIfh2j5mJVVMmLX859UPa1U2ZbX4Q8qROKpffzmFNj' WHERE Name = 'ProductURL';");

                lReturnList.Add("UPDATE Setting SET Value = '7RcJyW1mg5bIlLK32W7mT8ZuG+jFvgTLkpiNaf0qKv8=' WHERE Name = 'WorkspaceCreationDisabledUrl';");
            }
			#endregion
		}

        // This block depends on both the version and the platform, so the same database yields
        // different lists on Windows and elsewhere.
        if (pVersion < new Version("5.6.2.30") && CurrentEnvironment.Platform == OSPlatform.Windows) {
            lReturnList.Add("DELETE FROM Setting WHERE Name = 'Connector';");
        }

        if(pVersion < new Version("5.6.2.26")) {
			lReturnList.Add("DELETE FROM Setting WHERE Name = 'DefaultMacVirtualDriveType';");
		}

		// The reverse turns newest-first blocks into oldest-first execution. It also flips the
		// order of statements within each block.
		lReturnList.Reverse();
		return lReturnList;
	}

	public static List<string> GetLocalSqlQueries(Version pVersion) {
		var lReturnList = new List<string>();
	    if (pVersion < new Version("7.4.12.0")) {
	        // The new column reads 'True' for every row, and this UPDATE then sets 'False' where
	        // SynchronizerID is non-empty. Rows with a NULL SynchronizerID do not match != '' and
	        // keep 'True'.
	        lReturnList.Add("Update Workspace SET Indexed = 'False' WHERE SynchronizerID != '';");
	        lReturnList.Add("ALTER TABLE Workspace ADD COLUMN Indexed Text DEFAULT 'True';");
	    }
	    if(pVersion < new Version("6.0.8.4") && CurrentEnvironment.Platform == OSPlatform.Mac) {
			// Mac only: renames the replica Type value in place.
			lReturnList.Add("UPDATE LocalReplica SET Type='SolFSV5' WHERE Type='SolFS';");
		}
		if(pVersion < new Version("6.0.0.0")) {
			lReturnList.Add("ALTER TABLE Account ADD COLUMN PwdSalt TEXT;");
		}

		lReturnList.Reverse();
		return lReturnList;
	}
}
}
