/*
 * Root for archive nodes, holding only the given root path; equality comes from RootNode.
 */
using System;
using IO;
using SyncLib.DB.Models;

namespace SyncLib
{
    public class ArchiveRootNode : RootNode
    {
        public ArchiveRootNode(String pRootPath) : base(pRootPath)
            { }
        }
    }
