/*
 * An Entity Framework Core context for a workspace database, built from SQLite connection info or
 * from ready options. When the model is created, it maps Node to the "Nodes" table with explicit
 * column names, then lets the base context add its configuration.
 */
using System;
using DaldeNor;
using DB.Data;
using DB.Data.Connection;
using DB.Models;
using Microsoft.EntityFrameworkCore;
using SyncLib.DB.Models;
using IO.Path;
using IO.filesystem;

namespace SyncLib.Client.DB
{
    public class WorkspaceContext : BraberiaContext, IWorkspaceContext
    {
        public WorkspaceContext(ISqlLiteInfo databaseInfo) : base(databaseInfo) {}
        public WorkspaceContext(DbContextOptions options) : base(options) {}

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The Node mapping runs first; if the base context also configures Node, its later
            // calls take precedence.
            SetupNode(modelBuilder);

            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// This method is virtual so subclasses can change the mapping; the column names are fixed
        /// strings, including the lower-case "Workspacename", and must match the table's actual
        /// columns.
        /// </summary>
        protected virtual void SetupNode(ModelBuilder modelBuilder)
        {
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
    }
}
