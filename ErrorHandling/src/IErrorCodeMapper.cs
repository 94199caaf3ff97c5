/*
 * Maps a map name to a numeric code, and a code back to a tag.
 */
namespace ErrorHandling
{
	public interface IErrorCodeMapper
	{
		int ToCode(string map);
		string ToTag(int code);
	}
}
