/*
 * Root whose path is the full path of the given local directory.
 */
using System.IO.Abstractions;
using IO;
using Newtonsoft.Json;


namespace SyncLib
{
    public class LocalRootNode : RootNode, ILocalRootNode
    {
        public LocalRootNode(IDirectoryInfo pRoot) : base(pRoot.FullName)
        { }
    }
}
