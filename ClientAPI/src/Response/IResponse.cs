/*
 * Base reply contract; every API class here compares Status with Success.
 */
using System.Diagnostics.CodeAnalysis;

namespace ClientAPI.Response
{
    public interface IResponse
    {
        string Message { get; }
        Status Status { get; }
    }
}
