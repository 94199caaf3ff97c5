using System;

namespace SyncLib.Client.DB
{
    /// <summary>
    /// Marks the DateTimeKind a stored DateTime property holds (written from its user,
    /// UnhandledFileSystemEvent.CreationTime; no copy of it was in the tree).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DateTimeKindAttribute : Attribute
    {
        public DateTimeKind Kind { get; }

        public DateTimeKindAttribute(DateTimeKind kind)
        {
            Kind = kind;
        }
    }
}
