/*
 * Maps the client's sync database onto EF Core entities: each Setup method binds one entity type
 * to a named table and its properties to named columns. OnModelCreating runs all of them and then
 * hands the builder to the base context. Enum properties of the PathsToIndex and EventsToHandle
 * tables are stored as their member names through shared string converters, and their flags as the
 * text "True" or "False". The other tables only get table and column names here, plus a few
 * properties left out of the mapping.
 */
namespace SyncLib.Client.DB
{
    using System;
    using global::DB.Data;
    using global::DB.Data.Connection;
    using IO;
    using IO.filesystem.Watcher;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
    using Microsoft.EntityFrameworkCore.Storage;
    using SyncLib.DB;
    using SyncLib.DB.Models;

    public class ClientContext : BraberiaContext
    {
        /// <summary>
        /// Writes an enum value as its member name, so a member named Folder would be stored as
        /// "Folder", and reads it back with Enum.Parse. This overload is case-sensitive and throws
        /// ArgumentException on text that is neither a defined name nor a number, so renaming a
        /// member breaks reading rows written under the old name. The five converters below follow
        /// the same pattern and are shared by every context instance.
        /// </summary>
        private static readonly ValueConverter<NodeType, string> nodeTypeConverter = new ValueConverter<NodeType, string>(
            v => v.ToString(),  // ToLamdaExpression
            v => (NodeType)Enum.Parse(typeof(NodeType), v));  // FromLambdaExpression

        private static readonly ValueConverter<EventType, string> eventTypeConverter = new ValueConverter<EventType, string>(
            v => v.ToString(),  // ToLamdaExpression
            v => (EventType)Enum.Parse(typeof(EventType), v));  // FromLambdaExpression

        private static readonly ValueConverter<SyncStatus, string> syncStatusConverter = new ValueConverter<SyncStatus, string>(
            v => v.ToString(),  // ToLamdaExpression
            v => (SyncStatus)Enum.Parse(typeof(SyncStatus), v));  // FromLambdaExpression

        private static readonly ValueConverter<SyncPathType, string> syncPathTypeConverter = new ValueConverter<SyncPathType, string>(
            v => v.ToString(),  // ToLamdaExpression
            v => (SyncPathType)Enum.Parse(typeof(SyncPathType), v));  // FromLambdaExpression

        private static readonly ValueConverter<SyncDirection, string> syncDirectionConverter = new ValueConverter<SyncDirection, string>(
            v => v.ToString(),  // ToLamdaExpression
            v => (SyncDirection)Enum.Parse(typeof(SyncDirection), v));  // FromLambdaExpression

        private static readonly ValueConverter<RecursiveMode, string> recursiveModeConverter = new ValueConverter<RecursiveMode, string>(
            v => v.ToString(),  // ToLamdaExpression
            v => (RecursiveMode)Enum.Parse(typeof(RecursiveMode), v));  // FromLambdaExpression

        /// <summary>
        /// The arguments are the false text and then the true text, so true is written as "True"
        /// and false as "False", the same spelling bool.ToString gives.
        /// </summary>
        private static readonly BoolToStringConverter boolConverter = new BoolToStringConverter("False", "True");

        /// <summary>
        /// Both constructors only pass their argument on to the base context and add nothing of
        /// their own.
        /// </summary>
        public ClientContext(DbContextOptions options) : base(options)
        {
        }

        public ClientContext(ISqlLiteInfo databaseInfo) : base(databaseInfo)
        {
        }

        /// <summary>
        /// EF Core calls this while it builds the model. Each of the eight Setup calls configures a
        /// different entity type, so their order among themselves does not matter. The base call
        /// comes last, so any fluent configuration it makes for the same properties is applied
        /// afterwards and takes effect over these.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            this.SetupEvent(modelBuilder);
            this.SetupNode(modelBuilder);
            this.SetupSetting(modelBuilder);
            this.SetupIndexer(modelBuilder);
            this.SetupIgnoreEvents(modelBuilder);
            this.SetupFileSystemEvents(modelBuilder);
            this.SetupIndexPathsSystemEvents(modelBuilder);
            this.SetupEventToHandle(modelBuilder);

            base.OnModelCreating(modelBuilder);
        }

