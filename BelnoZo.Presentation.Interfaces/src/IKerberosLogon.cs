/*
 * Logon form contract that only sets and reads back a username.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IKerberosLogon : IForm
    {
        void SetUsername(string pUsername);
        string GetUsername();
    }
}
