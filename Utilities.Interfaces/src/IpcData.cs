namespace Utilities.Interfaces
{
    /// <summary>
    /// Payload passed between processes alongside an IpcMessages value; Code and Data are public
    /// fields set once by the constructor.
    /// </summary>
    public class IpcData
    {
        public int Code;
        public string Data;


        public IpcData(int pCode, string pData)
        {
            Code = pCode;
            Data = pData;
        }
    }

    /// <summary>Written from its caller (068 ShellExtensionTask): the code of an IpcData that carries no data.</summary>
    public static class IpcDataType
    {
        public const int NoType = 0;
    }
}
