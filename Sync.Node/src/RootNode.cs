/*
 * Base for roots, identified only by their path string.
 */
using System.Collections.Generic;

namespace Sync.Node
{
    public abstract class RootNode : IO.IRootNode
    {
		public string Path {get; private set;}

		protected RootNode( string pRootPath )
		{
			this.Path = pRootPath;
		}
		
		public override bool Equals(object obj)
		{
			RootNode rootNode = obj as RootNode;

			// Correct data type?
			if (rootNode == null)
				return false;

			return Equals(rootNode);
		}

		/// <summary>
		/// Equal when the path strings match exactly; case and separators are not normalized.
		/// </summary>
		public bool Equals(IO.IRootNode p)
		{
			if ((object)p == null)
				return false;

			// Is the root path different?
			if (p.Path != this.Path)
				return false;

			return true;
		}

		/// <summary>
		/// Hashes only Path, matching what equality compares.
		/// </summary>
		public override int GetHashCode()
		{
			return 467214278 +
				EqualityComparer<string>.Default.GetHashCode(Path);
		}
    }
}
