/*
 * Value holding the workspace name, prefix and path of one link read by SearchE2FLinkResponse.
 */
using System;

namespace ClientAPI.Response.Object
{
    public class E2FLink : IEquatable<E2FLink>
    {

        public E2FLink(string workspacename, string prefix, string path)
        {
            WorkspaceName = workspacename;
            Prefix = prefix;
            Path = path;
        }
        public string WorkspaceName { get; }
        public string Prefix { get; }
        public string Path { get; }

        public bool Equals(E2FLink other)
        {
            // Null is unequal; otherwise all three strings must match ordinally, and a null
            // property on this instance throws.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) // try compares references
                return true;

            return Prefix.Equals(other.Prefix)
                && Path.Equals(other.Path)
                && WorkspaceName.Equals(other.WorkspaceName);
        }

    }
}
