/*
 * Holds a workspace name and label as a value type, printed in a bracketed form.
 */
using Logging;

namespace Workspace.Descriptor
{
    public struct WorkspaceDescriptor
    {
        public string Name;
        public string Label;

        public override string ToString ()
        {
            return "[Name " + Name + ", Label" + Label + "]";
        }
    }
}