        private void SetupEvent(ModelBuilder modelBuilder)
        {
            // Event shares its Path, PathKey, Parent and sync column names with UnhandledEvent,
            // but no converters are attached here. Its enum and flag columns are therefore stored
            // however EF Core's defaults or other configuration decide, not as the text used by
            // EventsToHandle.
            modelBuilder.Entity<Event>().ToTable("Event");

            modelBuilder.Entity<Event>().Property(e => e.Path).HasColumnName("Path");
            modelBuilder.Entity<Event>().Property(e => e.NodeType).HasColumnName("NodeType");
            modelBuilder.Entity<Event>().Property(e => e.EventType).HasColumnName("EventType");
            modelBuilder.Entity<Event>().Property(e => e.Parent).HasColumnName("Parent");
            modelBuilder.Entity<Event>().Property(e => e.PathKey).HasColumnName("PathKey");

            modelBuilder.Entity<Event>().Property(e => e.HighPriority).HasColumnName("HighPriority");
            modelBuilder.Entity<Event>().Property(e => e.SyncStatus).HasColumnName("SyncStatus");
            modelBuilder.Entity<Event>().Property(e => e.SyncDirection).HasColumnName("SyncDirection");
            modelBuilder.Entity<Event>().Property(e => e.SyncType).HasColumnName("SyncType");
            modelBuilder.Entity<Event>().Property(e => e.RecursiveMode).HasColumnName("RecursiveMode");
            modelBuilder.Entity<Event>().Property(e => e.Revert).HasColumnName("Revert");

            // These properties are excluded from the model: they are neither saved nor loaded, and
            // they can't be used in queries that EF Core turns into SQL. The stored priority and
            // revert flags for this table are the HighPriority and Revert properties, not
            // IsHighPriority and IsRevertEvent.
            modelBuilder.Entity<Event>().Ignore(e => e.WorkspaceName);
            modelBuilder.Entity<Event>().Ignore(e => e.LocationId);
            modelBuilder.Entity<Event>().Ignore(e => e.IsHighPriority);
            modelBuilder.Entity<Event>().Ignore(e => e.IsRevertEvent);
            modelBuilder.Entity<Event>().Ignore(e => e.CreationDstamp);
        }

        private void SetupNode(ModelBuilder modelBuilder)
        {
            // Only the table and column names are set for nodes. PathKey and ParentKey are mapped
            // as separate columns alongside Path and Parent.
            modelBuilder.Entity<Node>().ToTable("Nodes");

            modelBuilder.Entity<Node>().Property(n => n.WorkspaceName).HasColumnName("Workspacename");
            modelBuilder.Entity<Node>().Property(n => n.Path).HasColumnName("Path");
            modelBuilder.Entity<Node>().Property(n => n.Hash).HasColumnName("Hash");
            modelBuilder.Entity<Node>().Property(n => n.Mtime).HasColumnName("Mtime");
            modelBuilder.Entity<Node>().Property(n => n.Ctime).HasColumnName("Ctime");
            modelBuilder.Entity<Node>().Property(n => n.Size).HasColumnName("Size");
            modelBuilder.Entity<Node>().Property(n => n.Type).HasColumnName("Type");
            modelBuilder.Entity<Node>().Property(n => n.Parent).HasColumnName("Parent");
            modelBuilder.Entity<Node>().Property(n => n.PathKey).HasColumnName("PathKey");
            modelBuilder.Entity<Node>().Property(n => n.ParentKey).HasColumnName("ParentKey");
        }

        private void SetupSetting(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Setting>().ToTable("Settings");

            modelBuilder.Entity<Setting>().Property(s => s.Name).HasColumnName("Name");
            modelBuilder.Entity<Setting>().Property(s => s.Value).HasColumnName("Value");
        }

        private void SetupIndexer(ModelBuilder modelBuilder)
        {
            // The entity type named Index is mapped to the IndexInfo table, not to a table named
            // after the class.
            modelBuilder.Entity<Index>().ToTable("IndexInfo");

            modelBuilder.Entity<Index>().Property(s => s.RelativePath).HasColumnName("RelativePath");
            // The property is ParentPath, but the column is named Parent, the same column name the
            // event tables use.
            modelBuilder.Entity<Index>().Property(s => s.ParentPath).HasColumnName("Parent");
            modelBuilder.Entity<Index>().Property(s => s.IndexType).HasColumnName("IndexType");
            modelBuilder.Entity<Index>().Property(s => s.IndexReason).HasColumnName("IndexReason");
            modelBuilder.Entity<Index>().Property(s => s.IndexSolution).HasColumnName("IndexSolution");
            modelBuilder.Entity<Index>().Property(s => s.NodeType).HasColumnName("NodeType");
            modelBuilder.Entity<Index>().Property(s => s.EventType).HasColumnName("EventType");
        }

        private void SetupIgnoreEvents(ModelBuilder modelBuilder)
        {
            // The class is IgnoredEvent and the table is IgnoreEvents. Like Event, no converters
            // are set, so its enum and flag columns keep their default storage.
            modelBuilder.Entity<IgnoredEvent>().ToTable("IgnoreEvents");

            modelBuilder.Entity<IgnoredEvent>().Property(s => s.Path).HasColumnName("Path");
            modelBuilder.Entity<IgnoredEvent>().Property(s => s.PathKey).HasColumnName("PathKey");
            modelBuilder.Entity<IgnoredEvent>().Property(s => s.Parent).HasColumnName("Parent");
            modelBuilder.Entity<IgnoredEvent>().Property(s => s.NodeType).HasColumnName("NodeType");
            modelBuilder.Entity<IgnoredEvent>().Property(s => s.EventType).HasColumnName("EventType");
            modelBuilder.Entity<IgnoredEvent>().Property(s => s.SyncType).HasColumnName("SyncType");
            modelBuilder.Entity<IgnoredEvent>().Property(s => s.SyncDirection).HasColumnName("SyncDirection");
            modelBuilder.Entity<IgnoredEvent>().Property(s => s.Revert).HasColumnName("Revert");
        }

