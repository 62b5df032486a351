using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using Tomers.Phone.Controls;
using Coding4Fun.Phone.Controls;
using Microsoft.Live;
using Microsoft.Live.Controls;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Microsoft.Devices;

namespace Recorder
{
    /// <summary>
    /// The main page of the application class.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        #region Fields

        // setting key constants
        private string CameraButtonKey = "CAMERA_BUTTON_KEYX_NEW";
        private string RunUnderLockKey = "RUN_UNDER_LOCK_KEYX_NEWEX";
        private const string ConfirmDeleteKey = "CallRecoder_ConfirmDelete";

        private const int adInterval = 43;
        private const int LOCK_LIMIT = 1;
        private const int LOCK_LIMIT_EX = 5;
        private bool canPause = false;

        // last recording status
        private bool lastlighton = true;
        private bool restartRecording = false;
        private bool forceStartRecording = false;

        // Our flashlight object
        private IFlashlight flashlight;

        // Onscreen images 
        private BitmapImage onImage;
        private BitmapImage offImage;
        private BitmapImage midImage;

        private Microphone mic;
        private PhotoCamera photocamera;
        private VideoBrush videoBrush;


        // misc
        private int lastlocation = -1;
        private List<IApplicationBarIconButton> regularButtons = new List<IApplicationBarIconButton>(4);
        private List<IApplicationBarIconButton> playbackButtons = new List<IApplicationBarIconButton>(4);
        private bool settingsOpen = false;
        private bool uiFullyLoaded = false;
        private bool favoritiesfilter = false;
        private Timer progresTimer;

        private bool resumePlaying = false;
        private TimeSpan resumePosition;
        private bool pauseOnResume = false;
        private IApplicationBarIconButton playPauseButton;

        private bool isAdPubcenter = true;
        private Timer adTimer;
        private bool deviceLocked = false;
        private int lockCounter = 0;
        private bool isFirstRun = true;
        private bool playPanelOpen = false;
        private Recording currentPlaying = null;
        private DateTime startTime;
        private Recording phoneNumberRecording;
        private PageOrientation lastOrientation;

        // Sky stuff
        private string skyDriveFolderName = "Call Recorder";
        private LiveConnectSession session;
        private LiveConnectClient client;
        private string skyDriveFolderID;
        private int uploadInProgress;

        #endregion

        #region Constructor

        public MainPage()
        {
            InitializeComponent();

            // fixing ad control before we show it.
            if (Project.Common.Settings.IsShowAds)
                Project.Common.Settings.FixAdControl(this.PubCenterAdControl);

            DataContext = App.ViewModel;

            playbackMedia.CurrentStateChanged += new RoutedEventHandler(playbackMedia_CurrentStateChanged);

            // initialized the images
            onImage = new BitmapImage(new Uri("/Images/RecordingStarted.png", UriKind.RelativeOrAbsolute));
            offImage = new BitmapImage(new Uri("/Images/RecordingStopped.png", UriKind.RelativeOrAbsolute));
            midImage = new BitmapImage(new Uri("/Images/RecordingProgressing.png", UriKind.RelativeOrAbsolute));
            OnOffImage.Source = offImage;
            lastOrientation = Orientation;

            RecordingStatistic.Text = GetFormatedStats(App.ViewModel.Items, favoritiesfilter);

            ShowPlayPageStoryboard.Completed+=new EventHandler(ShowPlayPageStoryboard_Completed);
            HidePlayPageStoryboard.Completed+=new EventHandler(HidePlayPageStoryboard_Completed);

        }
        
        void HidePlayPageStoryboard_Completed(object sender, EventArgs e)
        {
            // rearrange list back
            if (lastlocation != -1)
            {
                App.ViewModel.AllItems.RemoveAt(0);
                App.ViewModel.AllItems.Insert(lastlocation, currentPlaying);
                App.ViewModel.UpdateUI();
                lastlocation = -1;
            }
            currentPlaying = null;
            playPanelOpen = false;
        }

        void ShowPlayPageStoryboard_Completed(object sender, EventArgs e)
        {
            // put currently playing on top.
            if (currentPlaying != null)
            {
                lastlocation = App.ViewModel.AllItems.IndexOf(currentPlaying);
                App.ViewModel.AllItems.RemoveAt(lastlocation);
                App.ViewModel.AllItems.Insert(0, currentPlaying);

                RecordingsListBox.SelectedIndex = 0;
                App.ViewModel.UpdateUI();
            }
            playPanelOpen = true;
            
        }
        #endregion

        #region Ads

        public void DeviceLocked()
        {
            lockCounter = 0;
            deviceLocked = true;
        }

        public void DeviceUnlocked()
        {
            bool refresh;

            if (deviceLocked)
            {
                refresh = lockCounter > LOCK_LIMIT || adTimer == null || !isAdPubcenter;
                deviceLocked = false;
                lockCounter = 0;

                if (Project.Common.Settings.IsShowAds && refresh)
                {
                    this.Dispatcher.BeginInvoke(() =>
                        {
                            AdDuplexControl.Visibility = System.Windows.Visibility.Collapsed;
                            PubCenterAdControl.Visibility = System.Windows.Visibility.Visible;
                            isAdPubcenter = true;
                            ShowAdsStoryboard.Begin();
                            ResetTimer(3);
                        });
                }
            }
        }

        private void ResetTimer(int seconds)
        {
            if (adTimer != null)
                adTimer.Change(seconds * 1000, adInterval * 1000);
            else
                adTimer = new Timer(RefeshAd, null, seconds * 1000, adInterval * 1000);
        }

        private void DisposeTimer()
        {
            if (adTimer != null)
            {
                adTimer.Dispose();
                adTimer = null;
            }
        }

