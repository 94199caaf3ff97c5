/*
 * Selects a platform-specific IGUIManager from a plugin assembly and forwards form display,
 * dialogs, culture, notifications and exit to it. The implementation is macOS on Mac and WPF
 * elsewhere, and it is created lazily. The static constructor installs that implementation's GUI
 * synchronizer as ThreadSwitcherFactory.GuiSwitcher, so later calls can move to the GUI or main
 * thread by re-invoking themselves through a thread switcher. run performs startup: the service
 * check, connection and message setup, Unity registrations, shell extension, journal cleanup and
 * macOS database paths, then hands control to the implementation. Forms are built as gui, then
 * invoker, then controller, each resolved by reflection from naming conventions, and open
 * controllers are tracked per form type. Notifications wait in a static queue and are displayed
 * one at a time.
 */
using Connection;
using Connection.WebSocketSharp;
using DB.Data.Connection;
using DaldeNor;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Notifications;
using Sync.Messaging.Messages.Action.Request;
using Sync.Node;
using Sync.Replica;
using Sync.Utilities;
using SyncLib.Client.Node;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models.Info;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using Threading;
using Unity;
using Unity.Injection;
using Utilities;
using Logging;
using Messaging;
using IO;
using Settings = BelnoZo.Business.Settings;
using Utilities.Service;
using System.Diagnostics;

namespace BelnoZo.Presentation
{
    /// <summary>Gui manager.</summary>
    public class GUIManager
    {
        /// <summary>
        /// Decides which type of GUIManager-object is loaded by the PluginFactory.
        /// </summary>
        private class GUIManagerPluginFactory : PluginFactory<IGUIManager, GUIManagerPluginFactory>
        {
            /// <summary>
            /// Maps each GUIKit name to the fully qualified GUIManager type and the plugin file
            /// that holds it. The keys use GUIKit.ToString(), the same text detectObjectType
            /// returns, so the two methods meet on strings such as "WPF" or "macOS".
            /// </summary>
            protected override Dictionary<string, AssemblyLoadInfo> populateTypeAssembly()
            {
                // Each path is the directory of the executing assembly joined with the plugin file
                // name, so the plugin dlls are looked for beside this assembly.
                AssemblyLoadInfo loadWPF = new AssemblyLoadInfo ("BelnoZo.Presentation.WPF.GUIManager", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "BelnoZo.Presentation.WPF.dll");
                AssemblyLoadInfo loadWinForms = new AssemblyLoadInfo ("BelnoZo.Presentation.WinForms.GUIManager", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "BelnoZo.Presentation.WinForms.dll");
                AssemblyLoadInfo loadCocoa = new AssemblyLoadInfo("BelnoZo.Presentation.Cocoa.GUIManager", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "BelnoZo.Presentation.Cocoa.dll");
                AssemblyLoadInfo loadmacOS = new AssemblyLoadInfo("BelnoZo.Presentation.macOS.GUIManager", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "BelnoZo.Presentation.macOS.dll");

                return new Dictionary<string, AssemblyLoadInfo>
                {
                    { GUIKit.WPF.ToString(), loadWPF },
                    { GUIKit.WinForms.ToString(), loadWinForms},
                    { GUIKit.Cocoa.ToString(), loadCocoa},
                    { GUIKit.macOS.ToString(), loadmacOS }
                };
            }
            /// <summary>
            /// Chooses the kit by platform alone: OSPlatform.Mac yields "macOS" and every other
            /// platform yields "WPF".
            /// </summary>
            protected override String detectObjectType ()
            {
                GUIKit kit;
                if (CurrentEnvironment.Platform == OSPlatform.Mac)
                {
                    kit = GUIKit.macOS;
                }
                else
                {
                    kit = GUIKit.WPF;
                }

                return kit.ToString();
            }

            private GUIManagerPluginFactory()
            {

            }

            /// <summary>
            /// Only the member names matter here, because ToString of a member returns its name and
            /// that name is the dictionary key.
            /// </summary>
            enum GUIKit
            {
                macOS,
                Cocoa,
                WinForms,
                WPF
            }

