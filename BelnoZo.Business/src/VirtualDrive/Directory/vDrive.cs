/*
 * Backs a virtual drive with a plain directory that has no encryption, mounting or key. MountPoint
 * and DataLocation read and write the same field, and the drive counts as mounted whenever that
 * directory exists. create() and open() end by switching on delete protection for the directory
 * through the injected IFilesystem, and close() and destroy() switch it off first. open() handles
 * a vanished directory by clearing the workspace's sync archive, flagging a full sync and
 * recreating the directory through create(). destroy() removes the directory only when it sits at
 * the default location built from the label.
 */
using System;
using System.IO;
using System.Net;


using BelnoZo.Business;
using BelnoZo.Business.VirtualDrive;
using IO.Filesystem;

using Logging;

namespace BelnoZo.Business.VirtualDrive.Directory
{
    public class vDrive : IvDrive
	{
		private string _strMountPoint;
		private string _strLabel;

		/// <summary>
		/// Each read walks the whole tree through getDirectorySize, so its cost grows with the
		/// number of entries; a missing directory reads as 0 rather than failing.
		/// </summary>
		public long Size
		{
			get 
			{
				if (System.IO.Directory.Exists(_strMountPoint))
				{
					return(getDirectorySize(new System.IO.DirectoryInfo(_strMountPoint)));
				}
				else
				{
					return (0);
				}
			}
		}
		public bool Locked
		{
			get {return(false);}
		}
		public bool Corrupted
		{
			get {return(false);}
		}
		public bool Mounted
		{
			get { return System.IO.Directory.Exists(_strMountPoint); }
		}

		public vDriveType vDriveType { get { return vDriveType.Directory; } }

		public string MountPoint
		{
			get {	return _strMountPoint;	}
			set {	_strMountPoint = value;	}
		}
        public string DataLocation
        {
            get { return MountPoint; }
            set { MountPoint = value; }
        }
		public string Label
		{
			get				{	return(_strLabel); }
			set				{	_strLabel = value; }
		}
		/// <summary>
		/// Key, ReadOnly and Encrypted are fixed for this drive type, and their setters discard the
		/// value, so assigning them has no effect.
		/// </summary>
		public string Key
		{
			get				{	return(null); }
			set				{  }
		}
		public bool ReadOnly
		{
			get				{	return(false); }
			set				{  }
		}
		public bool Encrypted
		{
			get				{	return(false); }
			set				{  }
		}
		public string Version
		{
			get; set;
		}

		private readonly ILog log = LogManager.GetClassLogger(typeof(vDrive));
        private readonly IFilesystem filesystem;

        public System.Net.ICredentials Credentials { set { } }

        public vDrive(IFilesystem filesystem)
        {
            this.filesystem = filesystem;
        }

        public bool create()
		{
			log.Info(string.Format("Creating Fileserver {0}.", _strLabel));
			// A null or empty label fails before the directory is checked or touched.
			if (string.IsNullOrEmpty(_strLabel))
			{
                log.Error("Failed to create vDrive: The Label is empty.");
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                    ErrorHandling.LogCode.VirtualDriveFailedToCreate,
                    "Failed to create vDrive: The Label is empty.");
                return false;
			}

            bool blnSuccess;

			// When the directory is missing, the failure report is raised first and creation is
			// still attempted; the result is whether DirectoryInfo.Create succeeded, and delete
			// protection is not switched on in this branch.
			if (!dataLocationExists())
            {
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                    ErrorHandling.LogCode.VirtualDriveFailedToCreate, 
                    "Failed to create Directory vDrive: Directory did not exist, and we don't want to create it here (Harbor project).");
                try
                {
                    DirectoryInfo objDir = new DirectoryInfo(_strMountPoint);
                    objDir.Create();
                    blnSuccess = true;
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToCreate, 
                        "Failed to create vDrive: Creating the Data Directory failed.", ex);

