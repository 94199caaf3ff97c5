/*
 * Tracks one Windows service by name, looking up its ServiceController and reading its executable
 * path and logon account from WMI. Refresh fetches the controller again and compares install and
 * run state against the last values read, raising IsInstalledChanged or StatusChanged on a
 * difference. The IsInstalled and Status getters overwrite those stored values themselves. An
 * optional timer calls Refresh periodically.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Management;
using System.Timers;


namespace Utilities.Service {

	public class ServiceInfo {
		int timeIntervalInSeconds;
		ServiceController serviceController;
		Timer refreshTimer;
		bool oldInstallStatus;
		ServiceControllerStatus oldActiveStatus;
		public string Name { get; private set; } = "";
		public string Path { get; private set; } = "";
		public string LoggedOnAsWindowsUser { get; private set; } = "";


		public event EventHandler IsInstalledChanged;
		public event EventHandler StatusChanged;

		public ServiceInfo(string serviceName): this(serviceName, 0) { }
		public ServiceInfo(string serviceName, int timeIntervalInSeconds) {
			this.Name = serviceName;
			SetController();
			oldActiveStatus = Status;
			oldInstallStatus = IsInstalled;
			GetServiceInfo();
			// A zero interval means no polling, so callers must call Refresh themselves.
			if (0 != timeIntervalInSeconds)
				SetTimer(timeIntervalInSeconds);
		}

		void SetController() {
			serviceController = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == Name);
		}

		public bool IsInstalled {
			get {
				if (serviceController == null)
					return oldInstallStatus = false;
				// A disabled service is reported as not installed.
				return oldInstallStatus = (serviceController.StartType != ServiceStartMode.Disabled);
			}
		}

		public ServiceControllerStatus Status {
			get {
				if (serviceController == null)
					return oldActiveStatus = ServiceControllerStatus.Stopped;
				return oldActiveStatus = serviceController.Status;
			}

		}

		public bool IsRunning {
			get {
				if (serviceController == null)
					return false;
				return serviceController.Status == ServiceControllerStatus.Running;
			}
		}

		public System.Version Version {
			get {
				if (serviceController == null)
					return new System.Version(0,0,0,0);
				return new System.Version(1, 0, 0, 0);
			}
		}

		public bool StartService() {
			if( serviceController == null )
				return false;
			try {
				serviceController.Start();
				return true;
			} catch(Exception) {
				return false;
			}
		}

		public bool StopService() {
			try {
				serviceController.Stop();
				return true;
			} catch(Exception) {
				return false;
			}
		}

		public void Refresh() {
			serviceController?.Refresh();
			// A fresh lookup replaces the old controller, which picks up services added or removed
			// since the last call.
			SetController();
			// The field is read before the getter runs and overwrites it, so this compares the
			// previous value with the current one.
			if(oldInstallStatus != IsInstalled) {
				IsInstalledChanged?.Invoke(this, new EventArgs());
				GetServiceInfo();
			}
			if(oldActiveStatus != Status) {
				StatusChanged?.Invoke(this, new EventArgs());
			}
		}

		/// <summary>
		/// Gets the service's executable path and logon account from WMI
		/// </summary>
		void GetServiceInfo() {
			if (serviceController != null) {
				using (var searcher = new ManagementObjectSearcher(
					new SelectQuery($"select * from Win32_Service")) ) {
					foreach (ManagementObject queryObj in searcher.Get()) {
						// WMI returns every service. Only a match on Name updates the properties,
						// and no match leaves them unchanged.
						if (queryObj["Name"] as string == Name) {
							Path = queryObj["pathName"] as string;
							LoggedOnAsWindowsUser = queryObj["startname"] as string;
						}
					}
				}
			}
		}


		void SetTimer(int timeIntervalInSeconds) {
			// The interval is in milliseconds, so 5 seconds becomes 5000.
			refreshTimer = new Timer(timeIntervalInSeconds * 1000);
			// Hook up the Elapsed event for the timer. 
			refreshTimer.Elapsed += (o,e) => Refresh();
			refreshTimer.AutoReset = true;
			refreshTimer.Enabled = true;
		}
	}

}
