namespace IO.Path
{
    /// <summary>
    /// A path tied to a root; Key stays the same across ToRelativePath.
    /// </summary>
    public interface IPath
    {
        //e.g. "C:\"
        string Root { get; }
        //e.g. "A\1.txt"
        string Key { get; }
        //e.g. "1.txt"
        string Name { get; }
        IPath Parent { get; }
        //e.g. "A\1.txt"
        string Relative { get; }
        //e.g. "A\1.txt"
        string Absolute { get; }
        /// <summary>
        /// IsSafePath holds a flag only; its rules are set by the implementing class.
        /// </summary>
        bool IsSafePath { get; }

        bool IsSpecialPath();

        /// <summary>
        /// Converts to relative path without changing the key.
        /// </summary>
        IRelativePath ToRelativePath();
    }
}