                    blnSuccess = false;
                }
			}
			else
			{
                //Directory already exists
                //  that means we really don't want to try and create it
                filesystem.SetDeleteProtection(IO.Path.GlobalPathFactory.GetRootless()
                    .CreateFromAbsolutePath("", DataLocation), true);
                // An existing directory counts as success without any further checks.
                return true;
			}

			return blnSuccess;
		}
		public bool open()
		{
			Console.WriteLine(string.Format("VirtualDrive.Directory: Opening Fileserver {0}.", _strLabel));
			log.Info(string.Format("Opening Fileserver {0}.", _strLabel));

		    // The workspace is found by matching DataLocation to a local replica; its
		    // SynchronizerID picks the archive that is cleared when the directory is gone.
		    Workspace objWorkspace = WorkspaceFactory.getInstance()
		        .getByLocalReplica(LocalReplicaFactory.getInstance().getByCurrentPath(DataLocation));

			if (!dataLocationExists())
			{
                // If Archive for this Workspace exists, remove it
			    Synchronizer objSynchronizer = SynchronizerFactory.getInstance()
			        .GetObject(objWorkspace.SynchronizerID);
				
                // Recovery runs only when the workspace has a synchronizer with a non-blank
                // archive directory: the archive is deleted recursively if present, the workspace
                // is marked for a full sync, and create() then recreates the data directory and
                // decides the result.
                if (objSynchronizer != null && !string.IsNullOrWhiteSpace(
                    objSynchronizer.WorkspaceArchiveDir))
				{
                    if (System.IO.Directory.Exists(objSynchronizer.WorkspaceArchiveDir))
                        System.IO.Directory.Delete(
                            objSynchronizer.WorkspaceArchiveDir, true);

                    log.Info("The folder will FullSync " + objWorkspace.Label + " (" + objWorkspace.Name 
                        + "), because directory was deleted.");
                    objWorkspace.FullSyncStatus = FullSyncState.Required;

				    return create();
				}

                // Without a synchronizer or an archive path, the missing directory is reported and
                // open() fails with FullSyncStatus left unchanged.
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                    ErrorHandling.LogCode.VirtualDriveFailedToOpen,
                    "Failed to create vDrive: The Data Directory doesn't exist! Create the vDrive before opening it.");

			    return false;
			}

            //Directory already exists
            //that means we really don't want to try and create it
            filesystem.SetDeleteProtection(IO.Path.GlobalPathFactory.GetRootless()
                .CreateFromAbsolutePath("", DataLocation), true);
		    return true;
		}
		public bool close()
		{
            // close() only lifts delete protection and logs; the directory and its contents stay
            // in place.
            filesystem.SetDeleteProtection(IO.Path.GlobalPathFactory.GetRootless()
                .CreateFromAbsolutePath("", DataLocation), false);
            log.Info(string.Format("Closing Fileserver {0}.", _strLabel));
			return true;
		}
		public bool destroy()
		{
            // Protection is lifted before the location check, so a custom folder that is kept also
            // ends up unprotected.
            filesystem.SetDeleteProtection(IO.Path.GlobalPathFactory.GetRootless()
                .CreateFromAbsolutePath("", DataLocation), false);
            log.Info(string.Format("Destroying Fileserver {0}.", _strLabel));
			// With label Docs the default is <UserProfile>/<AppName>/Docs; a mount point anywhere
			// else, or the same path written differently as a string (for example with a trailing
			// separator), returns true and deletes nothing.
			if (GetActiveDirectoryDefaultLocation(_strLabel) != _strMountPoint) return (true); // no autodeleting custom folders

            bool blnSuccess;

			// A directory that is already gone counts as destroyed.
			if (System.IO.Directory.Exists(_strMountPoint))
			{
				try
				{
					System.IO.Directory.Delete(_strMountPoint, true);
					blnSuccess = true;
				}
				catch (Exception ex)
				{
					DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToOpen,
                        "Failed to destroy vDrive: Failed to delete the Data Directory.", ex);
					blnSuccess = false;
				}
			}
			else
			{
				return (true);
			}

			return blnSuccess;
		}

		/// <summary>
		/// Builds &lt;user profile&gt;/&lt;AppName&gt;/&lt;vaultName&gt; with Path.Combine;
		/// destroy() is its only caller and uses it for the string comparison.
		/// </summary>
		string GetActiveDirectoryDefaultLocation(string vaultName)
		{
			string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), Branding.BrandSettings.AppName);
			return (Path.Combine(path, vaultName));
		}

		/// <summary>
		/// Recursively sums FileInfo.Length over every file below dir, while directories add
		/// nothing themselves. A folder holding a 100-byte file and a subfolder with a 50-byte file
		/// gives 150. Any exception from GetFileSystemInfos, such as denied access, propagates out
		/// of Size.
		/// </summary>
		private static long getDirectorySize(System.IO.DirectoryInfo dir)
		{
			long size = 0;
			System.IO.FileSystemInfo[] fis = dir.GetFileSystemInfos();
			foreach (System.IO.FileSystemInfo fi in fis) 
			{
				if (fi is System.IO.DirectoryInfo)
				{
					size += getDirectorySize((System.IO.DirectoryInfo)fi);
				}
				else if (fi is System.IO.FileInfo)
				{
					size += ((System.IO.FileInfo)fi).Length;
				}
			}
			return size; 
		}

		/// <summary>
		/// Same test as Mounted; create() and open() use it to choose their branch.
		/// </summary>
		public bool dataLocationExists() { return (System.IO.Directory.Exists (_strMountPoint)); }

        public string IconPath { get { return string.Empty; } set { } }
    }
}
