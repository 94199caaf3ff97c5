/*
 * A root location identified by its path string, with equality members.
 */
namespace IO
{
    public interface IRootNode
    {
        string Path { get; }

        bool Equals(object obj);
        bool Equals(IRootNode p);
    }
}
