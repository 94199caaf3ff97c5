/*
 * Response contract that adds an account name and email to IResponse.
 */
namespace ClientAPI.Response
{
    public interface IRequestAccess : IResponse
    {
        string AccountName { get; }
        string Email { get; }
    }
}
