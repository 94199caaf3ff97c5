/*
 * Expands directory events into events for everything beneath the directory: a directory that
 * still exists is walked on the filesystem and its contents become created events, while a deleted
 * one is walked through the replica's stored child nodes and its contents become delete events.
 * Two parallel families do this, one for IReplicaEvent and one for INodeEvent, each with a public
 * entry point, a logging wrapper and a recursive finder. Results are depth-first, with each
 * directory's event placed before the events of its contents. DetermineEventType and
 * DetermineNodeType classify a replica event by checking the filesystem first and then the
 * replica.
 */
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Abstractions;
using SyncLib.DB.Models;
using Unity;
using EventType = SyncLib.DB.EventType;

namespace SyncLib.Utilities
{

	/// <summary>
	///		Derives the child events of directory events from the filesystem and the replica archive.
	/// </summary>
	public class ReplicaEventHelper
	{
		private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncLib.Utilities.ReplicaEventHelper));
		private readonly SyncLib.Replica.ILocalReplica _Replica;

		/// <summary>
		/// Defaults to the real filesystem; the two-argument constructor replaces it, so existence
		/// checks and directory listings can run against a substitute filesystem.
		/// </summary>
		public IFileSystem Filesystem { get; set; } = new FileSystem();


		public ReplicaEventHelper(SyncLib.Replica.ILocalReplica replica)
		{
			_Replica = replica;
		}

		public ReplicaEventHelper(SyncLib.Replica.ILocalReplica replica, IFileSystem fs) : this(replica)
		{
			Filesystem = fs;
		}

		/// <summary>
		/// Sets NodeType on every input event as a side effect, and only directory rename
		/// candidates are expanded. An event whose node type cannot be determined is skipped
		/// silently rather than failing the batch.
		/// </summary>
		public List<SyncLib.Event.IReplicaEvent> GetChildEventsInCaseOfDirectoryRename(List<SyncLib.Event.IReplicaEvent> events){
			bool notFound = false;
			var childEvents = new List<SyncLib.Event.IReplicaEvent>();
			foreach (var evnt in events) {
				try {
					// A fresh empty dictionary is passed each time, so a path missing from disk is
					// resolved only through the replica.
					evnt.NodeType = this.DetermineNodeType(evnt, new Dictionary<string, SyncLib.DB.Models.Event> (), ref notFound);
				} 
				catch {
					continue;
				}

				if (evnt.IsRenameCandidate && evnt.NodeType == IO.NodeType.Directory) { 
					// A directory still on disk yields its current contents as new events; one
					// that is gone yields delete events for what the replica recorded under it.
					if (Filesystem.Directory.Exists (evnt.Path.Absolute)) {
						childEvents.AddRange (this.GetDirectoryNewEventsFromFilesystem (evnt));
					} else {
						childEvents.AddRange (this.GetDirectoryDeleteEventsFromArchive (evnt));
					}
				}
			}
			return childEvents;
		}

		/// <summary>
		/// File events in the input are ignored; only directory events are expanded. Non-deleted
		/// directories are read from disk and deleted ones from the archive.
		/// </summary>
		public List<SyncLib.INodeEvent> GetChildNodeEventsInCaseOfDirectory(List<SyncLib.INodeEvent> pNodeEvents)
		{
			List<SyncLib.INodeEvent> childNodeEvents = new List<SyncLib.INodeEvent>();

			foreach (var node in pNodeEvents)
			{
				if (node.Node.Type == IO.NodeType.Directory)
				{
					if (node.EventType != EventType.Deleted)
					{
						childNodeEvents.AddRange(GetDirectoryNewNodeEventsFromFilesystem(node));
					}
					else
					{
						childNodeEvents.AddRange(GetDirectoryDeleteNodeEventsFromArchive(node));
					}
				}
			}

			// Overlapping inputs can produce the same child twice, for example when both a and a/b
			// are directory events, a/b's contents are found from each. Grouping by relative path
			// keeps the first event for each path.
			childNodeEvents = childNodeEvents.GroupBy(n => n.Node.Path.Relative).Select(g => g.First()).ToList();
			return childNodeEvents;
		}

		public List<SyncLib.Event.IReplicaEvent> GetDirectoryNewEventsFromFilesystem(SyncLib.Event.IReplicaEvent pReplicaEvent){
			List<SyncLib.Event.IReplicaEvent> children = this.FindChildrenOnFilesystem (pReplicaEvent);
			if (children.Count > 0) {
				// Aggregate without a seed throws on an empty sequence, which is why the log line
				// is guarded by the count check.
				log.Debug (string.Format ("[EVENT HELPER][RENAME][NEW] Evets {0}\r\n{1}", children.Count , children.Select (e => e.ToString ()).Aggregate ((a, b) => a + Environment.NewLine + b)));
			}
			return children;
		}

		public List<SyncLib.INodeEvent> GetDirectoryNewNodeEventsFromFilesystem(SyncLib.INodeEvent pNodeEvent){
			List<SyncLib.INodeEvent> children = this.FindNodeEventChildrenOnFilesystem (pNodeEvent);
			if (children.Count > 0) {
				log.Debug (string.Format ("[EVENT HELPER][RENAME][NEW] Evets {0}\r\n{1}", children.Count , children.Select (e => e.ToString ()).Aggregate ((a, b) => a + Environment.NewLine + b)));
			}
			return children;
		}

		/// <summary>
		/// Each subdirectory event is followed immediately by its own descendants, and the current
		/// directory's files come after all subdirectories. If listing fails, for example because
		/// the directory vanished mid-walk, the error is logged and the children gathered so far
		/// are returned. A failing recursive call therefore still contributes its partial list.
		/// </summary>
		public List<SyncLib.Event.IReplicaEvent> FindChildrenOnFilesystem(SyncLib.Event.IReplicaEvent pReplicaEvent){
			List<SyncLib.Event.IReplicaEvent> children = new List<SyncLib.Event.IReplicaEvent> ();
			try {
				//Search subDirs
				foreach (var subDir in Filesystem.Directory.GetDirectories (pReplicaEvent.Path.Absolute)) {
					SyncLib.Event.ReplicaEvent subDirEvnt = new SyncLib.Event.ReplicaEvent (_Replica.Root.Path.Absolute, subDir, IO.NodeType.Directory);
					children.Add (subDirEvnt);
					children.AddRange (this.FindChildrenOnFilesystem (subDirEvnt));
				}
				// Search subFiles
				foreach (var subFile in Filesystem.Directory.GetFiles (pReplicaEvent.Path.Absolute)) {
					SyncLib.Event.ReplicaEvent fileEvnt = new SyncLib.Event.ReplicaEvent (_Replica.Root.Path.Absolute, subFile, IO.NodeType.File);
					children.Add (fileEvnt);
				}

				return children;
			}
			catch (Exception ex)
			{
				log.Debug ("FindChildrenOnFilesystem Failed", ex);
				return children;
			}
		}

		public List<SyncLib.INodeEvent> FindNodeEventChildrenOnFilesystem(SyncLib.INodeEvent pNodeEvent)
		{
			List<SyncLib.INodeEvent> children = new List<SyncLib.INodeEvent>();

			try
			{
				//Search subDirs
				foreach (var subDir in Filesystem.Directory.GetDirectories(pNodeEvent.Node.Path.Absolute))
				{
					// Directory nodes are constructed directly, while file nodes below are
					// resolved from the Unity container under the name "node_info", with the root
					// node and file info supplied as overrides.
					IO.INodeInfo node = new SyncLib.LocalDirectoryNode((_Replica.Root).Root, new FileSystem().DirectoryInfo.FromDirectoryName(subDir));
					if (node != null)
					{
						// Every child found on disk is reported as Created with a Regular path
						// type, whatever event the parent carried.
						SyncLib.INodeEvent nodeEvnt = new SyncLib.NodeEvent(node, EventType.Created, DB.SyncPathType.Regular);
						children.Add(nodeEvnt);
						children.AddRange(this.FindNodeEventChildrenOnFilesystem(nodeEvnt));
					}
				}

				//Search subFiles
				foreach (var subFile in Filesystem.Directory.GetFiles(pNodeEvent.Node.Path.Absolute))
				{
					// A null resolution skips the file instead of adding an event for it.
					IO.INodeInfo node = SyncLib.Utils.Ioc.SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new Unity.Resolution.DependencyOverride (typeof(IO.IRootNode), _Replica.Root.Root), new Unity.Resolution.DependencyOverride(typeof(IFileInfo), Filesystem.FileInfo.FromFileName(subFile)));
					if (node != null)
					{
						SyncLib.INodeEvent nodeEvnt = new SyncLib.NodeEvent(node, EventType.Created, DB.SyncPathType.Regular);
						children.Add(nodeEvnt);
					}
				}

				return children;
			}
			catch (Exception ex)
			{
				log.Debug("FindNodeEventChildrenOnFilesystem Failed", ex);
				return children;
			}
		}

		public List<SyncLib.Event.IReplicaEvent> GetDirectoryDeleteEventsFromArchive(SyncLib.Event.IReplicaEvent evnt){
			List<SyncLib.Event.IReplicaEvent> children = this.FindChildrenInArchive (evnt);
			if (children.Count > 0) {
				log.Debug (string.Format ("[EVENT HELPER][RENAME][DELETE] Evets {0}\r\n{1}", children.Count , children.Select (e => e.ToString ()).Aggregate ((a, b) => a + Environment.NewLine + b)));
			}
			return children;
		}

		public List<SyncLib.INodeEvent> GetDirectoryDeleteNodeEventsFromArchive(SyncLib.INodeEvent pNodeEvent)
		{
			List<SyncLib.INodeEvent> children = this.FindNodeEventChildrenInArchive(pNodeEvent);
			if (children.Count > 0)
			{
				log.Debug(string.Format("[EVENT HELPER][RENAME][DELETE] Evets {0}\r\n{1}", children.Count, children.Select(e => e.ToString()).Aggregate((a, b) => a + Environment.NewLine + b)));
			}
			return children;
		}

		public List<SyncLib.Event.IReplicaEvent> FindChildrenInArchive(SyncLib.Event.IReplicaEvent evnt){
			List<SyncLib.Event.IReplicaEvent> children = new List<SyncLib.Event.IReplicaEvent> ();

			// This walk has no try/catch, so an exception from the replica propagates to the
			// caller. In GetChildEventsInCaseOfDirectoryRename it is not caught and escapes the
			// method.
			IO.INodeInfo[ ] childNodes = this._Replica.GetChildNodes (evnt.Path);
			foreach (var node in childNodes) {
				// Did I hit a directory? Get all events for this directory
				if (node.Type == IO.NodeType.Directory) {
					// The node type passed for a directory here is Directory, unlike for files
					// below.
					SyncLib.Event.ReplicaEvent replicaEvent = new SyncLib.Event.ReplicaEvent (_Replica.Root.Path.Absolute, node.Path.Relative, DB.ReplicaEventType.Deleted, DB.SyncPathType.Regular, IO.NodeType.Directory);
					children.Add (replicaEvent);
					children.AddRange (this.FindChildrenInArchive (replicaEvent));
				} 
				// Did I hit a file? Add the events for this file and continue
				if (node.Type == IO.NodeType.File) {
					SyncLib.Event.ReplicaEvent fileEvnt = new SyncLib.Event.ReplicaEvent (_Replica.Root.Path.Absolute, node.Path.Relative, DB.ReplicaEventType.Deleted, DB.SyncPathType.Regular, IO.NodeType.File);
					children.Add (fileEvnt);
				}
			}

			return children;
		}

		public List<SyncLib.INodeEvent> FindNodeEventChildrenInArchive(SyncLib.INodeEvent pNodeEvent)
		{
			List<SyncLib.INodeEvent> children = new List<SyncLib.INodeEvent>();

			IO.INodeInfo[] childNodes = this._Replica.GetChildNodes(pNodeEvent.Node.Path);
			foreach (var node in childNodes)
			{
				if(node.Type == IO.NodeType.Directory)
				{
					// Every archived descendant becomes a Deleted event; directories are recursed
					// into and files are added directly.
					SyncLib.INodeEvent nodeEvnt = new SyncLib.NodeEvent(node, EventType.Deleted, DB.SyncPathType.Regular);
					children.Add(nodeEvnt);

					children.AddRange(FindNodeEventChildrenInArchive(nodeEvnt));
				}
				else if (node.Type == IO.NodeType.File)
				{
					SyncLib.INodeEvent nodeEvnt = new SyncLib.NodeEvent(node, EventType.Deleted, DB.SyncPathType.Regular);
					children.Add(nodeEvnt);
				}
			}

			return children;
		}

		/// <summary>
		/// Changed maps to Folder when the path is currently a directory on disk and to Changed
		/// otherwise; Renamed always maps to Folder. Any other value throws.
		/// </summary>
		public EventType DetermineEventType(SyncLib.Event.IReplicaEvent pReplicaEvent)
		{
			switch (pReplicaEvent.EventType)
			{
				case DB.ReplicaEventType.Created:
					return EventType.Created;
				case DB.ReplicaEventType.Deleted:
					return EventType.Deleted;
				case DB.ReplicaEventType.Changed:
					if (Filesystem.Directory.Exists(pReplicaEvent.Path.Absolute))
						return EventType.Folder;
					else
						return EventType.Changed;
				case DB.ReplicaEventType.Renamed:
					return EventType.Folder;
				default:
					throw new Exception("Could not determine the Event Type of the filesystem event");
			}
		}

		/// <summary>
		/// Step events keep the node type they already carry. For a non-deleted event the
		/// filesystem is checked, directory before file, then the processed-events map, then the
		/// replica. Deleted events skip the filesystem because the path is expected to be gone. The
		/// method throws when no source knows the path.
		/// </summary>
		public IO.NodeType DetermineNodeType(SyncLib.Event.IReplicaEvent pReplicaEvent, Dictionary<string, SyncLib.DB.Models.Event> pProccessedEvents, ref bool notFound)
		{
			if (pReplicaEvent.SyncPathType == DB.SyncPathType.Step)
			{
				return pReplicaEvent.NodeType;
			}
			if (pReplicaEvent.EventType != DB.ReplicaEventType.Deleted)
			{
				if (Filesystem.Directory.Exists(pReplicaEvent.Path.Absolute))
				{ 
					return IO.NodeType.Directory;
				}
				if (Filesystem.File.Exists(pReplicaEvent.Path.Absolute))
				{ 
					return IO.NodeType.File;
				}

				// Set as soon as the path is missing from disk, even if a later lookup resolves
				// it. It is never reset to false, so the caller must initialise it.
				notFound = true;

				if (pProccessedEvents.ContainsKey(pReplicaEvent.Path.Relative))
                {
					return pProccessedEvents[pReplicaEvent.Path.Relative].GetNodeType();
				}
				else if (this._Replica.TryGetNode(pReplicaEvent.Path, out IO.INodeInfo info))
                {
					return info.Type;
                }

				throw new Exception("File with path \"" + pReplicaEvent.Path.Relative + "\" could not be found on filesystem");
			}
			else
			{
				if (pProccessedEvents.ContainsKey(pReplicaEvent.Path.Relative))
				{
					return pProccessedEvents[pReplicaEvent.Path.Relative].GetNodeType();
				}
                else if (this._Replica.TryGetNode(pReplicaEvent.Path, out IO.INodeInfo info))
                {
					return info.Type;
                }

				throw new Exception("File with path \"" + pReplicaEvent.Path.Relative + "\" could not be found in archive");
			}
		}
	}
}
