/*
 * Sends email and password, with Task defaulting to the type name Logon.
 */
namespace ClientAPI.Request
{
    public class Logon : ControllerRequest
    {
        public Logon(string pEmail, string pPassword)
        {
            Params.Add("Email", pEmail);
            Params.Add("Password", pPassword);
        }
    }
}
