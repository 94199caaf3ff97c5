/*
 * Tells whether a problem's path was found locally or remotely.
 */
namespace Problems.Sync
{
	public enum PathOrigin
	{
		Local,
		Remote
	}
}
