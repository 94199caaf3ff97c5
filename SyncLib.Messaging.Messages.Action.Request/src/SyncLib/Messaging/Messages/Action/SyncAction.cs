/*
 * Shared base for sync request actions. It exposes the local and remote replicas of the current
 * sync, the access level each request needs and a map of problem paths, and it declares the
 * permission, path-safety and run steps that each action fills in.
 */
using Logging;
using Messaging.Action;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Exception;
using Messaging.Request;
using Messaging.Response;
using Messaging.Tasks;
using System;
using System.Collections.Generic;
using System.Reflection;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.Exceptions;
using SyncLib.Replica;
using SyncLib.Syncing;
using SyncLib.Utilities;

namespace SyncLib.Messaging.Messages.Action
{
	public abstract partial class SyncAction<I, O> : RequestAction<I, O>
		where I : IRequestMessage
		where O : IResponseMessage
	{
		private static readonly ILog Log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

		protected readonly ISyncManager SyncManager;
		
		protected ISync SyncInfo { get; private set; }

		#region "Local/Remote replica shortcuts"
		
		/// <summary>
		/// Both shortcuts read SyncInfo on every access, so they work only once SyncInfo is set.
		/// </summary>
		protected ILocalReplica LocalReplica => this.SyncInfo.LocalReplica;
		protected IRemoteReplica RemoteReplica => this.SyncInfo.RemoteReplica;
		#endregion

		/// <summary>
		/// Write is the default; read-only actions lower it to Read in their constructors.
		/// </summary>
		protected AccessType RequiredAccess { get; set; } = AccessType.Write;

		protected Dictionary<string, ResponseCode> ProblemPaths { get; private set; } = new Dictionary<string, ResponseCode>();

		public SyncAction(ISyncClient pClient, I pRequest) : this(pClient, pRequest, new SyncManagerObject()) { }

		public SyncAction(ISyncClient pClient, BaseTask pTask, I pRequest) : base(pClient, pRequest) {
		}

		protected abstract PermissionResult Authorize();

		protected virtual bool CheckSafePath() {
			return true;
		}

		protected abstract O Run();
	}
}
