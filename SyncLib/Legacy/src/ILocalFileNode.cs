/*
 * A file node that also carries the file-system entry its metadata is read from.
 */
using IO;
using System.IO.Abstractions;

namespace SyncLib
{
    public interface ILocalFileNode : IO.IFileNode
        {
        IFileInfo Info { get; set; }
        }
    }