            /// <summary>
            /// Asks the DaldeNor.Singleton instance of this factory to detect the kit and create
            /// the matching IGUIManager.
            /// </summary>
            public static IGUIManager create()
            {
                return DaldeNor.Singleton<GUIManagerPluginFactory>.Instance.detectAndCreateObject();
            }
        }


        /// <summary>
        /// Cached implementation, set on the first read of ConcreteFactory. Nothing in this class
        /// resets it afterwards.
        /// </summary>
        private static IGUIManager _objConcreteFactory; 

        /// <summary>
        /// Every call to the implementation goes through this accessor. Its first read happens in
        /// the static constructor, so any exception from create() escapes the type initializer and
        /// shows up as a TypeInitializationException on the first use of GUIManager.
        /// </summary>
        private static IGUIManager ConcreteFactory
        {
            get
            {
                if (_objConcreteFactory == null)
                {
                    _objConcreteFactory = GUIManagerPluginFactory.create();
                }
                return _objConcreteFactory;
            }
        }

        /// <summary>
        /// Holds the controllers of forms opened through show(FormInfo) or showDialog, grouped by
        /// form type. An entry is added when the form opens and removed by
        /// openController_GuiInterfaceClosed; isActive searches this dictionary. Lists that become
        /// empty remain as keys.
        /// </summary>
        private static readonly Dictionary<DorneVioForm, List<IController>> _dicOpenControllers = new Dictionary<DorneVioForm, List<IController>>();
        /// <summary>
        /// Notification queue, in which index 0 is the entry on display and later entries wait.
        /// Both methods that change it switch to the GUI thread first.
        /// </summary>
        private static readonly List<INotification> _lstNotifications;
        private static readonly ILog log = LogManager.GetClassLogger(typeof(GUIManager));


        /// <summary>
        /// Every GUI-thread switch in this class reads ThreadSwitcherFactory.GuiSwitcher, so it is
        /// set here before bootstrap. The static constructor runs before any GUIManager member is
        /// used.
        /// </summary>
        static GUIManager()
        {
            _lstNotifications = new List<INotification>();
            ThreadSwitcherFactory.GuiSwitcher = ConcreteFactory.getGuiSynchronizer();
            ConcreteFactory.bootstrap();
        }

        /// <summary>Runs the GUI manager.</summary>
        public static void run()
        {
            // Any exception escaping the startup steps or the implementation's run is treated as a
            // crashed GUI thread: it is printed, reported and followed by exit(false).
            try
            {
                // The inner try makes the service check best effort, so a failure there does not
                // stop startup.
                try
                {
                    // If the sync service is running, this call ends the process and nothing below
                    // executes.
                    CheckForRunningService();
                }
                catch (Exception)
                {
                    //do nothing since this is still best effort
                }

                Initialize();
                InitializeShell();

                RemoveOldJournalFiles();

                ChangeUtilitieDatabaseLocationsIfPlatformIsMacOs();

                // This is called last, so the connection, message types, registrations and
                // database paths are in place before the platform GUI runs.
                ConcreteFactory.run();

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception occurred in GuiManager.Run(). ==> the GuiThread has crashed. Shutting down...");
                System.Console.WriteLine(ex);

                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.UnhandledException,
                        "Exception occurred in GuiManager.Run(). ==> the GuiThread has crashed. Shutting down DorneVio.",
                        ex);
                exit(false);
            }


        }

