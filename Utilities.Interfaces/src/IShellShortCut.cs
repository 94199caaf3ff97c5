/*
 * Disposable contract for creating a shortcut to a path with an icon file.
 */
using System;

namespace Utilities.Interfaces
{
    public interface IShellShortCut : IDisposable
    {
        void CreateShortCut(string pShortCut, string pCurrentPath, string pIconFilename);
    }
    
}
