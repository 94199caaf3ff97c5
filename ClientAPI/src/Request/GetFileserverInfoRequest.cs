/*
 * Controller request for one file server, chosen either by label or by name.
 */
using System.Net.Mail;

namespace ClientAPI.Request
{
    public class GetFileserverInfoRequest : ControllerRequest
    {
        public override string GetTask()
        {
            return "GetFileserverInfo";
        }

        public void SetLabel(string label)
        {
            // Both keys are cleared first because Add would append to an existing value, so the
            // two setters exclude each other and the last call wins.
            Params.Remove("FileserverLabel");
            Params.Remove("FileserverName");
            Params.Add("FileserverLabel", label);
        }

        public void SetName(string name)
        {
            Params.Remove("FileserverLabel");
            Params.Remove("FileserverName");
            Params.Add("FileserverName", name);
        }
    }
}