        /// <summary>
        /// Looks for a service named after BrandSettings.AppName followed by "SyncService". When
        /// the service is not running, the method returns without effect. When it is running, the
        /// method cancels all critical work, starts the executable at the service's path and ends
        /// this process.
        /// </summary>
        private static void CheckForRunningService()
        {
            ServiceInfo dorneVioService = new ServiceInfo($"{BrandSettings.AppName}SyncService");
            if (dorneVioService.IsRunning)
            {
                try
                {
                    DaldeNor.Singleton<CriticalCancelationManager>.Instance.CancellAll(new CancellationInfo("GUIManager", "Exit"));
                    ProcessStartInfo proc = new ProcessStartInfo
                    {
                        FileName = dorneVioService.Path
                    };
                    new Process {StartInfo = proc}.Start();
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    // Exit code 0 ends the process even when the cancel or the start threw,
                    // because the catch ignores the error and finally still runs.
                    Environment.Exit(0);
                }
            }
        }
        /// <summary>
        /// Sets up the non-GUI layers. It selects ConnectionProvider as the connection type, loads
        /// message definitions and registers the client-side classes in the container returned by
        /// SynclibContainer.Get().
        /// </summary>
        private static void Initialize()
        {
            ConnectionFactory.SetConnection<ConnectionProvider>();

            // These two types are used only to locate their assemblies, whose simple names are
            // passed to MessageProvider.Load.
            var replicaAssembly = typeof(AddDirectory).Assembly;
            var messagingAssembly = typeof(FileDataRequest).Assembly;

            new MessageProvider().Load(new List<AssemblyName>
            {
                new AssemblyName(replicaAssembly.GetName().Name),
                new AssemblyName(messagingAssembly.GetName().Name)
            });

            #region Unity

            IUnityContainer unityContainer = SynclibContainer.Get();
            unityContainer.RegisterType<ILocalReplica, ClientLocalReplica>();

            // Two named registrations of the same mapping pick different ClientLocalFileNode
            // constructors. "node_info" uses (IRootNode, IFileInfo) and "info_info" uses
            // (INodeInfo, IRootNode, IFileSystem), so a resolve must use the name that matches the
            // constructor wanted.
            unityContainer.RegisterType<ILocalFileNode, ClientLocalFileNode>("node_info",
                        new InjectionConstructor(typeof(IRootNode), typeof(IFileInfo)));

            unityContainer.RegisterType<ILocalFileNode, ClientLocalFileNode>("info_info",
                        new InjectionConstructor(typeof(INodeInfo), typeof(IRootNode), typeof(IFileSystem)));

            // Each InjectionConstructor fixes which constructor Unity calls, chosen by these
            // parameter types.
            unityContainer.RegisterType<IEventInfo, ClientEventInfo>(new InjectionConstructor(typeof(string), typeof(EventType), typeof(NodeType)));

            unityContainer.RegisterType<IDbInfo, SqliteInfo>(new InjectionConstructor(typeof(string)));

            #endregion

        }

        /// <summary>
        /// Starts the shell extension handlers. A failure is only logged as two warnings, and
        /// startup continues.
        /// </summary>
        private static void InitializeShell()
        {
            try
            {
                ShellExtensionTask.init();
            }

            catch (Exception ex)
            {
                log.Warn("Failed to start up ShellExtension handlers or SingleInstance. the ShellExtension probably won't work.");
                log.Warn(ex.Message);
            }
        }

        /// <summary>
        /// Runs the installer app
        /// </summary>
        public static void RunInstaller()
        {
            ConcreteFactory.RunInstaller();
        }

        /// <summary>
        /// Deletes every file directly inside Settings.ConfigDir and Settings.RoamingConfigDir
        /// whose path contains "journal". Both loops share one try, so an error in the first
        /// directory, such as a missing folder or a locked file, skips the second directory as
        /// well; the error is logged and startup continues.
        /// </summary>
        private static void RemoveOldJournalFiles()
        {
            try
            {
                // ToArray collects the whole list before any file is deleted.
                foreach (
                    var journalFile in
                        Directory.GetFiles(Settings.ConfigDir).Where((s) => s.Contains("journal")).ToArray())
                {
                    File.Delete(journalFile);
                }

                foreach (
                    var journalFile in
                        Directory.GetFiles(Settings.RoamingConfigDir).Where((s) => s.Contains("journal")).ToArray())
                {
                    File.Delete(journalFile);
                }
            }
            catch (Exception ex)
            {

                log.Warn("Failed to remove old journal files");
                log.Warn(ex.Message);
            }

        }

