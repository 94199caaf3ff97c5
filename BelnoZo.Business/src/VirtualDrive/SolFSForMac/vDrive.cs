using IO.Filesystem;

namespace BelnoZo.Business.VirtualDrive.SolFSForMac
{
    /// <summary>
    /// Written from its caller (vDriveFactory, Mac only): the SolFS encrypted container on the Mac, the same
    /// SolFS .NET API as the Windows drive, mounted for the current user.
    /// </summary>
    public class vDrive : SolFSV5.vDrive
    {
        public vDrive(IFilesystem filesystem) : base(false, filesystem)
        {
        }
    }
}
