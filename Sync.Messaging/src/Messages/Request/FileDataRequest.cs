/*
 * Request for a byte range of a file under a sync task ID. The relative path is normalized through
 * PathHelper whenever it is set. startByte and stopByte are sent as given, and the workspace name
 * is kept only for ToString.
 */
using System.Text.Json.Serialization;
using IO.Path;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class FileDataRequest : RequestMessage
    {
        private string _relativePath;

        /// <summary>
        /// Parameterless constructor marked for deserialization. The deserializer then fills
        /// properties through their setters, so an incoming path is normalized too.
        /// </summary>
        [JsonConstructor]
        public FileDataRequest()
        {
        }

        public FileDataRequest(Guid syncId, string relativePath, long startByte, long stopByte, string workspaceName)
        {
            TaskID = syncId;

            RelativePath = relativePath;

            StartByte = startByte;

            StopByte = stopByte;
            
            WorkspaceName = workspaceName;
        }

        [JsonIgnore]
        private string WorkspaceName { get; set; }

        /// <summary>
        /// The relative path of the file to retrieve data from.
        /// </summary>
        /// <example>
        /// RelativePath = "\Full File.txt";
        /// </example>
        [JsonPropertyName("path")]
        public string RelativePath
        {
            get { return _relativePath; }
            // Every assignment, from the constructor or the deserializer, stores the normalized
            // form, so the getter never returns the raw input.
            set { _relativePath = PathHelper.NormalizeRelativePath(value);  }
        }

        [JsonPropertyName("startByte")]
        public long StartByte { get; set; }

        [JsonPropertyName("stopByte")]
        public long StopByte { get; set; }
        
        public override string ToString()
        {
            return base.ToString() + " - WorkspaceName: [" + WorkspaceName + "] - RelativePath: [" + RelativePath + "]";
        }
    }
}
