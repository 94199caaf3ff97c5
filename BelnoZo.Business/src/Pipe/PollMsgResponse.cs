using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BelnoZo.Business.Pipe
{
    /// <summary>
    /// Written from its caller (Pipe.PollAsync, IPollMsgHandler): the reply to a legacy poll, holding the server's
    /// pushed &lt;PipeMsg&gt; messages, each made into its message class by PipeMsgFactory (tasks without a class are
    /// left out).
    /// </summary>
    public class PollMsgResponse
    {
        public PollMsgResponse(string pXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(pXml);
            PipeMsgs = doc.SelectNodes("//PipeMsg").Cast<XmlNode>()
                .Select(n => PipeMsgFactory.CreateFromXml(n.OuterXml)).Where(m => m != null).ToList();
        }

        public List<BasePipeMsg> PipeMsgs { get; }
    }
}