        /// <summary>
        /// On macOS only, points Table's roaming and local database locations at the paths from
        /// Business.Settings. On other platforms Table keeps its existing locations.
        /// </summary>
        private static void ChangeUtilitieDatabaseLocationsIfPlatformIsMacOs()
        {
            if (CurrentEnvironment.Platform == OSPlatform.Mac)
            {
                // The roaming location is set before the local one. If the local step throws, the
                // roaming change stays in effect while the local location keeps its previous
                // value.
                try
                {
                    Console.WriteLine("Setting Database locations");
                    Console.WriteLine("Setting Roaming Database locations");
                    Table.RoamingDatabaseLocation = BelnoZo.Business.Settings.RoamingDatabasePath;
                    Console.WriteLine("Setting Local Database locations");
                    Table.LocalDatabaseLocation = BelnoZo.Business.Settings.LocalDatabasePath;
                }
                catch (Exception exc)
                {
                    Console.WriteLine("Table load error!!: " + exc.Message);
                    log.Error("Failed to set database location, The defaults will be used");
                    log.Error(exc.Message, exc);
                }
            }
        }

        /// <summary>
        /// Sets the culture.
        /// </summary>
        /// <param name="pCulture">Culture name.</param>
        public static void setCulture(string pCulture)
        {
            // Applies the culture on the GUI thread first and then on the main thread, so the
            // implementation's setCulture runs once on each of the two threads.
            setGuiThreadCulture(pCulture);
            setMainThreadCulture(pCulture);
        }

        /// <summary>
        /// Sets the GUI thread culture.
        /// </summary>
        /// <param name="pCulture">Culture name.</param>
        private static void setGuiThreadCulture(string pCulture)
        {
            // This thread hop is used throughout the class. When SwitchRequired is true, the same
            // method and argument are passed to the switcher and this call returns at once. The
            // work below runs only in a call where no switch is required.
            TypeSafeVoidThreadSwitcher<string> objThreadSwitcher = new TypeSafeVoidThreadSwitcher<string>(ThreadSwitcherFactory.GuiSwitcher);

            if (objThreadSwitcher.SwitchRequired)
            {
                objThreadSwitcher.run(setGuiThreadCulture, pCulture);
                return;
            }

            log.Info("Set GUI Culture to: " + pCulture);
            ConcreteFactory.setCulture(pCulture);
        }

        /// <summary>
        /// Sets the main thread culture.
        /// </summary>
        /// <param name="pCulture">Culture name.</param>
        private static void setMainThreadCulture(string pCulture)
        {
            // Same hop as setGuiThreadCulture, but through MainSwitcher.
            TypeSafeVoidThreadSwitcher<string> objThreadSwitcher = new TypeSafeVoidThreadSwitcher<string>(ThreadSwitcherFactory.MainSwitcher);

            if (objThreadSwitcher.SwitchRequired)
            {
                objThreadSwitcher.run(setMainThreadCulture, pCulture);
                return;
            }

            log.Info("Set Main Culture to: " + pCulture);
            ConcreteFactory.setCulture(pCulture);
        }

        /// <summary>
        /// Moves to the main thread and passes pShowWarning unchanged to the implementation's exit.
        /// </summary>
        public static void exit(bool pShowWarning)
        {
            TypeSafeVoidThreadSwitcher<bool> objThreadSwitcher = new TypeSafeVoidThreadSwitcher<bool>(ThreadSwitcherFactory.MainSwitcher);

            if (objThreadSwitcher.SwitchRequired)
            {
                objThreadSwitcher.run(exit, pShowWarning);
                return;
            }

            ConcreteFactory.exit(pShowWarning);
        }


        #region Forms and Gui

        /// <summary>
        /// Shows a form by its DorneVioForm name, with no FormInfo and a one-argument controller.
        /// Unlike show(FormInfo), it neither checks for an open form nor records the controller, so
        /// isActive does not see forms opened this way.
        /// </summary>
        private static void show(DorneVioForm pForm)
        {
            log.Info("Show " + pForm.ToString());
            object objGui = createInvoker(createGui(pForm.ToString()));
            createController(objGui);
            showGui(objGui);
        }


        /// <summary>
        /// Shows a form as dialog.
        /// Blocks and shows a form as a dialog, with controller. The form is returned after it has closed.
        /// </summary>
        /// <returns>The shown form.</returns>
        /// <param name="pFormInfo">Description of the form to show.</param>
        public static object showDialog(FormInfo.FormInfo pFormInfo)
        {
            // Builds the form the same way as show(FormInfo) but skips the open-form check. The
            // steps are gui, then invoker, then a controller constructed with (gui, pFormInfo).
            log.Info("ShowDialog " + pFormInfo.FormType.ToString());
            object form = createInvoker(createGui(pFormInfo.FormType.ToString()));
            var controller = createController(form, pFormInfo);

