/*
 * Single-method contract for code that consumes a PollMsgResponse.
 */
namespace BelnoZo.Business.Pipe {
    public interface IPollMsgHandler {
        void Handle(PollMsgResponse pResponse);
    }
}
