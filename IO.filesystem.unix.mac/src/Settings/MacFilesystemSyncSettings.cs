using IO.Filesystem.Settings;
using IO.Filesystem;

namespace IO.filesystem.unix.mac.Settings
{
	/// <summary>
	/// Mac filesystem sync settings.
	/// </summary>
	public class MacFilesystemSyncSettings : IFilesystemSyncSettingsProvider
	{
		private IFilesystemInfo fsInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="MacFilesystemSyncSettings"/> class.
		/// </summary>
		/// <param name="fsInfo">Filesystem info.</param>
		public MacFilesystemSyncSettings (IFilesystemInfo fsInfo)
		{
			this.fsInfo = fsInfo;
		}

		/// <summary>
		/// Gets the prog files dir.
		/// </summary>
		/// <value>The prog files dir.</value>
		public string ProgFilesDir {
			get {
				// An empty name yields the bundle resources directory itself.
				return fsInfo.GetFilePathFromResources ("");
			}
		}

		/// <summary>
		/// Gets the unison exe.
		/// </summary>
		/// <value>The unison exe.</value>
		public string UnisonExe {
			get {
				// The bundled unison binary, resolved inside the app resources.
				return fsInfo.GetFilePathFromResources ("unison-2.48.3");
			}
		}

		/// <summary>
		/// Gets the priority.
		/// </summary>
		/// <value>The priority.</value>
		public System.Diagnostics.ProcessPriorityClass Priority {
			get {
				return System.Diagnostics.ProcessPriorityClass.BelowNormal;
			}
		}
	}
}
