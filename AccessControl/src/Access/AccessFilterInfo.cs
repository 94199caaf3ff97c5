/*
 * One applied filesystem rule: workspace name, full path and access type.
 */
using IO.Path;
using SyncLib.DB;

namespace AccessControl.Access
{
	public class AccessFilterInfo
	{
		public string WorkspaceName { get; set; }

		public IPath Path { get; set; }

		public AccessType Settings { get;  set; }
	}
}