        private void SetupFileSystemEvents(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UnhandledFileSystemEvent>().ToTable("FileSystemEventsToHandle");

            modelBuilder.Entity<UnhandledFileSystemEvent>().Property(s => s.Path).HasColumnName("Path");
            modelBuilder.Entity<UnhandledFileSystemEvent>().Property(s => s.NodeType).HasColumnName("NodeType");
            modelBuilder.Entity<UnhandledFileSystemEvent>().Property(s => s.EventType).HasColumnName("EventType");
            modelBuilder.Entity<UnhandledFileSystemEvent>().Property(s => s.RenameCandidate).HasColumnName("RenameCandidate");
            modelBuilder.Entity<UnhandledFileSystemEvent>().Property(s => s.CreationTime).HasColumnName("CreationTime");

            // Only RenameCandidate is stored for this table. By contrast, IndexPath below stores
            // an IsRenameCandidate column directly as "True"/"False" text.
            modelBuilder.Entity<UnhandledFileSystemEvent>().Ignore(e => e.IsRenameCandidate);
        }

        private void SetupIndexPathsSystemEvents(ModelBuilder modelBuilder)
        {
            // Unlike the static fields, these two converters are locals that are created each time
            // the model is built and used only in this method.
            var indexPathTypeConverter = new ValueConverter<IndexPathType, string>(
                v => v.ToString(),  // ToLamdaExpression
                v => (IndexPathType)Enum.Parse(typeof(IndexPathType), v));  // FromLambdaExpression

            // This local shadows the static eventTypeConverter field, but only inside this method.
            // Here the EventType column is converted as FilesystemEventType, while
            // SetupEventToHandle sees the field and converts its column as EventType. Renaming
            // either one changes which converter a line binds to.
            var eventTypeConverter = new ValueConverter<FilesystemEventType, string>(
                v => v.ToString(),  // ToLamdaExpression
                v => (FilesystemEventType)Enum.Parse(typeof(FilesystemEventType), v));  // FromLambdaExpression

            modelBuilder.Entity<IndexPath>().ToTable("PathsToIndex");

            modelBuilder.Entity<IndexPath>().Property(s => s.Path).HasColumnName("Path");
            // Every column of this table except Path is stored as text: Action and EventType
            // through the locals above, and NodeType, SyncPathType and the flag through the shared
            // fields.
            modelBuilder.Entity<IndexPath>().Property(s => s.Action).HasColumnName("Action").HasConversion(indexPathTypeConverter);
            modelBuilder.Entity<IndexPath>().Property(s => s.NodeType).HasColumnName("NodeType").HasConversion(nodeTypeConverter);
            modelBuilder.Entity<IndexPath>().Property(s => s.EventType).HasColumnName("EventType").HasConversion(eventTypeConverter);
            modelBuilder.Entity<IndexPath>().Property(s => s.SyncPathType).HasColumnName("SyncPathType").HasConversion(syncPathTypeConverter);
            modelBuilder.Entity<IndexPath>().Property(s => s.IsRenameCandidate).HasColumnName("IsRenameCandidate").HasConversion(boolConverter);
        }

        private void SetupEventToHandle(ModelBuilder modelBuilder)
        {
            // This is the one table besides PathsToIndex whose enum and flag columns are all
            // converted, so rows read here must hold member names and "True"/"False" text.
            modelBuilder.Entity<UnhandledEvent>().ToTable("EventsToHandle");

            modelBuilder.Entity<UnhandledEvent>().Property(s => s.Path).HasColumnName("Path");
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.Parent).HasColumnName("Parent");
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.PathKey).HasColumnName("PathKey");
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.NodeType).HasColumnName("NodeType").HasConversion(nodeTypeConverter);
            // eventTypeConverter here is the static EventType field, because the
            // FilesystemEventType local of the previous method is not in scope.
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.EventType).HasColumnName("EventType").HasConversion(eventTypeConverter);
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.SyncStatus).HasColumnName("SyncStatus").HasConversion(syncStatusConverter);
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.SyncDirection).HasColumnName("SyncDirection").HasConversion(syncDirectionConverter);
            // SyncType goes through the SyncPathType converter, the same one used for IndexPath's
            // SyncPathType column, so both tables write the same member names.
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.SyncType).HasColumnName("SyncType").HasConversion(syncPathTypeConverter);
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.RecursiveMode).HasColumnName("RecursiveMode").HasConversion(recursiveModeConverter);
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.Revert).HasColumnName("Revert").HasConversion(boolConverter);
            // The property IsHighPriority is stored in a column named HighPriority. For Event,
            // that column name belongs to the HighPriority property, while IsHighPriority is
            // ignored there.
            modelBuilder.Entity<UnhandledEvent>().Property(s => s.IsHighPriority).HasColumnName("HighPriority").HasConversion(boolConverter);
        }
    }
}
