using System;
using System.Collections.Generic;

namespace BelnoZo.Business
{
	#region Classes: EventArgs

	/// <summary>
	/// Server Availability Changed Event.
	/// </summary>
	public class ServerAvailabilityChangedEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// The server is fixed at construction; there is no setter.
		/// </summary>
		private IServer _objServer;

		#endregion

		#region Property Groups: Non-Categorized

		/// <summary>
		/// Gets the Vault of the changed Server.
		/// </summary>
		public IServer Server { get { return _objServer; } }

		#endregion

		#region Methods: Lifecycle

		/// <summary>
		/// Initialize the Instance
		/// </summary>
		/// <param name="pServer"></param>
		public ServerAvailabilityChangedEventArgs(IServer pServer)
		{
			this._objServer = pServer;
		}

		#endregion
	}

	/// <summary>
	/// Service Availability Changed Event.
	/// </summary>
	public class ServiceAvailabilityChangedEventArgs : EventArgs
	{
		#region Fields

		private List<Service> _lstListServices;

		#endregion

		#region Property Groups: Non-Categorized

		/// <summary>
		/// Gets the availability states of the services.
		/// </summary>
		public List<Service> Services { get { return _lstListServices; } }

		#endregion

		#region Methods: Lifecycle

		/// <summary>
		/// Initialize the Instance.
		/// </summary>
		/// <param name="pListServices">The availability states of the services.</param>
		public ServiceAvailabilityChangedEventArgs(List<Service> pListServices)
		{
			// The list is kept as given, so changes made by the caller later show up in Services.
			this._lstListServices = pListServices;
		}

		#endregion
	}

	/// <summary>
	/// New ServiceAvailabilityNotifierEventArgs.
	/// </summary>
	public class ServiceAvailabilityNotifierEventArgs : EventArgs
	{
		#region Fields

		private IServer _objServer;
		private Service _enmService;
		private AvailabilityStatus _enmAvailabilityStatus;

		#endregion

		#region Property Groups: Non-Categorized

		/// <summary>
		/// Gets the Vault of the changed Server.
		/// </summary>
		public IServer Server { get { return _objServer; } }

		/// <summary>
		/// Gets the Service of the changed Service.
		/// </summary>
		public Service Service { get { return _enmService; } }

		/// <summary>
		/// Gets the AvailabilityStatus of the changed Service.
		/// </summary>
		public AvailabilityStatus AvailabilityStatus { get { return _enmAvailabilityStatus; } }

		#endregion

		#region Methods: Lifecycle

		/// <summary>
		/// Initialize the Instance.
		/// </summary>
		/// <param name="pServer"></param>
		/// <param name="pService"></param>
		/// <param name="pAvailabilityStatus"></param>
		public ServiceAvailabilityNotifierEventArgs(IServer pServer, Service PService, AvailabilityStatus pAvailabilityStatus)
		{
			// All three values are fixed at construction.
			this._objServer = pServer;
			this._enmService = PService;
			this._enmAvailabilityStatus = pAvailabilityStatus;
		}

		#endregion
	}

	/// <summary>
	/// Reports one availability status for a whole group of workspaces.
	/// </summary>
	public class WorkSpaceAvailabilityChangedEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// The empty list is replaced by the constructor argument, so Workspaces is null if null is
		/// passed.
		/// </summary>
		private List<Workspace> _lstWorkspace = new List<Workspace>();

		private AvailabilityStatus _enmAvailabilityStatus;

		#endregion

		#region Property Groups: Non-Categorized

		/// <summary>
		/// List of Workspaces that are affected
		/// </summary>
		public List<Workspace> Workspaces { get { return _lstWorkspace; } }

		public AvailabilityStatus Status { get { return _enmAvailabilityStatus; } }

		#endregion

		#region Methods: Lifecycle

		public WorkSpaceAvailabilityChangedEventArgs(List<Workspace> pList, AvailabilityStatus pAvailabilityStatus)
		{
			_lstWorkspace = pList;
			_enmAvailabilityStatus = pAvailabilityStatus;
		}

		#endregion
	}

	#endregion
}