        private void RefeshAd(object state)
        {
            int cnt;

            if (deviceLocked)
            {
                cnt = ++lockCounter;
                // if in locked mode:
                if (cnt <= LOCK_LIMIT)
                {
                    // do pubcenter here first
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        try
                        {
                            PubCenterAdControl.Refresh();
                        }
                        catch (Exception ex)
                        {
                        }
                    });
                }
                else if (cnt <= LOCK_LIMIT_EX)
                {
                    // duplex
                    this.adControl_ErrorOccurred(null, null);
                }
                else
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        PubCenterAdControl.Visibility = Visibility.Collapsed;
                        AdDuplexControl.Visibility = Visibility.Collapsed;
                        DisposeTimer();
                    });
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        PubCenterAdControl.Refresh();
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
        }

        void adControl_AdRefreshed(object sender, EventArgs e)
        {
            if (!isAdPubcenter)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    isAdPubcenter = true;
                    AdDuplexControl.Visibility = System.Windows.Visibility.Collapsed;
                    ShowAdsStoryboard.Begin();
                });
            }
            ResetTimer(adInterval);
        }

        void adControl_ErrorOccurred(object sender, Microsoft.Advertising.AdErrorEventArgs e)
        {
            if (isAdPubcenter)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    isAdPubcenter = false;
                    AdDuplexControl.Visibility = System.Windows.Visibility.Visible;
                    HideAdsStoryboard.Begin();
                });
            }
            ResetTimer(adInterval);
        }

        private void adControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Project.Common.Settings.AdClicked();
        }

        private void ApplicationBarOurApps_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/OurappsPage.xaml", UriKind.RelativeOrAbsolute));
        }

        private void AdDuplexControl_AdLoaded(object sender, AdDuplex.AdLoadedEventArgs e)
        {
        }

        private void AdDuplexControl_AdLoadingError(object sender, AdDuplex.AdLoadingErrorEventArgs e)
        {
            ResetTimer(3);
        }

        #endregion

        #region Flashlight methods

        private void InitializeFlash(bool isswitching)
        {
            bool toVcFlash = true;

             if (flashlight != null)
             {
                 if (toVcFlash && flashlight is VCFlashlight)
                 {
                     if (flashlight.IsInitializing() || flashlight.IsInitialized())
                         return;
                 }

                 InitializeFlashStarted();
                 flashlight.DisposeFlash();
                 flashlight = null;
             }
             else
                InitializeFlashStarted();

             if (currentPlaying != null)
            {
                StopCurrentlyPlaying(true);
            }

            if (isswitching)
            {
                StatusBar.Text = "Light is being INITIALIZED...";
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    if (toVcFlash)
                        Thread.Sleep(2500);
                    else
                        Thread.Sleep(1000);
                    Dispatcher.BeginInvoke(this.InitializeFlashImpl);
                });
            }
            else
                InitializeFlashImpl();
        }

        private void InitializeFlashStarted()
        {
            AdjustFlashlightImages(true);
            progressBar.Visibility = System.Windows.Visibility.Visible;
            progressBar.IsIndeterminate = true;
        }


        private void InitializeFlashImpl()
        {
            StatusBar.Text = "Light is being INITIALIZED...";
            flashlight = new VCFlashlight(LayoutRoot, false);
            flashlight.Initialized += Flashlight_Initialized;
            flashlight.StateChanged += flashlight_StateChanged;
            flashlight.ButtonPressed += flashlight_ButtonPressed;

            
            // Attempt to initialize flashlight.
            if(!flashlight.Initialize())
                InitializeFlashFinished(false, IFlashlight.LastErrorMsg);
        }

        private void InitializeFlashFinished(bool result, string msg)
        {
            progressBar.Visibility = System.Windows.Visibility.Collapsed;
            progressBar.IsIndeterminate = false;
            if (string.IsNullOrEmpty(msg))
                StatusBar.Text = "Light is " + (flashlight != null && flashlight.IsLightOn() ? "ON" : "OFF");
            else
                StatusBar.Text = msg;
            AdjustFlashlightImages(false);
        }

        private void Flashlight_Initialized(object sender, FlashlightArgs e)
        {
            base.Dispatcher.BeginInvoke(() => InitializeFlashFinished(true, null));
            if (restartRecording || forceStartRecording)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    FrameworkDispatcher.Update();
                    if (canPause || MediaPlayer.State != MediaState.Playing)
                    {
                        TryTurnOnLight(true);
                    }
                    else
                    {
                        canPause = MessageBox.Show("Starting the call recorder will pause the music. Are you ok with that?", "Question", MessageBoxButton.OKCancel) == MessageBoxResult.OK;
                        if (canPause)
                            TryTurnOnLight(true);
                    }
                });
            }

            isFirstRun = false;
        }


        private void flashlight_ButtonPressed(object sender, EventArgs e)
        {
            if (Project.Common.Settings.GetValue<bool>(CameraButtonKey, true))
                base.Dispatcher.BeginInvoke(() => OnOffImage_MouseLeftButtonUp(sender, null));
        }

        private void flashlight_StateChanged(object sender, FlashlightArgs e)
        {
            PhoneApplicationService.Current.UserIdleDetectionMode = e.IsRecording
                ? IdleDetectionMode.Disabled
                : IdleDetectionMode.Enabled;
            
            // Must invoke this on the UI thread
            base.Dispatcher.BeginInvoke(() => 
            {
                if (e.IsRecording)
                {
                    StatusBar.Text = "Light is ON";
                    
                    OnOffImage.Source = onImage;
                    // saving the time
                    startTime = DateTime.Now;
                    RecordBar.Text = "通话录音中...";
                }
                else
                {
                    StatusBar.Text = "Light is OFF";
                    // check if it has recording in process
                    if (!string.IsNullOrEmpty(e.VideoFilePath))
                    {
                        RecordBar.Text = "正在处理...请稍候...";
                        progressBar.Visibility = Visibility.Visible;
                        progressBar.IsIndeterminate = true;
                        OnOffImage.Source = midImage;
                        Recording ri = new Recording(e.VideoFilePath, startTime, DateTime.Now);
                        ri.SaveToFile();
                        // this run on a different thread to speed up processing
                        ThreadPool.QueueUserWorkItem(ProcessRecordings, ri);
                    }
                    else
                    {
                        OnOffImage.Source = offImage;
                        RecordBar.Text = "Press microphone icon to record...";
                    }
                }

                if (!uiFullyLoaded)
                {
                    uiFullyLoaded = true;
                    LoadUIComponents();
                }
            });
        }


        private void ProcessRecordings(object recordingobj)
        {

            Recording recording = recordingobj as Recording;
            if (recording != null)
            {
                recording.ProcessRecording();
                recording.SaveToFile();
                Dispatcher.BeginInvoke(() =>
                {
                    App.ViewModel.addRecording(recording);
                    RecordingStatistic.Text = GetFormatedStats(App.ViewModel.Items, favoritiesfilter);
                    progressBar.IsIndeterminate = false;
                    progressBar.Visibility = Visibility.Collapsed;
                    OnOffImage.Source = offImage;
                    RecordBar.Text = "通话录音！时间: " + recording.SpaceTime.FormattedTime;
                });
            }
            else
            {
                Recording[] denums = new Recording[App.ViewModel.Items.Count];
                App.ViewModel.Items.CopyTo(denums, 0);
                foreach (Recording ri in denums)
                {
                    if (!ri.IsProcessed)
                    {
                        ri.ProcessRecording();
                        ri.SaveToFile();
                        base.Dispatcher.BeginInvoke(ri.UpdateUI);
                    }
                }
                Dispatcher.BeginInvoke(() =>
                {
                    RecordingStatistic.Text = GetFormatedStats(App.ViewModel.Items, favoritiesfilter);
                    App.ViewModel.UpdateUI();
                });
            }
            GC.Collect();
        }

        private void LoadUIComponents()
        {
            Project.Common.Settings.PerformCheck(PubCenterAdControl, ApplicationBar);

            bool CameraButton = Project.Common.Settings.GetValue<bool>(CameraButtonKey, true);
            bool ConfirmDelete = Project.Common.Settings.GetValue<bool>(ConfirmDeleteKey, true);
            RecordingStatistic.Text = GetFormatedStats(App.ViewModel.Items, favoritiesfilter);

            // settings
            CameraToggleButton.IsChecked = CameraButton;
            CameraToggleButton.Checked += ToggleSwitch_FlashMethod_Checked;
            CameraToggleButton.Unchecked += ToggleSwitch_FlashMethod_Checked;
            AdjustToogleContent(CameraToggleButton, false);
            ConfirmDeleteToggleButton.IsChecked = ConfirmDelete;
            ConfirmDeleteToggleButton.Checked += ToggleSwitch_RunUnderLock_Checked;
            ConfirmDeleteToggleButton.Unchecked += ToggleSwitch_RunUnderLock_Checked;
            AdjustToogleContent(ConfirmDeleteToggleButton, false);
            
            if (Project.Common.Settings.IsShowAds == false)
            {
                hideSettingsAnimation.To -= 8;
                showSettingsAnimation.To -= 4;
                SettingsMainGrid.RowDefinitions[2].Height = new GridLength(0);
                Ok.Margin = new Thickness(0, Ok.Margin.Top - 3, 0, 0);
            }

        }

        #endregion

        #region Event handlers

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            bool ret = false;
            if (settingsOpen)
            {
                HideSettingsStoryboard.Begin();
                settingsOpen = false;
                ret = true;
            }
            else if (playPanelOpen)
            {
                ret = true;
                Okp_Click(this.Okp, null);
            }
            else if (IsRecording())
            {
                var result = MessageBox.Show("Are you sure you want to exit? If you exit, recording will stop.", "Warning", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel)
                {
                    ret = true;
                }
            }
            e.Cancel = ret;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            StartUICheckThread();
            if (regularButtons.Count != 4)
            {
                foreach (IApplicationBarIconButton iabi in ApplicationBar.Buttons)
                {
                    regularButtons.Add(iabi);
                }
            }
            if (playbackButtons.Count != 4)
            {
                playbackButtons.Clear();
                ApplicationBarIconButton abib = new ApplicationBarIconButton(new Uri("/Images/appbar.start.png", UriKind.RelativeOrAbsolute)) { Text = "播放" };
                abib.Click += new EventHandler(playPauseApplicationBarButton_Click);
                playPauseButton = abib;
                playbackButtons.Add(abib);
                playbackButtons.Add(new ApplicationBarIconButton(new Uri("/Images/appbar.share2.png", UriKind.RelativeOrAbsolute)) { Text = "Skydrive" });
                playbackButtons.Last().Click += new EventHandler(shareApplicationBarButton_Click);
                playbackButtons.Add(new ApplicationBarIconButton(new Uri("/Images/appbar.phone.png", UriKind.RelativeOrAbsolute)) { Text = "添加电话" });
                playbackButtons.Last().Click += new EventHandler(phoneApplicationBarButton_Click);
                playbackButtons.Add(new ApplicationBarIconButton(new Uri("/Images/appbar.delete.png", UriKind.RelativeOrAbsolute)) { Text = "删除" });
                playbackButtons.Last().Click += new EventHandler(deleteApplicationBarButton_Click);
            }

            base.OnNavigatedTo(e);
        }

        private void deleteApplicationBarButton_Click(object sender, EventArgs e)
        {
            Recording ri = RecordingsListBox.SelectedItem as Recording;
            if (ri != null)
            {
                Button b = new Button();
                b.Tag = ri.Title;
                DeleteRecording_Click(b, null);
            }
            else
            {
                MessageBox.Show("首先,请选择要删除的录音.");
            }
        }

        private void phoneApplicationBarButton_Click(object sender, EventArgs e)
        {
            Recording ri = RecordingsListBox.SelectedItem as Recording;
            if (ri != null)
            {
                Button b = new Button();
                b.Tag = ri.Title;
                AddNumber_Click(b, null);
            }
            else
            {
                MessageBox.Show("首先,请选择要添加录音的编号.");
            }
        }

        private void shareApplicationBarButton_Click(object sender, EventArgs e)
        {
            Recording ri = RecordingsListBox.SelectedItem as Recording;
            if (ri != null)
            {
                Button b = new Button();
                b.Tag = ri.Title;
                ShareRecording_Click(b, null);
            }
            else
            {
                MessageBox.Show("首先,请选择要上载到 Skyd 的录音.");
            }

        }

        private void playPauseApplicationBarButton_Click(object sender, EventArgs e)
        {
            Recording ri = RecordingsListBox.SelectedItem as Recording;
            if (currentPlaying != null && playPanelOpen)
            {
                PlayPause_Click(sender, null);
            }
            else if (ri != null)
            {
                Button b = new Button();
                b.Tag = ri.Title;
                PlayPauseRecordingItem_Click(b, null);
            }
            else
            {
                MessageBox.Show("首先,请选择要播放的录音.");
            }
        }


        private void MainControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MainControl.SelectedIndex == 0)
            {
                ApplicationBar.Buttons.Clear();
                foreach (IApplicationBarIconButton iabi in regularButtons)
                {
                    ApplicationBar.Buttons.Add(iabi);
                }
            }
            else
            {
                ApplicationBar.Buttons.Clear();
                foreach (IApplicationBarIconButton iabi in playbackButtons)
                {
                    ApplicationBar.Buttons.Add(iabi);
                }
            }
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.IsNavigationInitiator)
                return;

            if (flashlight != null)
            {
                lastlighton = flashlight.IsLightOn();
                flashlight.DisposeFlash();
                flashlight = null;
            }
           base.OnNavigatedFrom(e);
           
        }


        private void TryTurnOffLight()
        {
            if (flashlight != null)
            {
                
                // Attempt to turn off the light 
                if (flashlight.TurnOff())
                    return;

                // if we couldn't turn off the light, just set the state back
                AdjustFlashlightImages(false);
            }
        }

        private void AdjustFlashlightImages(bool isOffForsure)
        {
            if (isOffForsure || !IsRecording())
            {
                OnOffImage.Source = offImage;
                StatusBar.Text = "Light is OFF";
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            }
            else
            {
                OnOffImage.Source = onImage;
                StatusBar.Text = "Light is ON";
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        private void TryTurnOnLight(bool realtrunon)
        {
            // Attempt to turn on the light 
            if (!realtrunon)
                return;

            if (flashlight != null)
            {
                if (flashlight.IsInitializing())
                {
                    forceStartRecording = true;
                    return;
                }

                if (flashlight.TurnOn())
                    // succesfully turn on the flashlight
                    OnOffImage.Source = onImage;
                else // couldn't turn on the flashlight
                {
                    AdjustFlashlightImages(false);

                    // try to initialize flash afterwards
                    flashlight.DisposeFlash();
                    flashlight = null;
                }
            }
            forceStartRecording = true;
            InitializeFlash(false);
        }
        #endregion

        private void OnOffImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (flashlight != null)
            {
                if (flashlight.IsInitializing() || progressBar.IsIndeterminate)
                    return;
                else if (IsRecording())
                    TryTurnOffLight();
                else
                {
                    FrameworkDispatcher.Update();
                    if (canPause || MediaPlayer.State != MediaState.Playing)
                    {
                        TryTurnOnLight(true);
                    }
                    else
                    {
                        canPause = MessageBox.Show("Starting the call recorder will pause the music. Are you ok with that?", "Question", MessageBoxButton.OKCancel) == MessageBoxResult.OK;
                        if(canPause)
                            TryTurnOnLight(true);
                    }
                }
            }
            else if(!progressBar.IsIndeterminate)
                TryTurnOnLight(true);
        }

        #region Application bar handlers
        private void ApplicationBarSendFeedback_Click(object sender, EventArgs e)
        {
            string body = "\n\n\n" + Project.Common.Settings.DeviceInfo;
            string subject = "Feedback about Call Recorder " + App.APP_VERSION;
            if (!string.IsNullOrEmpty(IFlashlight.LastErrorMsg))
            {
                NotificationBox.Show("Question", "Is call recorder working properly?",
                    new NotificationBoxCommand("Yes", () =>
                        {
                            Project.Common.Settings.SendEmail("support@apps.example", subject, body);
                        }),
                        new NotificationBoxCommand("No", () =>
                        {
                            body = string.Format("\n\n\n\nSome useful information about the last error.\nApp version: {0}\nDevice: {1}\nStatus message: {2}\nLast Error: {3}\n{4}", App.APP_VERSION, Project.Common.Settings.DeviceInfo, StatusBar.Text, IFlashlight.LastErrorMsg, IFlashlight.LastExceptionStackTr);
                            Project.Common.Settings.SendEmail("support@apps.example", subject, body);
                        })
                    );
            }
            else
                Project.Common.Settings.SendEmail("support@apps.example", subject, body);
        }

        private void ApplicationBarRateApplication_Click(object sender, EventArgs e)
        {
            Project.Common.Settings.RateClicked();
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
            //Show the Marketplace review Task
            try
            {
                marketplaceReviewTask.Show();
            }
            catch (Exception ex)
            {
            }
        }

        private void ApplicationBarRemoveAds_Click(object sender, EventArgs e)
        {
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
            marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
            marketplaceDetailTask.ContentIdentifier = "YOUR_MARKETPLACE_APP_ID";
            try
            {
                marketplaceDetailTask.Show();
            }
            catch (Exception ex)
            {
            }
        }

        private void ToggleSwitch_OnStart_CheckChanged(object sender, System.Windows.RoutedEventArgs e)
        {

            ToggleSwitch ts = sender as ToggleSwitch;

            if (ts != null)
            {
                AdjustToogleContent(ts, true);
            }
        }

        private void ToggleSwitch_FlashMethod_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            ToggleSwitch ts = sender as ToggleSwitch;

            if (ts != null)
            {
                AdjustToogleContent(ts, true);
            }
        }

        private void ToggleSwitch_AskExit_Checked(object sender, RoutedEventArgs e)
        {

            ToggleSwitch ts = sender as ToggleSwitch;

            if (ts != null)
            {
                AdjustToogleContent(ts, true);
            }
        }

        private void ToggleSwitch_RunUnderLock_Checked(object sender, RoutedEventArgs e)
        {

            ToggleSwitch ts = sender as ToggleSwitch;

            if (ts != null)
            {
                AdjustToogleContent(ts, true);
            }
        }

        private void AdjustToogleContent(ToggleSwitch ts, bool save)
        {
            bool ch = ts.IsChecked.Value;
            if (ts == CameraToggleButton)
            {
                if (save)
                    Project.Common.Settings.SetValue<bool>(CameraButtonKey, ch);
                ts.Header = "相机按钮来切换:  " + (ch ? "打开" : "关闭");
                ts.Content = ch ? 
                    "使用相机按钮控制启动/停止录制." :
                    "不使用相机按钮控制启动/停止录制.";
            }
            else if (ts == ConfirmDeleteToggleButton)
            {
                if (save)
                    Project.Common.Settings.SetValue<bool>(ConfirmDeleteKey, ch);
                ts.Header = "确认删除:  " + (ch ? "打开" : "关闭");
                ts.Content = ch ? 
                    "将会提示你确认删除录音." : 
                    "将不会提示你确认删除录音.";
            }
        }
        public void ReInitializeFlash()
        {
            if (this.flashlight != null)
                this.flashlight.DisposeFlash();
            this.flashlight = null;
            InitializeFlash(true);
        }

        public void ReInitializeFlashUnderLock()
        {
            if (this.flashlight != null)
                this.flashlight.DisposeFlash();
            forceStartRecording = true;
            this.flashlight = null;
            InitializeFlash(false);
        }

        public void SetDontTurnItOn()
        {
            lastlighton = IsRecording();
            if (Project.Common.Settings.GetValue<bool>(RunUnderLockKey, true))
                restartRecording = !lastlighton;
            else
                restartRecording = true;
        }

        public bool IsRecording()
        {
            return flashlight != null && (flashlight.IsLightOn() || flashlight.IsSosMode());
        }

        #region Settings
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (settingsOpen && !Project.Common.Settings.IsShowAds)
            {
                HideSettingsStoryboard.Begin();
                settingsOpen = false;
            }
            else
            {
                ShowSettingsStoryboard.Begin();
                settingsOpen = true;
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            HideSettingsStoryboard.Begin();
            settingsOpen = false;
        }
        #endregion

        private void ApplicationBarIconOnOffButton_Click(object sender, EventArgs e)
        {
            OnOffImage_MouseLeftButtonUp(null, null);
        }

        private void adControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Project.Common.Settings.AdClicked();
        }

        private void ApplicationBarShare_Click(object sender, EventArgs e)
        {
            ShareLinkTask slt = new ShareLinkTask();
            slt.Message = "Check out the app " + Project.Common.Settings.ApplicationTitle + " for WP7";
            var houseApp = Project.Common.Settings.getHouseApp(Project.Common.Settings.ApplicationTitle);
            slt.LinkUri = new Uri(@"http://windowsphone.com/s?appid=" + houseApp.AppId);
            try
            {
                slt.Show();
            }
            catch (Exception ex)
            {
            }
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            WebBrowserTask wbt = new WebBrowserTask();
            wbt.Uri = new Uri("http://social.example/callrecorder");
            try
            {
                wbt.Show();
            }
            catch (Exception ex)
            {
            }
        }

        private void ApplicationBarAboutApplication_Click(object sender, EventArgs e)
        {
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
            marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
            var v = Project.Common.Settings.getHouseApp(Project.Common.Settings.ApplicationTitle);
            marketplaceDetailTask.ContentIdentifier = v.AppId;
            try
            {
                marketplaceDetailTask.Show();
            }
            catch (Exception ex)
            {
            }
        }

        private void ApplicationBarSettings_Click(object sender, EventArgs e)
        {
            TextBlock_MouseLeftButtonUp(sender, null);
        }

        #endregion

        public void OnReturnBack()
        {
            if (flashlight != null)
                TryTurnOnLight(lastlighton);
            else
            {
                InitializeFlash(false);
            }
        }

      
        private void ApplicationBar_Pin_Click(object sender, EventArgs e)
        {
            try
            {
                StandardTileData std = new StandardTileData();
                Uri stdUri = new Uri("/MainPage.xaml", UriKind.Relative);
                std.BackgroundImage = new Uri("Background.png", UriKind.Relative);
                std.Title = Project.Common.Settings.ApplicationTitle;
                ShellTile.Create(stdUri, std);
            }
            catch (Exception ex)
            { }
        }

        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // need to rerender UI a bit
            bool change = false;
            if ((e.Orientation & PageOrientation.Landscape) == PageOrientation.Landscape)
            {
                ContentGrid.Margin = new Thickness(0, -20, 0, 0);
                showSettingsAnimation2.To = -40;
                if ((lastOrientation & PageOrientation.Landscape) != PageOrientation.Landscape)
                    SkydriveLogin.Margin = new Thickness(0, SkydriveLogin.Margin.Top - 220, 0, 0);
            }
            else
            {
                ContentGrid.Margin = new Thickness(0, 0, 0, 0);
                showSettingsAnimation2.To = -50;
                if ((lastOrientation & PageOrientation.Portrait) != PageOrientation.Portrait)
                    SkydriveLogin.Margin = new Thickness(0, SkydriveLogin.Margin.Top + 220, 0, 0);
            }
            // this is how you can programmatically trigger an animation
            // trigger animation
            PageOrientation po = e.Orientation;
            var rot = new RotateTransition();
            switch (po)
            {
                case PageOrientation.LandscapeLeft:
                    if (lastOrientation == PageOrientation.LandscapeRight)
                        rot.Mode = RotateTransitionMode.In180Clockwise;
                    else
                        rot.Mode = RotateTransitionMode.In90Counterclockwise;
                    break;
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:
                    if (lastOrientation == PageOrientation.PortraitUp)
                        rot.Mode = RotateTransitionMode.In90Clockwise;
                    else
                        rot.Mode = RotateTransitionMode.In180Counterclockwise;
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                    if (lastOrientation == PageOrientation.LandscapeLeft)
                        rot.Mode = RotateTransitionMode.In90Clockwise;
                    else
                        rot.Mode = RotateTransitionMode.In90Counterclockwise;
                    break;
                default:
                    break;
            }
            var transition = rot.GetTransition(this);
            transition.Completed += (s, args) => transition.Stop();
            transition.Begin();
            lastOrientation = po;
        }


        private void StartUICheckThread()
        {
            if (!uiFullyLoaded)
            {
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    Thread.Sleep(2000);
                    if (!uiFullyLoaded)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            if (!uiFullyLoaded)
                            {
                                uiFullyLoaded = true;
                                LoadUIComponents();
                            }
                        });
                    }
                });
            }

            ThreadPool.QueueUserWorkItem((state) =>
            {
                Thread.Sleep(3000);
                ProcessRecordings(null);
            });
        }

        #region Playback
        private void PlayPause_Click(object sender, RoutedEventArgs e)
        {
            if (currentPlaying != null && playPanelOpen)
            {
                if (playbackMedia.CurrentState == MediaElementState.Playing)
                {
                    playbackMedia.Pause();
                }
                else
                {
                    playbackMedia.Play();
                }
            }
        }

        private void Okp_Click(object sender, RoutedEventArgs e)
        {
            HidePlayPageStoryboard.Begin();
            playPanelOpen = false;
            StopCurrentlyPlaying(false);
        }

        private void StopCurrentlyPlaying(bool clear)
        {
            if (currentPlaying != null)
            {
                currentPlaying.IsPlaying = false;
                playbackMedia.Stop();
                playbackMedia.SetSource(Recording.GetDummyStream());
                if (clear)
                {
                    playingProgressBar.Value = 0;
                    currentPlaying = null;
                }

            }

        }

        private void playbackImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.playbackMedia.CurrentState == MediaElementState.Playing || this.playbackMedia.CurrentState == MediaElementState.Paused)
            {
                var pt = e.GetPosition(this.playbackImage);
                var pos = pt.X/this.playbackImage.ActualWidth;
                var n = (int)(pos * 100);
                playingProgressBar.Value = n;
                playbackMedia.Position = TimeSpan.FromMilliseconds(pos * playbackMedia.NaturalDuration.TimeSpan.TotalMilliseconds);
            }
        }
        #endregion
        private void RecordingsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (Recording ri in e.AddedItems)
            {
                ri.IsSelected = true;
            }
            foreach (Recording ri in e.RemovedItems)
            {
                ri.IsSelected = false;
            }
        }

        private Recording FindRecording(string title)
        {
            Recording ret = null;
            foreach (Recording ri in RecordingsListBox.Items)
            {
                if (ri.Title.Equals(title))
                {
                    ret = ri;
                    break;
                }
            }
            return ret;
        }

        private void PlayPauseRecordingItem_Click(object sender, RoutedEventArgs e)
        {
            Recording ri = FindRecording((sender as Button).Tag.ToString());
            if (ri != null)
            {
                if (ri == currentPlaying)
                {
                    if (playbackMedia.CurrentState == MediaElementState.Playing)
                    { 
                        playbackMedia.Pause();
                    }
                    else if (playbackMedia.CurrentState == MediaElementState.Closed)
                    {
                        PlaySelected(ri);
                    }
                    else
                    {
                        playbackMedia.Play();
                        ShowPlayPageStoryboard.Begin();
                        playPanelOpen = true;
                    }
                }
                else
                {
                    PlaySelected(ri);
                }
            }
        }

        void playbackMedia_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            var mediae = sender as MediaElement;
            if (mediae.CurrentState != MediaElementState.Playing)
            {
                if (currentPlaying != null)
                    currentPlaying.IsPlaying = false;
                if (progresTimer != null)
                {
                    progresTimer.Dispose();
                    progresTimer = null;
                }
                this.Dispatcher.BeginInvoke(() =>
                    {
                        PlPs.Content = "Play";
                        PlPs.ImageSource = new BitmapImage(new Uri("/Images/appbar.start.png", UriKind.RelativeOrAbsolute));
                        playPauseButton.Text = "Play";
                        playPauseButton.IconUri = new Uri("/Images/appbar.start.png", UriKind.RelativeOrAbsolute);
                        if (playbackMedia.Position == TimeSpan.Zero)
                            playingProgressBar.Value = 100;
                        else
                            playingProgressBar.Value =
                                100 * playbackMedia.Position.TotalMilliseconds /
                                playbackMedia.NaturalDuration.TimeSpan.TotalMilliseconds;
                    });
                return;
            }
            if (currentPlaying != null)
                currentPlaying.IsPlaying = true;
            if (resumePlaying)
            {
                // set 
                resumePlaying = false;
                playbackMedia.Position = resumePosition;
                if (pauseOnResume)
                {
                    pauseOnResume = false;
                    mediae.Pause();
                }
            }
            if(progresTimer == null)
                progresTimer = new Timer(progressPlay, null, 0, 100);
            this.Dispatcher.BeginInvoke(() =>
                {
                    PlPs.Content = "Pause";
                    PlPs.ImageSource = new BitmapImage(new Uri("/Images/appbar.stop.png", UriKind.RelativeOrAbsolute));
                    playPauseButton.Text = "Pause";
                    playPauseButton.IconUri = new Uri("/Images/appbar.stop.png", UriKind.RelativeOrAbsolute);
                });
        }

        private void progressPlay(object state)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                AdjustMarkerPos(0);
            });
        }

        private void AdjustMarkerPos(int adjust)
        {
            if (currentPlaying == null)
                return;
            var n = 100 * playbackMedia.Position.TotalMilliseconds / playbackMedia.NaturalDuration.TimeSpan.TotalMilliseconds;
            if (!double.IsNaN(n))
            {
                playingProgressBar.Value = n;
                MarkerStatus.Text = playbackMedia.Position.ToString(@"mm\:ss") + " of " + playbackMedia.NaturalDuration.TimeSpan.ToString(@"mm\:ss") + " @ " + (currentPlaying.CallStartTime + playbackMedia.Position).ToShortTimeString();
            }
        }

        private void PlaySelected(Recording ri)
        {
            if (currentPlaying != null)
            {
                StopCurrentlyPlaying(true);
            }
            if (flashlight != null)
            {
                flashlight.DisposeFlash();
                flashlight = null;
            }
            if (ri.SpaceTime.Time > TimeSpan.Zero)
            {
                var st = ri.GetStreamForRead();
                if (st != null)
                {
                    try
                    {
                        playbackMedia.SetSource(st);
                        playbackMedia.Volume = VolumeSlider.Value <= 0.8 ? 0.8 : VolumeSlider.Value;
                        currentPlaying = ri;
                        playbackMedia.Play();
                        ShowPlayPageStoryboard.Begin();
                        playPanelOpen = true;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        private void FavoriteRecording_Click(object sender, RoutedEventArgs e)
        {
            Recording ri = FindRecording((sender as Button).Tag.ToString());
            if (ri != null)
            {
                ri.IsFavorite = !ri.IsFavorite;
                ri.SaveToFile();
            }
            App.ViewModel.UpdateUI();
            RecordingStatistic.Text = GetFormatedStats(App.ViewModel.Items, favoritiesfilter);
        }

        private void AddNumber_Click(object sender, RoutedEventArgs e)
        {
            Recording ri = FindRecording((sender as Button).Tag.ToString());
            if (ri != null)
            {
                phoneNumberRecording = ri;
                PhoneNumberChooserTask pnct = new PhoneNumberChooserTask();
                pnct.Completed += new EventHandler<PhoneNumberResult>(pnct_Completed);
                try
                {
                    pnct.Show();
                }
                catch (Exception ex)
                {
                }
            }
        }

        void pnct_Completed(object sender, PhoneNumberResult e)
        {
            if (phoneNumberRecording != null && e.TaskResult == TaskResult.OK)
            {
                phoneNumberRecording.CallName = e.DisplayName;
                phoneNumberRecording.CallNumber = e.PhoneNumber;
                phoneNumberRecording.SaveToFile();
            }
        }

        private static string GetFormatedStats(Collection<Recording> items, bool fav)
        {
            int cnt = 0;
            long space = 0;
            TimeSpan time = TimeSpan.Zero;
            foreach (Recording ri in items)
            {
                cnt++;
                space += ri.SpaceTime.Space;
                time += ri.SpaceTime.Time;
            }
            if (cnt == 0)
                return "No " + (fav ? "favorite " : "") + "recordings.";
            return string.Format("{0} {4}recording{1}, {2},  {3}", cnt, cnt == 1 ? "" : "s", SpaceTime.GetFormattedDuration(time), SpaceTime.GetFormattedFileSize(space), fav ? "favorite " : "");

        }

        private void DeleteRecording_Click(object sender, RoutedEventArgs e)
        {
            Recording ri = RecordingsListBox.SelectedItem as Recording;
            if (ri != null)
            {
                if (Project.Common.Settings.GetValue(ConfirmDeleteKey, true))
                {
                    MessageBoxResult result = MessageBox.Show("Are you sure you want delete the recording? This action is irreversible.", "Warning", MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.Cancel)
                        return;
                }
                DeleteRecordingImpl(ri);
            }
        }

        private void DeleteRecordingImpl(Recording recording)
        {
            // if deleted recording is playing stop it first.
            if (currentPlaying == recording)
            {
                lastlocation = -1;
                StopCurrentlyPlaying(true);
                HidePlayPageStoryboard.Begin();
            }
            else
            {
                // adjust last playing location if needed
                int deleteLocation = App.ViewModel.Items.IndexOf(recording);
                if (deleteLocation <= lastlocation)
                {
                    lastlocation--;
                }
            }

            App.ViewModel.deleRecording(recording);
            recording.Delete();
            RecordingStatistic.Text = GetFormatedStats(App.ViewModel.Items, favoritiesfilter);
        }

        private void SkydriveLogin_SessionChanged(object sender, LiveConnectSessionChangedEventArgs e)
        {
            if (e.Session != null && e.Status == LiveConnectSessionStatus.Connected)
            {
                session = e.Session;
                client = new LiveConnectClient(session);
                client.GetCompleted += new EventHandler<LiveOperationCompletedEventArgs>(client_GetCompleted);
                client.UploadProgressChanged += new EventHandler<LiveUploadProgressChangedEventArgs>(client_UploadProgressChanged);
                client.UploadCompleted += new EventHandler<LiveOperationCompletedEventArgs>(client_UploadCompleted);
                // See if folder ID is there, but we don't really know since this might take a while.
                client.GetAsync("me/skydrive/files?filter=folders");
                MessageBox.Show("You can start uploading your recordings to Skydrive.");
            }
            else
            {
                session = null;
                client = null;
                if(uiFullyLoaded)
                    MessageBox.Show("There is a problem with Skydrive sign in process. Please try again. " + (e.Error != null ? e.Error.Message : ""));
            }
        }

        private void client_UploadProgressChanged(object sender, LiveUploadProgressChangedEventArgs e)
        {
            skydriveProgressBar.Value = e.ProgressPercentage;
            if (e.ProgressPercentage == 0)
                skydriveProgressBar.IsIndeterminate = true;
            else
                skydriveProgressBar.IsIndeterminate = false;
        }

        void client_GetCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                IDictionary<string, object> result = e.Result;
                List<object> data = (List<object>)result["data"];
                foreach (object s in data)
                {
                    var d = (IDictionary<string, object>)s;
                    if (d["name"].ToString() == skyDriveFolderName)
                    {
                        skyDriveFolderID = d["id"].ToString();
                        break;
                    }
                }
                // meaning we cannot find the folder, create it.
                if (string.IsNullOrEmpty(skyDriveFolderID))
                {
                    IDictionary<string, object> par = new Dictionary<string, object>();
                    par.Add("name", skyDriveFolderName);
                    client.PostCompleted += new EventHandler<LiveOperationCompletedEventArgs>(CreateFolder_Completed);
                    client.PostAsync("me/skydrive", par);
                }
            }
        }

        private void CreateFolder_Completed(object sender, LiveOperationCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                IDictionary<string, object> result = e.Result;
                skyDriveFolderID = result["id"].ToString();
            }
        }

        void client_UploadCompleted(object sender, LiveOperationCompletedEventArgs e)
        {
            skydriveProgressBar.Value = 0;
            skydriveProgressBar.Visibility = Visibility.Collapsed;
            SkydriveLogin.Margin = new Thickness(0, SkydriveLogin.Margin.Top + 33, 0, 0);
            skydriveProgressOverlay.Hide();
            Interlocked.Exchange(ref uploadInProgress, 0);
            IsolatedStorageFileStream stream = e.UserState as IsolatedStorageFileStream;
            if (stream != null)
                stream.Close();
            if (e.Cancelled || e.Error != null)
            {
                MessageBox.Show("Skydrive upload has failed. Please try again. " + (e.Error != null ? e.Error.Message : ""));
            }
            else
            {
                MessageBox.Show("Recording uploaded to Skydrive...");
            }
        }

        private void ShareRecording_Click(object sender, RoutedEventArgs e)
        {
            if (session == null || client == null)
            {
                MessageBox.Show("Please sign in to Skydrive first.");
                return;
            }
            Recording ri = FindRecording((sender as Button).Tag.ToString());
            if (ri != null)
            {
                // update the UI first.
                if (Interlocked.CompareExchange(ref uploadInProgress, 1, 0) != 0)
                    return;
                if (!ri.IsProcessed)
                {
                    skydriveProgressBar.Value = 0;
                    skydriveProgressBar.IsIndeterminate = true;
                    skydriveProgressBar.Visibility = Visibility.Visible;
                    skydriveProgressBarText.Text = "上传前的处理。请稍候...";
                    SkydriveLogin.Margin = new Thickness(0, SkydriveLogin.Margin.Top - 33, 0, 0);
                    skydriveProgressOverlay.Show();
                    ThreadPool.QueueUserWorkItem((state) =>
                    {
                        ri.ProcessRecording();
                        ri.SaveToFile();
                        // update the UI
                        Dispatcher.BeginInvoke(() =>
                        {
                            StartSkydriveUpload(ri);
                        });
                    });
                }
                else
                {
                    SkydriveLogin.Margin = new Thickness(0, SkydriveLogin.Margin.Top - 33, 0, 0);
                    StartSkydriveUpload(ri);
                }
            }
        }

        private void StartSkydriveUpload(Recording ri)
        {
            ri.UpdateUI();
            var st = ri.GetStreamForRead();
            if (st != null && client != null)
            {
                skydriveProgressBar.Value = 0;
                skydriveProgressBar.IsIndeterminate = false;
                skydriveProgressBar.Visibility = Visibility.Visible;
                skydriveProgressBarText.Text = "Uploading to Skydrive. Please wait...";
                client.UploadAsync(string.IsNullOrEmpty(skyDriveFolderID) ? "me/skydrive" : skyDriveFolderID, ri.GetSkydriveName(), true, st, st);
            }
            else
            {
                skydriveProgressBar.Value = 0;
                skydriveProgressBar.IsIndeterminate = false;
                skydriveProgressBar.Visibility = Visibility.Collapsed;
                skydriveProgressBarText.Text = "Error uploading to Skydrive. Please try again.";
                Interlocked.Exchange(ref uploadInProgress, 0);
            }
        }

        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (playbackMedia != null)
            {
                FrameworkDispatcher.Update();
                playbackMedia.Volume = VolumeSlider.Value <= 0.8 ? 0.8 : VolumeSlider.Value;
            }
        }

    }
}
