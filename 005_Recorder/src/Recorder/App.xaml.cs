using System;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Runtime.InteropServices;
using Recorder.ViewModels;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows.Threading;
using FluorineFx.IO;
using System.Windows.Navigation;

namespace Recorder
{
    public partial class App : Application
    {
        private static MainViewModel viewModel = null;
        /// <summary>
        /// A static ViewModel used by the views to bind against.
        /// </summary>
        /// <returns>The MainViewModel object.</returns>
        public static MainViewModel ViewModel
        {
            get
            {
                // Delay creation of the view model until necessary
                if (viewModel == null)
                    viewModel = new MainViewModel();

                return viewModel;
            }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// Manual reset, so the event stays signalled after deactivate or close until launch or
        /// activation resets it. Background work can poll or wait on it.
        /// </summary>
        public static ManualResetEvent appExiting = new ManualResetEvent(false);

        string APP_ERROR = "CALL_APP_ERROR";
        public const string APP_EMAIL = "support@app.example";
        public const string APP_VERSION = "v1.2";

        bool isComSeen = false;

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // add XNA service
            ApplicationLifetimeObjects.Add(new XNAAsyncDispatcher(TimeSpan.FromMilliseconds(50)));

            // The flag check stops a second load when both the constructor and Activated run in
            // the same process.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Storage cleanup runs on the thread pool so that it does not delay launch.
            ThreadPool.QueueUserWorkItem(delegate
            {
                Project.Common.Settings.CleanStorageRoot2(3);
            });
            appExiting.Reset();
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
            appExiting.Reset();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            appExiting.Set();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            appExiting.Set();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Marks the failure handled and falls back to the main page instead of letting the app
            // fail.
            e.Handled = true;
            ((PhoneApplicationFrame)sender).Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Handling every error keeps the process alive. Each path below only schedules UI work
            // and returns.
            e.Handled = true;

            bool isCom = e.ExceptionObject is COMException;

            // The stored value is read before any increment. The dialogs and the report use this
            // old value.
            int count = Project.Common.Settings.GetValue<int>(APP_ERROR, 0);
            if (isCom)
            {
                // In each process, the first COM error is not counted and shows no message;
                // MainPage only reinitializes Flash. Later COM errors add one to the stored
                // counter.
                if (isComSeen)
                {
                    Project.Common.Settings.SetValue<int>(APP_ERROR, count + 1);
                }
                else
                {
                    isComSeen = true;
                    RootFrame.Dispatcher.BeginInvoke(() =>
                        {
                            MainPage page = this.RootFrame.Content as MainPage;
                            if (page != null)
                            {
                                page.ReInitializeFlash();
                            }
                        });
                    return;
                }
            }

            // The reboot advice appears only while the stored count was zero, i.e. for the second
            // COM error in a process with nothing counted before. Other errors go to the report
            // prompt, and non-COM errors never change the counter.
            if (isCom && count == 0)
            {
                RootFrame.Dispatcher.BeginInvoke(() =>
                {
                    string text = String.Format("There has been an unexpected error and this is the FIRST time you are seeing it. Please REBOOT the device and the error will go away. If you encounter it again, you can send the error report. Thanks.");
                    MessageBox.Show(text, "Caution: Terrain", MessageBoxButton.OK);
                });
                return;
            }

            RootFrame.Dispatcher.BeginInvoke(() =>
            {
                string text = String.Format("There has been an unexpected error.\n:( Did you try REBOOTING the device as a first step? If not, please reboot the device first and you can send the error report later... Do you want to send the error report now?");
                var ret = MessageBox.Show(text, "Caution: Terrain", MessageBoxButton.OKCancel);
                if (ret == MessageBoxResult.OK)
                {
                    // The report sends the counter value read before any increment, plus the
                    // exception message and stack trace.
                    string body = String.Format("Please explain how this happened...\n\n\n\nApp version: {0}\nDevice: {1}\nCounter: {2} Error information: {3}\n{4}\n\n", APP_VERSION, Project.Common.Settings.DeviceInfo, count, e.ExceptionObject.Message, e.ExceptionObject.StackTrace);
                    string subject = String.Format("{0} {1} error {2}", "Call Recorder" , APP_VERSION, e.ExceptionObject.GetType().Name);
                    Project.Common.Settings.SendEmail(APP_EMAIL, subject, body);
                }
            });
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;
        
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;
            
            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            
            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;

            RootFrame.Obscured += new EventHandler<ObscuredEventArgs>(RootFrame_Obscured);
            RootFrame.Unobscured += new EventHandler(RootFrame_Unobscured);
        }

        void RootFrame_Unobscured(object sender, EventArgs e)
        {
            MainPage page = this.RootFrame.Content as MainPage;

            // Unobscured has no lock flag, so any uncover while idle detection is off is treated
            // as an unlock.
            if (page != null && PhoneApplicationService.Current.ApplicationIdleDetectionMode == IdleDetectionMode.Disabled)
            {
                page.DeviceUnlocked();
            }
        }

        void RootFrame_Obscured(object sender, ObscuredEventArgs e)
        {
            MainPage page = this.RootFrame.Content as MainPage;

            // Only a lock while running under the lock screen, with idle detection disabled,
            // counts as a lock. Other overlays, such as calls, are ignored.
            if (page != null && e.IsLocked && PhoneApplicationService.Current.ApplicationIdleDetectionMode == IdleDetectionMode.Disabled)
            {
                page.DeviceLocked();
                if (page.IsRecording())
                {
                    // Posted so that the reinitialization runs after this event handler has
                    // returned.
                    RootFrame.Dispatcher.BeginInvoke(() => page.ReInitializeFlashUnderLock());
                }
            }
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
            
            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
