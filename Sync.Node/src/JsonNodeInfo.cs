/*
 * Serializable node record with lowercase JSON names. Times are Unix seconds held as long, and
 * Path is relative to the root.
 */
using System.Text.Json.Serialization;

namespace Sync.Node
{
    public class JsonNodeInfo
    {
        [JsonPropertyName("path")]
        public string Path {get; set;}
        [JsonPropertyName("ctime")]
        public long Ctime {get; set;}
        [JsonPropertyName("mtime")]
        public long Mtime {get; set;}
        [JsonPropertyName("hash")]
        public string Hash {get; set;}
        [JsonPropertyName("size")]
        public long Size {get; set;}
        [JsonPropertyName("type")]
        public IO.NodeType Type {get; set;}

        /// <summary>
        /// Gives the same "[Type][Path]" shape as NodeInfo.ToString, for logging.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}][{1}]", this.Type, this.Path);
        }
    }
}
