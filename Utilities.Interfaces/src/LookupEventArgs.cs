/*
 * Lookup request data: a path and whether paths should be retrieved.
 */
using System;

namespace Utilities.Interfaces
{
    public class LookupEventArgs : EventArgs
    {
        public Boolean RetrievePaths { get; set; }

        public String Path { get; set; }
    }
}
