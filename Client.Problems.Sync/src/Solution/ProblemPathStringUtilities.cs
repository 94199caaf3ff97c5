/*
 * Static helpers that derive a replacement path for a problem path. They either rebuild it with a
 * new file name under the same parent, or make it unique by appending a number, optionally adding
 * the current user name or sanitizing invalid characters first. Each result is turned back into an
 * IPath through the given path factory.
 */
using IO.Path;
using System;
using System.IO;
using Client.Problems.Sync.Helper;
using Sync.Replica;
using SyncLib.Client.Replica;

namespace Client.Problems.Sync.Solution
{
    public static class ProblemPathStringUtilities
    {
        public static IPath ConstructNewPath(string pNewFileName, IPath pOriginalPath, IPathFactory pPathFactory) {
            // Joins the parent's relative path with the new name; for example, parent "docs" and
            // "a.txt" give "docs\a.txt" on Windows.
            string combinedInRel = Path.Combine(pOriginalPath.Parent.Relative, pNewFileName);

            return pPathFactory.CreateFromRelativePath(combinedInRel);
        }

        public static IPath AppendNumberToPath(IPath pPath, IPathFactory pPathFactory)
        {
            var mUniquePathName = new UniquePathName("");
            // Uniqueness is checked on the absolute path, so the result is rebuilt with
            // CreateFromAbsolutePath.
            string uniqueAbsolutePath = mUniquePathName.GetUnique(pPath.Absolute);

            return pPathFactory.CreateFromAbsolutePath(uniqueAbsolutePath);
        }

        public static IPath AppendNumberAndUserToPath(IPath pPath, IPathFactory pPathFactory)
        {
            // Spaces in the user name become hyphens; for example, "A B" becomes "A-B".
            string currentUser = Environment.UserName.Replace(" ", "-");

            var mUniquePathName = new UniquePathName("");
            string uniqueAbsolutePath = mUniquePathName.GetUniqueWithUser(pPath.Absolute, currentUser);

            return pPathFactory.CreateFromAbsolutePath(uniqueAbsolutePath);
        }

        public static IPath AppendNumberToInvalidChars(IPath pPath, IPathFactory pPathFactory)
        {
            // The sanitized relative path is turned into a new IPath, so the uniqueness check runs
            // on the cleaned absolute path rather than the original one.
            string pathString = PathHelper.Sanitize(pPath.Relative);

            IPath mSanitizedPath = pPathFactory.CreateFromRelativePath(pathString);

            var mUniquePathName = new UniquePathName("");
            string uniqueAbsolutePath = mUniquePathName.GetUnique(mSanitizedPath.Absolute);

            return pPathFactory.CreateFromAbsolutePath(uniqueAbsolutePath);
        }
    }
}
