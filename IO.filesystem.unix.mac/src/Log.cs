/*
 * Exposes one shared read-only string tag, FilesystemMac, as a static constant.
 */
namespace IO.filesystem.unix.mac
{
	
	public static class Log {
		
		public static readonly string TAG = "FilesystemMac";
	}
}
