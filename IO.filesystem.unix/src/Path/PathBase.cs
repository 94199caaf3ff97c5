namespace IO.Path
{
    /// <summary>
    /// Written from its subclasses (081 UnixPath, 031 MacPath): a path under a root, built empty and then initialized
    /// from an absolute or a relative path. The relative part is normalized by PathHelper; the Key is its lower-case
    /// form, as the archive and events store PathKey (Path.ToLower()); paths are equal by Key, as 078 WindowsPath
    /// (callers compare them so, in NodeInfo.Equals and in node and error dictionaries); paths derived here (Parent)
    /// are made by the subclass through GetNewPathInstance.
    /// It lives in this assembly, not in IO, because a type IO.Path.Path in IO would make "Path" ambiguous in every
    /// file that imports both System.IO and IO.Path.
    /// </summary>
    public abstract class Path : IPath
    {
        public string Root { get; private set; }
        public string Relative { get; private set; }
        public string Key => Relative.ToLower();
        public string Name => PathHelper.GetName(Relative);
        public string Absolute => Relative.Length == 0 ? Root : System.IO.Path.Combine(Root, Relative);
        public IPath Parent => Relative.Length == 0 ? null : GetNewPathInstance(Root, System.IO.Path.Combine(Root, PathHelper.GetParent(Relative)));
        public bool IsSafePath => PathHelper.IsSafePath(Relative);

        /// <summary>With an empty root the path keeps its absolute form (its leading '/'), as the replica's temp folder.</summary>
        protected void InitializeFromAbsolute(string root, string absolutePath)
        {
            SetRoot(root);
            Relative = Root.Length == 0 && !string.IsNullOrEmpty(absolutePath) ? PathHelper.NormalizeAbsolutePath(absolutePath) : PathHelper.GetRelativePath(Root, absolutePath);
        }

        protected void InitializeFromRelative(string root, string relativePath)
        {
            SetRoot(root);
            Relative = PathHelper.NormalizeRelativePath(relativePath);
        }

        /// <summary>The file system root "/" stays "/" (normalizing would trim it to nothing).</summary>
        void SetRoot(string root)
        {
            root = root ?? "";
            var normalized = PathHelper.NormalizeAbsolutePath(root);
            Root = normalized.Length == 0 && root.StartsWith("/") ? "/" : normalized;
        }

        protected abstract IPath GetNewPathInstance(string root, string absolutePath);

        public abstract IRelativePath ToRelativePath();

        /// <summary>Symbolic links are special; a missing path is not.</summary>
        public virtual bool IsSpecialPath()
        {
            var absolute = Absolute;
            if (!System.IO.File.Exists(absolute) && !System.IO.Directory.Exists(absolute)) return false;
            return System.IO.File.GetAttributes(absolute).HasFlag(System.IO.FileAttributes.ReparsePoint);
        }

        public override string ToString()
        {
            return Absolute;
        }

        public override bool Equals(object obj) => obj is IPath other && other.Key == Key;

        public override int GetHashCode() => Key.GetHashCode();
    }

    /// <summary>
    /// Written from its subclasses (081 UnixRelativePath, 031 MacRelativePath): a rootless path, normalized by
    /// PathHelper and keyed in lower case as Path; Parent is made by the subclass through GetNewPathInstance.
    /// </summary>
    public abstract class RelativePath : IRelativePath
    {
        public string Path { get; private set; }
        public string Key => Path.ToLower();
        public string Name => PathHelper.GetName(Path);
        public IRelativePath Parent => Path.Length == 0 ? null : GetNewPathInstance(PathHelper.GetParent(Path));
        public bool IsSafePath => PathHelper.IsSafePath(Path);

        protected void Initialize(string relativePath)
        {
            Path = PathHelper.NormalizeRelativePath(relativePath);
        }

        protected abstract IRelativePath GetNewPathInstance(string path);

        public override string ToString()
        {
            return Path;
        }
    }
}
