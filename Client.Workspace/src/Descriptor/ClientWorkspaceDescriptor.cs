/*
 * Holds a workspace's name, label and server host name and formats them as text.
 */
namespace Client.Workspace.Descriptor
{
    public struct ClientWorkspaceDescriptor
    {
        public string Name;
        public string Label;
        public string ServerHostName;

        public override string ToString()
        {
            return $"[Name {Name}, Label{Label}, Server host {ServerHostName}]";
        }
    }
}
