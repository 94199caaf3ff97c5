/*
 * Ends an account's session for this client by removing its entry from the client's AuthContext
 * and acknowledging success; it overrides Start directly, so no path or permission hooks apply.
 */
using Messaging.Action;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Request;
using Messaging.Response;
using SyncLib.DB;
using SyncLib.DB.OptionActions;
using SyncLib.Exceptions;
using System.Collections.Generic;

namespace SyncLib.Messaging.Messages.Action.Request
{
	public class Logout : RequestAction<Messages.Request.Logout, ACK>
	{
		public Logout(ISyncClient pClient, Messages.Request.Logout pMessage) : base(pClient, pMessage) { }
		
		public override ACK Start()
		{
			Client.AuthContext.Remove(Request.AccountName);
			return new ACK(Request.ID, ResponseCode.Success);
		}		
	}
}
