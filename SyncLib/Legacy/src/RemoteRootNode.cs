/*
 * Root for remote nodes; the parameterless form uses an empty root path, which the remote node
 * constructors pass to their base.
 */
using System;
using IO;
using Newtonsoft.Json;

namespace SyncLib
{
    public class RemoteRootNode : RootNode, IRemoteRootNode
    {

        public RemoteRootNode() : base("")
            {
            }
        public RemoteRootNode(String pRootPath) : base(pRootPath)
            { }
        }
    }
