/*
 * Marks a file or directory immutable through NSFileManager attributes and clears that mark again;
 * Unlock reuses the path stored by Lock, so Lock must run first.
 */
using Foundation;
using Utilities.Interfaces;

namespace Utilities.MacOS
{
    public class LockedPath : ILockedPath
    {
        private string fullPath;

        public void Lock(string pFullPath, bool pIsFile)
        {
            fullPath = pFullPath;
            var fileAttributes = NSFileManager.DefaultManager.GetAttributes(fullPath);
            fileAttributes.Immutable = true;
            NSFileManager.DefaultManager.SetAttributes(fileAttributes, fullPath);
        }

        public void Unlock()
        {
            var fileAttributes = NSFileManager.DefaultManager.GetAttributes(fullPath);
            fileAttributes.Immutable = false;
            NSFileManager.DefaultManager.SetAttributes(fileAttributes, fullPath);
        }
    }
}
