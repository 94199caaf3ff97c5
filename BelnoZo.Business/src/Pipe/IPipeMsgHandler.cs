/*
 * Single-method contract for code that consumes a BasePipeMsgResponse.
 */
namespace BelnoZo.Business.Pipe {
    public interface IPipeMsgHandler {
        void Handle(BasePipeMsgResponse pResponse);
    }
}