            // Only forms implementing IForm are tracked. The controller is subscribed and recorded
            // before the dialog is shown, so isActive finds it while the dialog is open, and the
            // closed handler removes it afterwards.
            if (form is IForm)
            {
                ((IController)controller).GuiInterfaceClosed += new ControllerClosedEventHandler(openController_GuiInterfaceClosed);
                if (!_dicOpenControllers.ContainsKey(pFormInfo.FormType))
                {
                    _dicOpenControllers[pFormInfo.FormType] = new List<IController>();
                }

                _dicOpenControllers[pFormInfo.FormType].Add((IController)controller);
            }

            showDialogGui(form);

            // The returned object is the invoker when one was created, otherwise the raw gui.
            return form;
        }

        /// <summary>
        /// Determines whether the specified form is active.
        /// </summary>
        /// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
        public static bool isActive(FormInfo.FormInfo pFormInfo)
        {
            // Discards the found form and reports only whether a matching controller is open.
            IForm objForm;
            return isActive(pFormInfo, out objForm);

        }

        /// <summary>
        /// Searches the controllers of the same form type for one whose FormInfo ContentEquals
        /// pFormInfo, and the first match wins. It can return true with objForm null when that
        /// controller's GuiInterface is not an IForm. An unknown form type or no content match
        /// gives false with objForm null.
        /// </summary>
        public static bool isActive(FormInfo.FormInfo pFormInfo, out IForm objForm)
        {
            objForm = null;
            if (_dicOpenControllers.ContainsKey(pFormInfo.FormType))
            {
                foreach (IController objController in _dicOpenControllers[pFormInfo.FormType])
                {
                    if (pFormInfo.ContentEquals(objController.FormInfo))
                    {
                        objForm = objController.GuiInterface as IForm;
                        return true;
                    }

                }
            }
            return false;
        }


        /// <summary>
        /// Activates a specified form if it is already open.
        /// </summary>
        /// <returns><c>true</c> if the form was open; otherwise, <c>false</c>.</returns>
        public static bool activateFormIfExists(FormInfo.FormInfo pFormInfo)
        {
            // Returns true whenever a match is open, even when objForm was null and nothing could
            // be activated.
            IForm objForm;
            bool blnFormIsActive = isActive(pFormInfo, out objForm);
            if (blnFormIsActive)
            {
                log.Info("Controller already exists for " + pFormInfo.FormType.ToString() + ", Activate it!");
                if (objForm != null)
                    objForm.activate();
            }

            return blnFormIsActive;
        }

        /// <summary>
        /// Opens a form at most once per matching FormInfo, bringing an already open match forward
        /// instead. Otherwise it builds gui, invoker and controller and tracks IForm forms as
        /// showDialog does.
        /// </summary>
        public static void show(FormInfo.FormInfo pFormInfo)
        {
            if (activateFormIfExists(pFormInfo))
            {
                Console.WriteLine($"The form {pFormInfo.FormType.ToString()} already existed and is now activated");
                return;
            }

            log.Info("Show " + pFormInfo.FormType.ToString());
            object form = createInvoker(createGui(pFormInfo.FormType.ToString()));
            var controller = createController(form, pFormInfo);

            if (form is IForm)
            {
                ((IController)controller).GuiInterfaceClosed += new ControllerClosedEventHandler(openController_GuiInterfaceClosed);
                if (!_dicOpenControllers.ContainsKey(pFormInfo.FormType))
                {
                    _dicOpenControllers[pFormInfo.FormType] = new List<IController>();
                }

                _dicOpenControllers[pFormInfo.FormType].Add((IController)controller);
            }

            showGui(form);
        }

        /// <summary>
        /// Moves to the GUI thread and lets the implementation show the gui.
        /// </summary>
        private static void showGui(object objGui)
        {
            TypeSafeVoidThreadSwitcher<object> objThreadSwitcher = new TypeSafeVoidThreadSwitcher<object>(ThreadSwitcherFactory.GuiSwitcher);

            if (objThreadSwitcher.SwitchRequired)
            {
                objThreadSwitcher.run(showGui, objGui);
                return;
            }


            ConcreteFactory.show(objGui);

        }

