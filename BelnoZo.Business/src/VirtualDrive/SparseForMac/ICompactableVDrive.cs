/*
 * Extends IvDrive with compacting the image and resizing it to a size in gigabytes.
 */
#region using
using System.IO.Abstractions;
#endregion
namespace BelnoZo.Business.VirtualDrive.SparseForMac
{
    public interface ICompactableVdrive : IvDrive
    {
        void Compact();
        void Resize(int sizeInGB);
    }
}
