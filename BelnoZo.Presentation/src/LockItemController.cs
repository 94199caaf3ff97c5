/*
 * Runs a lock dialog for one file or folder. On load it finds the local replica and workspace for
 * the path, and the logged-on account with the highest permissions for that workspace. It then
 * fills the form with the name, the path and a list of durations. A lock click turns the chosen
 * duration into an expiry time and creates the lock on a background thread. On success the form
 * closes; on failure it shows an error. Handlers attached in initialise are detached when the form
 * closes.
 */
using ErrorHandling;
using Logging;
using IO;
using IO.Path;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Business;

namespace BelnoZo.Presentation
{
	public class LockItemController : BaseController<ILockItem, LockFormInfo>
	{
		private string _ControllerFilePath;
		private string _ControllerFileName;
		private static readonly ILog log = LogManager.GetClassLogger(typeof(LockItemController));
		private LocalReplica _LocalReplica;
		private Workspace _Workspace;
		private string _RelativePath;
		private string _OwnerName;
		private static readonly int TIME_INTERVAL_INDEX = 1;


		public LockItemController(ILockItem pGuiInterface) : base(pGuiInterface)
		{
		}

		public LockItemController(ILockItem pGuiInterface, LockFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
		{

		}

		protected override void initialise()
		{
			// Each subscription here is undone in OnGuiInterfaceClosed, so any new handler must be
			// removed there too.
			_GuiInterface.load += OnGuiInterfaceLoaded;
			_GuiInterface.closed += OnGuiInterfaceClosed;
			_GuiInterface.LockClicked += OnLockClicked;
			_GuiInterface.CancelClicked += OnCancelCklicked;
			_GuiInterface.WhatIsLockingInfoClicked += OnWhatIsLocking;
		}

		private void OnGuiInterfaceLoaded()
		{
			try
			{
				var minutes = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.IN_Minutes;
				var hours = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.IN_Hours;
				_ControllerFilePath = PathHelper.NormalizeAbsolutePath(MyFormInfo.FilePath);
				// The replica lookup uses the containing directory, so file and folder paths both
				// resolve through their parent.
				var localReplicaAbsoluteParentPath = System.IO.Directory.GetParent(MyFormInfo.FilePath).FullName;
				_ControllerFileName = System.IO.Path.GetFileName(MyFormInfo.FilePath);
				_LocalReplica = LocalReplicaFactory.getMountedByCurrentPath(localReplicaAbsoluteParentPath);
				_Workspace = WorkspaceFactory.getByLocalReplica(_LocalReplica);
				_RelativePath = PathHelper.GetRelativePath(_LocalReplica.CurrentPath, _ControllerFilePath);
                var _ControllerFileOwnerAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(this._Workspace);
				// This email becomes the lock owner passed to CreateLock.
				_OwnerName = _ControllerFileOwnerAccount.Email;

				_GuiInterface.SetIsFile(PathHelper.IsFile(_ControllerFilePath));
				_GuiInterface.SetHeaderName(_ControllerFileName);
				_GuiInterface.SetHeaderPath(_ControllerFilePath);
				// Keys are minutes, e.g. 02 * 60 = 120 for "2 hours"; the leading zeros are
				// ordinary decimal literals.
				_GuiInterface.SetTimeIntervals(
					new Dictionary<int, string>
					{
						{10, "10 " + minutes},
						{20, "20 " + minutes},
						{60, "60 " + minutes},
						{02 * 60, "2 " + hours},
						{04 * 60, "4 " + hours},
						{08 * 60, "8 " + hours},
						{24 * 60, "24 " + hours},
					},
					TIME_INTERVAL_INDEX
				);
			}
			catch (Exception ex)
			{
				_GuiInterface.SetMessage(LogCode.LockFormCouldNotBeInitialized, GUIKnightRiderType.Error);
				log.Debug("Error initializing lock form", ex);
			}
		}

		private void OnGuiInterfaceClosed(IForm form)
		{
			_GuiInterface.load -= OnGuiInterfaceLoaded;
			_GuiInterface.closed -= OnGuiInterfaceClosed;
			_GuiInterface.LockClicked -= OnLockClicked;
			_GuiInterface.CancelClicked -= OnCancelCklicked;
			_GuiInterface.WhatIsLockingInfoClicked -= OnWhatIsLocking;
		}

		private void OnLockClicked()
		{
			// The returned task is discarded; LockAsync reports failures inside its try to the
			// form itself.
			LockAsync();
		}

		private async Task<bool> LockAsync()
		{
			var nodeType = PathHelper.IsFile(_ControllerFilePath) ? NodeType.File : NodeType.Directory;
			var duration = _GuiInterface.GetDuration();
			// The expiry is in Unix seconds: a 120-minute duration adds 7200 seconds to the
			// current UTC time.
			var exprDate = Convert.ToUInt32(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (duration*60));

			try
			{
				_GuiInterface.SetMessage(GUIMessageCode.MKAdvancedOptions_LockManager_CreatingLock, GUIKnightRiderType.Load);
				// CreateLock runs on the thread pool so the form can show its loading message
				// meanwhile.
				await Task.Run(() =>
				{
				var relativePath = LockManager.Instance.GetPathFromAbsolute(_Workspace.Name, _ControllerFilePath);
				LockManager.Instance.CreateLock(_Workspace.Name, _OwnerName, relativePath, nodeType, exprDate, Settings.LocationID.ToString());
				});

				_GuiInterface.ClearMessage();
				_GuiInterface.Close();
				return true;
			}
			catch (LockException ex)
			{
				_GuiInterface.SetMessage(ex.ErrorCode, GUIKnightRiderType.Error, ex.Message);
			}
			catch (Exception)
			{
				_GuiInterface.SetMessage(LogCode.LockFormOnLockClicked, GUIKnightRiderType.Error);
			}

			return false;
		}

		private void OnCancelCklicked()
		{
			_GuiInterface.Close();
		}

		private void OnWhatIsLocking()
		{
			BrowseTo(Settings.LockingFAQUrl);
		}
	}
}
