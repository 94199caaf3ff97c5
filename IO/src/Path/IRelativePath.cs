namespace IO.Path
{
    /// <summary>
    /// A path with no root; its Key is used for prefix matching when folders are reduced.
    /// </summary>
    public interface IRelativePath
    {
        //e.g. "A\1.txt"
        string Key { get; }
        //e.g. "A\1.txt"
        string Path { get; }
        //e.g. "1.txt"
        string Name { get; }
        IRelativePath Parent { get; }
        bool IsSafePath { get; }
    }
}
