/*
 * Applies a workspace's path permissions to the filesystem, or resets them.
 */
using AccessControl.Path;

namespace AccessControl.Access
{
	public interface IAccessFilter
	{
		void AddFilter(IPathPermissions pathPermissions);
		void RemoveFilter();
	}
}
