/*
 * Wraps an ISyncProblemHandler form so it can be driven from any thread. Clicks raised by the
 * wrapped form are re-raised as this class's own events after switching to MainSwitcher. Calls
 * that add, remove or read sync problems and conflicts are forwarded to the form after switching
 * to GuiSwitcher. Every method first checks SwitchRequired; if a switch is needed it hands itself
 * and its arguments to the switcher and returns, so the forwarding code runs only on a call that
 * finds no switch required. The constructor attaches five handlers to the form, and the closed
 * handler removes those same five.
 */
using System.Collections.Generic;

using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Threading;
using IO.Path;

namespace BelnoZo.Presentation.Invokers
{
	public class SyncProblemHandlerInvoker : BaseFormInvoker<ISyncProblemHandler>, ISyncProblemHandler
	{
		// The constructor of an invoker class
		public SyncProblemHandlerInvoker(ISyncProblemHandler pGuiInterface) : base(pGuiInterface)
		{
			// Every subscription added here has a matching removal in _objGuiInterface_closed; an
			// event added here but not removed there would keep this invoker attached to the form
			// after it closes.
			_objGuiInterface.solveClicked            += _objGuiInterface_solveClicked;
			_objGuiInterface.closeClicked            += _objGuiInterface_closeClicked;
			_objGuiInterface.closed                  += _objGuiInterface_closed;
			_objGuiInterface.moreInformationClicked  += _objGuiInterface_moreInformationClicked;
			_objGuiInterface.openFileLocationClicked += _objGuiInterface_openFileLocationClicked;
        }

		/// <summary>
		/// Runs when the form reports it has closed and detaches all five handlers the constructor
		/// attached, itself included, so no later event from that form reaches this invoker.
		/// </summary>
		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.openFileLocationClicked -= _objGuiInterface_openFileLocationClicked;
			_objGuiInterface.moreInformationClicked  -= _objGuiInterface_moreInformationClicked;
			_objGuiInterface.solveClicked            -= _objGuiInterface_solveClicked;
			_objGuiInterface.closeClicked            -= _objGuiInterface_closeClicked;
			_objGuiInterface.closed                  -= _objGuiInterface_closed;
		}

		/// <summary>
		/// These events are raised by this invoker after the switch to MainSwitcher, not directly
		/// by the form, so subscribers never receive them on the switcher that the form raised them
		/// from.
		/// </summary>
		public event ClickEventHandler solveClicked;
		public event ClickEventHandler closeClicked;
		public event genericEventHandler<GUISyncProblemType> moreInformationClicked;
		public event genericEventHandler<IPath> openFileLocationClicked;

