/*
 * Hosts the updater's step-by-step window. The constructor opens a startup log, checks for
 * administrator rights and attaches to an UpdaterController taken from the window resources. The
 * controller drives the steps and raises ChangeInputRequestedEvent with the panel to show, which
 * is put into ContentGrid on the UI thread. Button handlers pass Next, Back, Cancel and Repair to
 * the controller. With the demo network setting on, the constructor asks for a rollback to the
 * configured version and loading skips the version search; otherwise loading sets the title and
 * starts FindVersions.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Security.Principal;

using Quilting.Common.Logging;
using Updater;
using Updater.Model;

using UpdateCommon;

namespace UpdaterUI
{
	/// <summary>
	/// Логика взаимодействия для UpdaterWindow
	/// </summary>
    public sealed partial class UpdaterWindow : Window
    {      
        private static object _lock = new object();
        private static bool startupLogCreated = false;

        private UpdaterController updaterController;
        private UpdaterModel UpdaterModel;

        public UpdaterWindow()
        { 
            // The lock and static flag let only the first window in the process run the rest of
            // the constructor; any later instance returns here before InitializeComponent, with no
            // controller attached.
            lock (_lock)
            {
                if (startupLogCreated)
                    return;
                else
                    startupLogCreated = true;
            }
            // Tries up to three times to open the log, 250 ms apart: success reaches the break, an
            // exception goes on to the next try. The file extension depends on the demo network
            // setting.
            for (int i = 0; i < 3; ++i)
            {
                try
                {
                    Logger.OpenFile(AppConfig.AppSettings.USE_DEMO_NETWORK
                        ? "untrusted0_PreInstall_startup.log"
                        : "untrusted0_PreInstall_startup.txt"
                        );
                }
                catch
                {
                    System.Threading.Thread.Sleep(250);
                    continue;
                }
                break;
            }
            // If all three tries left the logger not ready, a second file name is tried once with
            // no catch, so a failure here leaves the constructor as an exception.
            if (!Logger.IsReady)
            {
                Logger.OpenFile(AppConfig.AppSettings.USE_DEMO_NETWORK
                    ? "untrusted0_PreInstall_startup2.log"
                    : "untrusted0_PreInstall_startup2.txt"
                    );
            }
            Version programVersion;
            Logger.LogStartup(out programVersion, StaticStrings.PreinstallComponentName, true, false, false);
          
            // Проверка прав адмнистратора
            WindowsPrincipal wp = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            // Without administrator rights the message is logged and the window closes before
            // InitializeComponent, so the controller fields stay null and no handlers are
            // attached.
            if ((!wp.IsInRole(WindowsBuiltInRole.Administrator)))
            {
                Logger.WaitForSystemInfo(true);
                Logger.log(StaticStrings.PreinstallComponentName, StaticStrings.RerunWithAdminRightsMessage);
                this.Close();
                return;
            }

            InitializeComponent();

            // The controller is a resource declared in the window's markup, so it can only be
            // fetched after InitializeComponent has run.
            updaterController = (UpdaterController)this.Resources["Updater"];
            updaterController.ChangeInputRequestedEvent += updaterController_ChangeInputRequestedEvent;

            UpdaterModel = updaterController.Model;
            UpdaterModel.PropertyChanged += UpdaterModel_PropertyChanged;

            if (AppConfig.AppSettings.USE_DEMO_NETWORK)
            {
                updaterController.Rollback(AppConfig.AppSettings.ROLLBACK_VERSION);
            }
        }
        
        private void CloseWindow()
        {
            // Close has to run on the dispatcher thread; when called from another thread, the
            // method queues itself at Background priority and takes this branch on the second
            // pass.
            if (Dispatcher.CheckAccess())
            {
                this.Close();
                return;
            }
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new SendOrPostCallback((object o) => CloseWindow()), null);
        }
        private Thread _appWatcherThread;
        private void AppWatcher()
        {
            _appWatcherThread = new Thread(new ParameterizedThreadStart(AppWatcher));
            _appWatcherThread.Name = "WindowWatcherThread";
            _appWatcherThread.SetApartmentState(ApartmentState.STA);
            _appWatcherThread.Start();
        }
        private void AppWatcher(object o)
        {
            Thread.Sleep(100);
            CloseWindow();
        }
        
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The controller is marked as started on every load, even in demo mode, where the
            // title and the version search are skipped.
            updaterController.IsApplicationStarted = true;           
            if (!AppConfig.AppSettings.USE_DEMO_NETWORK)
            {
                Logger.log("Loaded", "EvdaRo: Pre-applying " + UpdaterModel.Version);
            	this.WindowState = System.Windows.WindowState.Normal;
            	this.Title = "EvdaRo preinstall component. Version " + UpdaterModel.Version;
            	updaterController.FindVersions();
			}
        }
        
        private void UpdaterModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        private void updaterController_ChangeInputRequestedEvent(object sender, ChangeInputRequestedEventArgs e)
        {
        	SetMainControl(e.Control);
        }
        /// <summary>
        /// Replaces whatever ContentGrid held with the one given panel. From another thread the
        /// panel is passed as the callback state and the swap is queued at Background priority.
        /// </summary>
        private void SetMainControl(Panel control)
        {
        	if (Dispatcher.CheckAccess())
            {
                ContentGrid.Children.Clear();
                ContentGrid.Children.Add(control);
                return;
            }
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new SendOrPostCallback((object o) => {
                Panel control_ = o as Panel;
                ContentGrid.Children.Clear();
                ContentGrid.Children.Add(control_);
            }), control);
        }        
        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            updaterController.NextStep();
        }

        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            updaterController.BackStep();
        }
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
        	// The controller cancels its current step before the window closes and the whole
        	// application shuts down.
        	updaterController.CancelStep();
        	
        	this.Close();
            System.Windows.Application.Current.Shutdown();
        }
        private void buttonRepair_Click(object sender, RoutedEventArgs e)
        {
            updaterController.DoRepair();
        }
    }
}
