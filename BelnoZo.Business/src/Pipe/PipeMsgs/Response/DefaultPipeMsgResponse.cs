/*
 * Response type with no extra members, built either from response XML or from a code and
 * description.
 */
namespace BelnoZo.Business.Pipe.PipeMsgs.Response
{
    public class DefaultPipeMsgResponse : BasePipeMsgResponse
    {
        public DefaultPipeMsgResponse(string xml)
            : base(xml)
        {}
        public DefaultPipeMsgResponse(int code, string description)
            : base(code, description)
        {}
    }
}