		private void _objGuiInterface_closeClicked()
		{
            // A new switcher is built on every call; when SwitchRequired is true the handler
            // passes itself to runAsync and returns, so the event below is raised only from a call
            // that needs no switch.
            TypeSafeAsyncThreadSwitcher objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(_objGuiInterface_closeClicked);
				return;
			}
			// When nothing is subscribed the click is dropped silently, and no exception reaches
			// the form.
			if (closeClicked != null)
			{
				closeClicked();
			}
		}

		private void _objGuiInterface_solveClicked()
		{
            TypeSafeAsyncThreadSwitcher objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(_objGuiInterface_solveClicked);
				return;
			}
			if (solveClicked != null)
			{
				solveClicked();
			}
		}

		/// <summary>
		/// The generic switcher passes pValue along with the re-entered call, so listeners still
		/// receive the problem type that was clicked.
		/// </summary>
		private void _objGuiInterface_moreInformationClicked(GUISyncProblemType pValue)
		{
            TypeSafeAsyncThreadSwitcher<GUISyncProblemType> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<GUISyncProblemType>(MainSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(_objGuiInterface_moreInformationClicked, pValue);
				return;
			}
			if (moreInformationClicked != null)
			{
				moreInformationClicked(pValue);
			}
		}

		/// <summary>
		/// Same pattern as the other handlers; the path of the clicked problem travels with the
		/// re-entered call and is handed to openFileLocationClicked unchanged by this method.
		/// </summary>
		private void _objGuiInterface_openFileLocationClicked(IPath pSyncProblemPath)
		{
            TypeSafeAsyncThreadSwitcher<IPath> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<IPath>(MainSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(_objGuiInterface_openFileLocationClicked, pSyncProblemPath);
				return;
			}
			if (openFileLocationClicked != null)
			{
				openFileLocationClicked(pSyncProblemPath);
			}
		}

		/// <summary>
		/// This method forwards into the form through GuiSwitcher, the opposite direction of the
		/// click handlers. The seven type arguments of the switcher must match the parameter list
		/// in order, so a new parameter needs both a new type argument and a matching argument in
		/// runAsync.
		/// </summary>
		public void AddSyncProblem(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, string pUnisonFilePath, GUISyncProblemType pSyncErrorType, List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution)
		{
            TypeSafeAsyncThreadSwitcher<string, IPath, string, string, GUISyncProblemType, List<ISyncProblemSolution>, ISyncProblemSolution> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string, IPath, string, string, GUISyncProblemType, List<ISyncProblemSolution>, ISyncProblemSolution>(GuiSwitcher);
			if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(AddSyncProblem, pWorkspaceLabel, pSyncProblemPath, pFilePath, pUnisonFilePath, pSyncErrorType, pSyncProblemSolutions, pSuggestedSyncProblemSolution);
				return;
			}
			_objGuiInterface.AddSyncProblem(pWorkspaceLabel, pSyncProblemPath, pFilePath, pUnisonFilePath, pSyncErrorType, pSyncProblemSolutions, pSuggestedSyncProblemSolution);
		}

		/// <summary>
		/// Carries eleven values, including local and remote file events, sizes and date strings,
		/// through an eleven-argument switcher. The argument order in runAsync must follow the
		/// method signature exactly.
		/// </summary>
		public void AddConflict(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent, long pLocalSize, long pRemoteSize, string pLocalDate, string pRemoteDate, List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution)
		{
            TypeSafeAsyncThreadSwitcher<string, IPath, string, GUIFileEvent, GUIFileEvent, long, long, string, string, List<ISyncProblemSolution>, ISyncProblemSolution> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string, IPath, string, GUIFileEvent, GUIFileEvent, long, long, string, string, List<ISyncProblemSolution>, ISyncProblemSolution>(GuiSwitcher);
			if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(AddConflict, pWorkspaceLabel, pSyncProblemPath, pFilePath, pLocalEvent, pRemoteEvent, pLocalSize, pRemoteSize, pLocalDate, pRemoteDate, pSyncProblemSolutions, pSuggestedSyncProblemSolution);
				return;
			}
			_objGuiInterface.AddConflict(pWorkspaceLabel, pSyncProblemPath, pFilePath, pLocalEvent, pRemoteEvent, pLocalSize, pRemoteSize, pLocalDate, pRemoteDate, pSyncProblemSolutions, pSuggestedSyncProblemSolution);
		}

		/// <summary>
		/// Getters use TypeSafeThreadSwitcher and return the value from run, because the caller
		/// needs the dictionary back. The void methods use runAsync instead and give nothing back.
		/// </summary>
		public Dictionary<ISyncProblemSolution, IPath> GetSyncProblemsToSolve()
		{
            TypeSafeThreadSwitcher<Dictionary<ISyncProblemSolution, IPath>> objThreadSwitcher = new TypeSafeThreadSwitcher<Dictionary<ISyncProblemSolution, IPath>>(GuiSwitcher);
			if (objThreadSwitcher.SwitchRequired)
			{
				return objThreadSwitcher.run(GetSyncProblemsToSolve);
			}
			return _objGuiInterface.GetSyncProblemsToSolve();
		}

		/// <summary>
		/// Receives the same first five values that AddSyncProblem takes, without the solution list
		/// or the suggested solution.
		/// </summary>
		public void RemoveSyncProblem(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, string pUnisonFilePath, GUISyncProblemType pSyncErrorType)
		{
            TypeSafeAsyncThreadSwitcher<string, IPath, string, string, GUISyncProblemType> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string, IPath, string, string, GUISyncProblemType>(GuiSwitcher);
			if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(RemoveSyncProblem, pWorkspaceLabel, pSyncProblemPath, pFilePath, pUnisonFilePath, pSyncErrorType);
				return;
			}
			_objGuiInterface.RemoveSyncProblem(pWorkspaceLabel, pSyncProblemPath, pFilePath, pUnisonFilePath, pSyncErrorType);
		}

		/// <summary>
		/// Takes the same first five values as AddConflict; the sizes, dates and solutions are not
		/// passed.
		/// </summary>
		public void RemoveConflict(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent)
		{
            TypeSafeAsyncThreadSwitcher<string, IPath, string, GUIFileEvent, GUIFileEvent> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string, IPath, string, GUIFileEvent, GUIFileEvent>(GuiSwitcher);
			if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(RemoveConflict, pWorkspaceLabel, pSyncProblemPath, pFilePath, pLocalEvent, pRemoteEvent);
				return;
			}
			_objGuiInterface.RemoveConflict(pWorkspaceLabel, pSyncProblemPath, pFilePath, pLocalEvent, pRemoteEvent);
		}

		/// <summary>
		/// Removal is keyed by the workspace label alone and is forwarded through GuiSwitcher like
		/// the other write calls.
		/// </summary>
		public void RemoveAllFromWorkspace(string pWorkspaceLabel)
		{
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(RemoveAllFromWorkspace, pWorkspaceLabel);
				return;
			}
			_objGuiInterface.RemoveAllFromWorkspace(pWorkspaceLabel);
		}

		/// <summary>
		/// The list is returned as the form gives it; this method neither copies nor filters it.
		/// </summary>
		public List<SyncProblemData> GetSyncProblems(string pWorkspaceLabel)
		{
            TypeSafeThreadSwitcher<List<SyncProblemData>, string> objThreadSwitcher = new TypeSafeThreadSwitcher<List<SyncProblemData>, string>(GuiSwitcher);
			if (objThreadSwitcher.SwitchRequired)
			{
				return objThreadSwitcher.run(GetSyncProblems, pWorkspaceLabel);
			}
			return _objGuiInterface.GetSyncProblems(pWorkspaceLabel);
		}
        
		public List<SyncConflictData> GetSyncConflicts(string pWorkspaceLabel)
		{
            TypeSafeThreadSwitcher<List<SyncConflictData>, string> objThreadSwitcher = new TypeSafeThreadSwitcher<List<SyncConflictData>, string>(GuiSwitcher);
			if (objThreadSwitcher.SwitchRequired)
			{
				return objThreadSwitcher.run(GetSyncConflicts, pWorkspaceLabel);
			}
			return _objGuiInterface.GetSyncConflicts(pWorkspaceLabel);
		}
	}
}