        /// <summary>
        /// Same hop as showGui, but hands the gui to the implementation's showDialog.
        /// </summary>
        private static void showDialogGui(object objGui)
        {
            TypeSafeVoidThreadSwitcher<object> objThreadSwitcher = new TypeSafeVoidThreadSwitcher<object>(ThreadSwitcherFactory.GuiSwitcher);

            if (objThreadSwitcher.SwitchRequired)
            {
                objThreadSwitcher.run(showDialogGui, objGui);
                return;
            }

            ConcreteFactory.showDialog(objGui);
        }


        /// <summary>
        /// Handles GuiInterfaceClosed for a tracked controller by taking it out of its form type's
        /// list. A later show with the same FormInfo then opens a new form instead of activating
        /// the closed one.
        /// </summary>
        private static void openController_GuiInterfaceClosed(IController sender)
        {
            if (_dicOpenControllers.ContainsKey(sender.FormInfo.FormType))
            {
                if (_dicOpenControllers[sender.FormInfo.FormType].Contains(sender))
                {
                    _dicOpenControllers[sender.FormInfo.FormType].Remove(sender);
                }
            }
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Creates T through its parameterless constructor, stores the format arguments and queues
        /// it like any other notification. With no arguments, pTextFormatArgs is an empty array,
        /// not null.
        /// </summary>
        public static void notify<T>(params string[] pTextFormatArgs) where T : INotification, new()
        {
            T tmp = new T();
            tmp.TextFormatArgs = pTextFormatArgs;
            notify(tmp);
        }


        /// <summary>A notification has been displayed. Remove it and display any more pending notification</summary>
        /// <param name="pValue">Notification to remove</param>
        private static void notify_finished(INotification pValue)
        {
            // Runs on the GUI thread, as notify does, so the queue is changed only there.
            TypeSafeVoidThreadSwitcher<INotification> objThreadSwitcher = new TypeSafeVoidThreadSwitcher<INotification>(ThreadSwitcherFactory.GuiSwitcher);
            if (objThreadSwitcher.SwitchRequired)
            {
                objThreadSwitcher.run(notify_finished, pValue);
                return;
            }

            // Detaching here keeps this handler attached only to the notification currently on
            // display.
            pValue.finished -= notify_finished;

            _lstNotifications.Remove(pValue);

            // The new head of the queue is subscribed and displayed. ShowNotification is not
            // raised for notifications displayed from here.
            if (_lstNotifications.Count > 0)
            {
                _lstNotifications[0].finished += notify_finished;
                ConcreteFactory.notify(_lstNotifications[0]);
            }
        }



        /// <summary>Shows a notification</summary>
        /// <param name="pTitle">Title of notification</param>
        /// <param name="pMessage">Text of notification</param>
        /// <param name="pWait">Wait for the notification to finnish disolving before showing next one</param>
        /// <param name="pUrl">URL for more help text. Shows a "More info" link in notification window.</param>
        public static void notify(string pTitle, string pMessage, Boolean pWait, string pUrl)
        {
            // Wraps the four values in a SpecificNotification and passes it to notify.
            notify(new SpecificNotification { Title = pTitle, Text = pMessage, Wait = pWait, Url = pUrl });
        }


        /// <summary>
        /// Queues a notification and displays it at once if the queue was empty. If any queued
        /// entry, including the one on display, equals n in Text, TextFormatArgs, Title, Url and
        /// Wait, the call returns without queuing.
        /// </summary>
        public static void notify(INotification n)
        {
            TypeSafeVoidThreadSwitcher<INotification> objThreadSwitcher = new TypeSafeVoidThreadSwitcher<INotification>(ThreadSwitcherFactory.GuiSwitcher);
            if (objThreadSwitcher.SwitchRequired)
            {
                objThreadSwitcher.run(notify, n);
                return;
            }

            log.Info("Notify " + n.GetType().Name);

            // Example: a queued entry has Title "Sync", Text "Done" and Wait true. A new
            // notification with the same title, text, args and url but Wait false differs in one
            // field, so it is queued.
            for (int i = 0; i < _lstNotifications.Count; i++)
            {
                bool blnSkipThisNotification = true;

                if (n.Text != _lstNotifications[i].Text)
                {
                    blnSkipThisNotification = false;
                }

                if (!arraysEqual(n.TextFormatArgs, _lstNotifications[i].TextFormatArgs))
                {
                    blnSkipThisNotification = false;
                }

                if (n.Title != _lstNotifications[i].Title)
                {
                    blnSkipThisNotification = false;
                }

                if (n.Url != _lstNotifications[i].Url)
                {
                    blnSkipThisNotification = false;
                }

                if (n.Wait != _lstNotifications[i].Wait)
                {
                    blnSkipThisNotification = false;
                }

                // All five fields of this entry matched n.
                if (blnSkipThisNotification)
                {
                    return;
                }
            }



            _lstNotifications.Add(n);

            // A count of 1 means nothing was on display, so n is shown now and its finished event
            // is hooked to advance the queue. Otherwise n waits until the entries ahead of it have
            // finished.
            if (_lstNotifications.Count == 1)
            {
                n.finished += notify_finished;
                ConcreteFactory.notify(n);
                if (ShowNotification != null)
                    ShowNotification(n);
            }
        }

        /// <summary>
        /// Raised after an ISpecificNotification has been passed to the implementation.
        /// </summary>
        public static event genericEventHandler<ISpecificNotification> ShowSpecificNotification;
        /// <summary>
        /// Raised only when notify displays a notification right away, not when notify_finished
        /// displays a waiting one later.
        /// </summary>
        public static event genericEventHandler<INotification> ShowNotification;

        /// <summary>
        /// Compares format arguments element by element with string equality, which is ordinal and
        /// case-sensitive. Two nulls or the same array count as equal, while null against any
        /// array, even an empty one, does not. For example, {"a","b"} equals a separate {"a","b"},
        /// but not {"a","B"}.
        /// </summary>
        private static bool arraysEqual(string[] a1, string[] a2)
        {
            if (ReferenceEquals(a1, a2))
                return true;

            if (a1 == null || a2 == null)
                return false;

            if (a1.Length != a2.Length)
                return false;

            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Displays the notification directly on the GUI thread, outside the queue and without the
        /// duplicate check, then raises ShowSpecificNotification.
        /// </summary>
        private static void notify(ISpecificNotification n)
        {
            TypeSafeVoidThreadSwitcher<ISpecificNotification> objThreadSwitcher = new TypeSafeVoidThreadSwitcher<ISpecificNotification>(ThreadSwitcherFactory.GuiSwitcher);
            if (objThreadSwitcher.SwitchRequired)
            {
                objThreadSwitcher.run(notify, n);
                return;
            }

            log.Info("Notify " + n.GetType().Name);

            ConcreteFactory.notify(n);
            if (ShowSpecificNotification != null)
                ShowSpecificNotification(n);
        }

        #endregion

        #region Create Gui, Invoker and Controller

        /// <summary>
        /// Creates the named gui on the GUI thread, and the switcher returns that call's result to
        /// the caller.
        /// </summary>
        private static object createGui(string name)
        {
            TypeSafeThreadSwitcher<object, string> objThreadSwitcher = new TypeSafeThreadSwitcher<object, string>(ThreadSwitcherFactory.GuiSwitcher);

            if (objThreadSwitcher.SwitchRequired)
            {
                return objThreadSwitcher.run(createGui, name);
            }

            return ConcreteFactory.createGui(name);
        }

        /// <summary>
        /// returns a invoker handler for the given gui; if no specialized invoker handler exists, objGui is returned.
        /// </summary>
        /// <param name="objGui"></param>
        /// <returns></returns>
        private static object createInvoker(object objGui)
        {
            // A null gui is reported through ErrorReportManager and null is returned, so the
            // caller gets null rather than an exception from here.
            if (objGui == null)
            {
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.InvokerCreationFailed,
                    "Unable to create invoker for a null object!! Most likely, the client is exitting? Client will return null, which might cause NullRef Exceptions further on...",
                    new ArgumentException("CreateInvoker called with invalid parameter null"));
                return null;
            }

            // Takes the invoker name from the runtime type name. For example, "SettingsController"
            // becomes "Settings", which leads to BelnoZo.Presentation.Invokers.SettingsInvoker.
            // Replace removes every occurrence of "Controller", not only a trailing one.
            string sObject = objGui.GetType().Name;
            if (sObject.EndsWith("Controller"))
                sObject = sObject.Replace("Controller", string.Empty);

            log.Debug("createInvoker called for " + sObject);

            // An invoker is found only by name convention,
            // "BelnoZo.Presentation.Invokers.<Name>Invoker". Type.GetType with a plain name
            // searches only the calling assembly and mscorlib.
            Type t = Type.GetType("BelnoZo.Presentation.Invokers." + sObject + "Invoker");

            if (t != null)
            {
                // The invoker receives the gui as its single constructor argument.
                return Activator.CreateInstance(t, new[] { objGui });
            }
            else
            {
                System.Console.WriteLine("Invoker does not yet exist for " + sObject + "!!!");
                log.Debug("Invoker does not yet exist for " + sObject + "!!!");
                // With no invoker type found, the gui itself is returned and used in its place.
                return objGui;
            }
        }

        /// <returns>returns an invoker handler for this given interface; if no specialized interface handler exists, objGui is returned.</returns>
        /// <param name="pGui">
        /// The type provided must be an interface, with the same name as the class it inherits into. 
        /// The interface and the class that inherits into it must reside in the same namespace
        /// </param>
        public static I createInvoker<I>(I pGui)
        {
            // The name comes from the static type I, not from pGui's runtime type. For I =
            // ISettingsForm, the leading "I" is removed and
            // BelnoZo.Presentation.Invokers.SettingsFormInvoker is looked up.
            string sObject = typeof(I).Name;

            if (sObject.StartsWith("I"))
                sObject = sObject.Remove(0, 1);

            log.Debug("createInvoker called for " + sObject);

            Type t = Type.GetType("BelnoZo.Presentation.Invokers." + sObject + "Invoker");

            if (t != null)
            {
                // The created invoker must be assignable to I, or this cast throws
                // InvalidCastException.
                return (I)Activator.CreateInstance(t, new object[] { pGui });
            }
            else
            {
                return pGui;
            }
        }


        /// <summary>
        /// Builds BelnoZo.Presentation.&lt;name&gt;Controller with the gui as its only constructor
        /// argument. It returns null when that type does not exist or when construction throws; a
        /// failure is printed and logged at debug level.
        /// </summary>
        public static object createController(object pGui)
        {
            try
            {
                // Every "Invoker" is removed from the type name to get the controller name. For
                // example "SettingsInvoker" gives "BelnoZo.Presentation.SettingsController".
                string sGui = pGui.GetType().Name.Replace("Invoker", string.Empty);

                log.Debug("createController called for " + sGui);

                if (Type.GetType("BelnoZo.Presentation." + sGui + "Controller") != null)
                {
                    return Activator.CreateInstance(Type.GetType("BelnoZo.Presentation." + sGui + "Controller"), new[] { pGui });
                }
                else
                {
                    log.Info("No controller found for " + sGui);
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Unable to create controller");
                System.Console.WriteLine(ex);
                log.Debug("Failed to create controller", ex);
                return null;
            }
        }

        /// <summary>
        /// Constructs BelnoZo.Presentation.&lt;name&gt;Controller with (gui, FormInfo) and does not
        /// check first that the type exists. A missing type makes Activator.CreateInstance throw
        /// ArgumentNullException, which the catch handles like any other failure, so every failure
        /// yields null.
        /// </summary>
        private static object createController(object pGui, FormInfo.FormInfo pFormInfo)
        {
            try
            {
                string sGui = pGui.GetType().Name.Replace("Invoker", string.Empty);

                log.Debug("createController called for " + sGui);

                return Activator.CreateInstance(Type.GetType("BelnoZo.Presentation." + sGui + "Controller"), new object[] { pGui, pFormInfo });
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("failed in createController:");
                System.Console.WriteLine(ex);
                log.Debug("Failed to create controller", ex);
                return null;
            }
        }

        #endregion
    }
}
