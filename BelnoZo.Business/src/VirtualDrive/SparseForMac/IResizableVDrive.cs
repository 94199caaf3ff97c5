namespace BelnoZo.Business.VirtualDrive.SparseForMac
{
    /// <summary>Written from its implementer (the sparse image drive): a drive whose size can be changed.</summary>
    public interface IResizableVDrive : IvDrive
    {
        void Resize(int sizeInGB);
    }
}
