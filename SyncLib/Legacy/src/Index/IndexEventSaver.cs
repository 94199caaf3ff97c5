/*
 * Buffers node additions, updates and removals keyed by relative path and writes them to the
 * archive in batches. Each mutation stores the node in one pending dictionary and drops the path
 * from the other two, so only the latest kind of change per path is flushed. Each mutation also
 * mirrors the node into allnodes and counts toward the batch size. Once the count reaches the
 * interval, Save flushes removals, then additions, then updates. Save clears all pending state
 * whether or not the archive calls succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sync.Archive;

using IO;
using IO.Path;


namespace SyncLib.Index
{
	internal class IndexEventSaver
	{
		/// <summary>
		/// Raised by Save when an archive call throws; ErrorNodes holds every node that was pending
		/// when the flush failed, and the archive exception is kept as the inner exception.
		/// </summary>
		internal class IndexSaveError : Exception
		{
			public List<INodeInfo> ErrorNodes { get; private set; }

			public IndexSaveError(string message, List<INodeInfo> errors, Exception ex) : base(message, ex)
			{ ErrorNodes = errors; }
		}


		/// <summary>
		/// Counts mutations since the last save; Save resets it to 0.
		/// </summary>
		int actionCounter;
		readonly int saveInterval;
		readonly IArchive archive;

		readonly Dictionary<string, INodeInfo> addNodes = new Dictionary<string, INodeInfo>();
		/// <summary>
		/// Holds the latest node recorded for each path in any of the three pending sets, so
		/// TryGetNode can see nodes not yet flushed.
		/// </summary>
		readonly Dictionary<string, INodeInfo> allnodes = new Dictionary<string, INodeInfo>();
		readonly Dictionary<string, INodeInfo> updatedNodes = new Dictionary<string, INodeInfo>();
		readonly Dictionary<string, INodeInfo> removedNodes = new Dictionary<string, INodeInfo>();


		public IndexEventSaver(IArchive archive, int batchSize)
		{
			this.saveInterval = batchSize;
			this.archive = archive;
		}


		/// <summary>
		/// The archive is asked first; a pending node is returned only when the archive has none
		/// for the path, and that includes nodes recorded through RemoveNode.
		/// </summary>
		public bool TryGetNode(IPath path, out INodeInfo node)
		{
			if (archive.TryGetNode(path, out node))
				return true;


			if (allnodes.ContainsKey(path.Relative))
			{
				node = allnodes[path.Relative];
				return true;
			}

			node = null;
			return false;
		}


		public void AddNode(IPath path, INodeInfo node)
		{
			actionCounter++;

			// An existing entry is overwritten, so repeated calls for one path keep only the
			// latest node.
			if (addNodes.ContainsKey(path.Relative))
				addNodes[path.Relative] = node;
			else
				addNodes.Add(path.Relative, node);

			if (allnodes.ContainsKey(path.Relative))
				allnodes[path.Relative] = node;
			else
				allnodes.Add(path.Relative, node);

			// Moving the path out of the other sets means a path is never flushed twice;
			// AddNode(a) followed by RemoveNode(a) leaves a only in removedNodes.
			updatedNodes.Remove(path.Relative);
			removedNodes.Remove(path.Relative);

			SaveAfterInterval();
		}


		public void UpdateNode(IPath path, INodeInfo node)
		{
			actionCounter++;

			if (updatedNodes.ContainsKey(path.Relative))
				updatedNodes[path.Relative] = node;
			else
				updatedNodes.Add(path.Relative, node);

			if (allnodes.ContainsKey(path.Relative))
				allnodes[path.Relative] = node;
			else
				allnodes.Add(path.Relative, node);

			addNodes.Remove(path.Relative);
			removedNodes.Remove(path.Relative);

			SaveAfterInterval();
		}


		public void RemoveNode(IPath path, INodeInfo node)
		{
			actionCounter++;

			if (removedNodes.ContainsKey(path.Relative))
				removedNodes[path.Relative] = node;
			else
				removedNodes.Add(path.Relative, node);

			if (allnodes.ContainsKey(path.Relative))
				allnodes[path.Relative] = node;
			else
				allnodes.Add(path.Relative, node);

			addNodes.Remove(path.Relative);
			updatedNodes.Remove(path.Relative);
			
			SaveAfterInterval();
		}


		public void SaveToArchive()
			=> Save();


		/// <summary>
		/// With a batch size of 3, the third mutation triggers Save, which resets the counter so
		/// the next save comes three mutations later; a batch size of 0 or less saves on every
		/// mutation.
		/// </summary>
		void SaveAfterInterval()
		{
			if (actionCounter >= saveInterval)
				Save();
		}


		void Save()
		{
			try
			{
				// Removals go first, then additions, then updates.
				archive.RemoveNodes(removedNodes.Select(kv => kv.Value));
				archive.AddNodes(addNodes.Select(kv => kv.Value));
				archive.UpdateNodes(updatedNodes.Select(kv => kv.Value));
				return;
			}
			catch (Exception ex)
			{
				// The catch runs before the finally block, so the pending sets still hold their
				// nodes when the error list is built.
				var errors = removedNodes.Select(kv => kv.Value).ToList();
				errors.AddRange(addNodes.Select(kv => kv.Value).ToList());
				errors.AddRange(updatedNodes.Select(kv => kv.Value).ToList());

				throw new IndexSaveError("Error removing nodes from index", errors, ex);
			}
			finally
			{
				// Pending state is cleared on success and on failure alike, so a failed batch is
				// not retried by the next save.
				addNodes.Clear();
				updatedNodes.Clear();
				removedNodes.Clear();
				allnodes.Clear();
				actionCounter = 0;
			}
		}
	}
}
