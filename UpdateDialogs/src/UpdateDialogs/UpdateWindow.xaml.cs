/*
 * Hosts a step-by-step updater window. The constructor makes up to three attempts to start the
 * logger. It stops early when the process lacks administrator rights. Otherwise it loads the XAML
 * and wires itself to an UpdaterController taken from the window resources. The controller drives
 * the steps and raises ChangeInputRequestedEvent with a panel, which changeInput swaps into
 * ContentHost, moving to the UI thread when needed. On the demo network a rollback starts from the
 * constructor, otherwise window_Loaded starts the version search, and the button handlers forward
 * Next, Back, Cancel and Repair to the controller.
 */
using Microsoft.Win32;
using Quilting.Common.Logging;
using ParameterizedLog = Quilting.Common.Logging.ParameterizedLog;
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Updater;
using Updater.Model;

namespace UpdateDialogs
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public sealed partial class UpdateWindow : Window
    {
        /// <summary>
        /// Static, so shared by every UpdateWindow; _lockTaken is set under this lock, so only the
        /// first constructor to reach the guard carries on past it.
        /// </summary>
        private static readonly object _lockObject = new object();
        private static bool _lockTaken = false;
        private Logger _logger;
        private UpdaterController _updaterController;
        private UpdaterModel _model;
        /// <summary>
        /// Static LoggerMethod slots handed by ref to the Logger calls below.
        /// </summary>
        private static LoggerMethod _logStartup;
        private static LoggerMethod _logLoaded;
        private static LoggerMethod _catchOuter;

        public UpdateWindow()
        {
            lock (_lockObject)
            {
                if (_lockTaken)
                {
                    // an instance of this window is currently starting up
                    // prevent anther thread from working with the window until the first thread is finished
                    return;
                }

                _lockTaken = true;
            }

            // Each failed attempt (an exception from creating the logger or logging through it)
            // waits 250 ms and retries, while success breaks out; after three failures the
            // constructor carries on regardless.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    this._logger = new Logger(
                        // Not Log Startup
                        false,
                        AppConfig.AppSettings.USE_DEMO_NETWORK ?
                        ResourceStrings.lp(-1233659819) :
                        ResourceStrings.lp(-1233659844),
                        // 5 Days
                        5,
                        // Modes
                        LogModes.Default,
                        // Levels
                        null);
                    // Logger started. Log something that should get the ball rolling
                    Logger.Log(LogLevels.Trace, ref _logStartup, ResourceStrings.lp(-1233659829), FixedLog.FixedLogID.UpdaterStarting, null);
                    // Busy-waits in 5 ms steps, with no timeout, until the new logger reports it
                    // is running.
                    while (!this._logger.IsRunning)
                    {
                        Thread.Sleep(5);
                    }
                }
                catch (Exception)
                {
                    Thread.Sleep(250);
                    continue;
                }

                break;
            }
            Logger.Log(LogLevels.Trace, ref _logStartup, ResourceStrings.lp(-1233659829), FixedLog.FixedLogID.UpdaterInitializing, null);
            Logger.LogStartup(true, false, false);

            // Runs before InitializeComponent, so a non-administrator closes the window with no
            // controls built; WaitForSystemInfo(true) is called first, then the entry about
            // needing administrator rights is logged.
            if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                Logger.WaitForSystemInfo(true);
                Logger.Log(LogLevels.Trace, ref _logStartup, ResourceStrings.lp(-1233659829), FixedLog.FixedLogID.UpdaterRequiresAdministrator, null);
                this.Close();
                return;
            }

            InitializeComponent();
            // The key must match a resource declared in the window's XAML, which
            // InitializeComponent has just loaded; the cast fails if that resource is another
            // type.
            this._updaterController = (UpdaterController)this.Resources["updaterController"];
            this._updaterController.ChangeInputRequestedEvent += new SelectionChangedHandler(this.updaterController_ChangeInputRequestedEvent);
            this._model = this._updaterController.Model;
            this._model.PropertyChanged += new PropertyChangedEventHandler(this.model_PropertyChanged);

            // When AppConfig.AppSettings.USE_DEMO_NETWORK is set, a rollback to AppConfig.AppSettings.ROLLBACK_VERSION starts from the constructor
            // and window_Loaded skips the version search, so the two paths never both run.
            if (AppConfig.AppSettings.USE_DEMO_NETWORK)
            {
                this._updaterController.Rollback(AppConfig.AppSettings.ROLLBACK_VERSION);
            }
        }

        #region Events

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // start up by finding any new updates.
            // this is the super very happy normal path
            this._updaterController.IsApplicationStarted = true;
            // IsApplicationStarted is set in both modes above; only outside the demo network is
            // the window restored, retitled and the version search started.
            if (!AppConfig.AppSettings.USE_DEMO_NETWORK)
            {
                // The parameters go in as a delegate, so the two-item array from
                // getVersionParameters is built only when the logger invokes it.
                Logger.LogParameters(LogLevels.Trace, ParameterizedLog.ParameterFactory.Two, ref _logLoaded, ResourceStrings.lp(-1233659775), new Func<object[]>(this.getVersionParameters));
                this.WindowState = WindowState.Normal;
                this.Title = ResourceStrings.lp(-1233659715);
                this._updaterController.FindVersions();
            }
        }

        private void model_PropertyChanged(object target, PropertyChangedEventArgs e)
        {
        }

        private void updaterController_ChangeInputRequestedEvent(object target, ChangeInputRequestedEventArgs e)
        {
            this.changeInput(e.Control);
        }

        /// <summary>
        /// changes the UI for update selections, version selections,... etc
        /// </summary>
        /// <param name="panel"></param>
        private void changeInput(Panel panel)
        {
            // Off the UI thread the call is queued with BeginInvoke at Background priority and
            // re-enters this method on the dispatcher thread, where CheckAccess is true; clearing
            // first keeps a single panel in ContentHost.
            if (this.Dispatcher.CheckAccess())
            {
                this.ContentHost.Children.Clear();
                this.ContentHost.Children.Add(panel);
            }
            else
            {
                // cant clear grid because it was created by a different thread.
                // have main (STA) thread clear it.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(state => this.changeInput(panel)), panel);
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // After each step, the Next button's enabled state is reset from the controller's
            // UpdateNextEnabled answer.
            this._updaterController.NextStep();
            if (this._updaterController.UpdateNextEnabled())
            {
                this.NextButton.IsEnabled = true;
            }
            else
            {
                this.NextButton.IsEnabled = false;
            }
        }

        private void button_EnableNext(object sender, System.EventArgs e)
        {
            try
            {
                // Only ever enables the button, never disables it; the null check covers a call
                // made before the NextButton field is set.
                if (sender is RadioButton && this.NextButton != null && !this.NextButton.IsEnabled)
                {
                    this.NextButton.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ref _catchOuter, "Error while setting a radio button checked and attempting to activate the next button.", ex);
            }

        }

        private void but_Back(object sender, RoutedEventArgs e)
        {
            // Unlike button_Click, going back does not refresh NextButton's enabled state.
            this._updaterController.BackStep();
        }

        private void button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            // The controller is told to cancel before the window closes, and Shutdown then ends
            // the whole application rather than only this window.
            this._updaterController.CancelStep();
            this.Close();
            // signal to the application that we are done.
            Application.Current.Shutdown();
        }

        private void button_Click_Repair(object sender, RoutedEventArgs e)
        {
            // Repair is left to the controller; no button state is changed here.
            this._updaterController.DoRepair();
        }

        #endregion

        private object[] getVersionParameters()
        {
            // Two items, matching ParameterFactory.Two in window_Loaded: a resource string and the
            // model's current Version.
            return new object[] { ResourceStrings.lp(-1233659133), this._model.Version };
        }
    }
}
