using System.Diagnostics.CodeAnalysis;

namespace ClientAPI.Response
{
    /// <summary>
    /// Common shape of every response. Status is checked against Success.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public interface IResponse
    {
        string Message { get; }
        Status Status { get; }
    }
}
