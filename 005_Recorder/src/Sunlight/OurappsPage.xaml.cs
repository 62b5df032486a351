/*
 * Builds a page that lists the other house apps as tappable tiles opening their store pages, and
 * rotates a banner between a pubCenter ad control and an AdDuplex fallback. The tiles are built
 * once, from the shared settings, in the constructor. One timer refreshes the pubCenter ad. Its
 * success and error handlers flip isAdPubcenter, swap which control is visible and reschedule the
 * timer. An AdDuplex load error brings the next refresh forward to three seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Project.Common;
using Microsoft.Phone.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Media.Animation;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Advertising;
using System.Threading;
using AdDuplex;

namespace Sunlight
{
    public partial class OurappsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Seconds between pubCenter refreshes, also used as the timer period.
        /// </summary>
        private const int adInterval = 33;
        bool loaded = false;
        private Timer adTimer;

        /// <summary>
        /// True while the pubCenter banner is the one shown, and false once AdDuplex has taken over
        /// after an error.
        /// </summary>
        private bool isAdPubcenter = true;

        public OurappsPage()
        {
            InitializeComponent();
            Project.Common.Settings.CheckTrialMode(this.PubCenterAdControl, this.ApplicationBar);
           
            if (!this.loaded)
            {
                this.loaded = true;
                this.LoadHouseApps();
            }
        }

        private void LoadHouseApps()
        {
            // i counts only the tiles actually placed, so skipped apps leave no gap in the grid.
            int i = 0;

            foreach (HouseApp houseApp in Project.Common.Settings.HouseApps.Values)
            {
                string appsName = Project.Common.Settings.ApplicationTitle;

                // Skips any app whose name appears in this app's own title, so the app doesn't
                // advertise itself.
                if(!appsName.Contains(houseApp.Name))
                {
                    HubTile image = new HubTile();
                    image.Message = houseApp.Message;
                    image.Title = houseApp.Name;
                    // Tag carries the app id that image_MouseLeftButtonUp reads back to open the
                    // store page.
                    image.Tag = houseApp.AppId;
                    image.Source = new BitmapImage(new Uri(houseApp.ImageUri, UriKind.Relative));
                    image.MouseLeftButtonUp += new MouseButtonEventHandler(image_MouseLeftButtonUp);
                    // Tiles fill two per row: i=0 adds a 200-pixel row and goes to row 0, column
                    // 1; i=1 goes to row 0, column 3; i=2 adds the next row and goes to row 1,
                    // column 1.
                    if (i % 2 == 0)
                    {
                        this.ContentPanel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(200) });
                    }
                    Grid.SetRow(image, i / 2);
                    Grid.SetColumn(image, i % 2 == 0 ? 1 : 3);
                    i++;
                    this.ContentPanel.Children.Add(image);
                }
            }
            this.SeeAll.Text += "\n\n";
        }

        private void title_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MarketplaceSearchTask mp = new MarketplaceSearchTask();
            mp.ContentType = MarketplaceContentType.Applications;
            mp.SearchTerms = "Dorrinor";
            // If the store search fails to open, the exception is dropped, so the tap simply does
            // nothing.
            try
            {
                mp.Show();
            }
            catch (Exception )
            {
            }
        }
        void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement image = sender as FrameworkElement;
            MarketplaceDetailTask mdt = new MarketplaceDetailTask();
            mdt.ContentType = MarketplaceContentType.Applications;
            // Casts the Tag set in LoadHouseApps back to the AppId string.
            mdt.ContentIdentifier = (string)image.Tag;
            try
            {
                mdt.Show();
            }
            catch (Exception )
            {
            }          
        }
        
        private void ResetTimer(int seconds)
        {
            // The timer is created on first use and only rescheduled after that. For example,
            // seconds=3 gives a first tick after 3000 ms, then one every 33000 ms.
            if (null != this.adTimer)
            {
                this.adTimer.Change(seconds  * 1000, OurappsPage.adInterval * 1000);
            }
            else
            {
                this.adTimer = new Timer(new TimerCallback(RefeshAd), null, (seconds * 1000), OurappsPage.adInterval * 1000);
            }
        }

        private void RefeshAd(object state)
        {
            // The timer calls back on a worker thread, so the refresh is marshalled to the UI
            // dispatcher.
            this.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    this.PubCenterAdControl.Refresh();
                }
                catch (Exception)
                {
                }
            });
        }

        private void adControl_AdRefreshed(object sender, EventArgs e)
        {
            // Switches back only when AdDuplex was showing, and the flag itself is changed inside
            // the dispatched action.
            if (!this.isAdPubcenter)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.isAdPubcenter = true;
                    this.AdDuplexControl.Visibility = System.Windows.Visibility.Collapsed;
                    this.ShowAdsStoryboard.Begin();
                });
            }

            this.ResetTimer(OurappsPage.adInterval);
        }

        private void adControl_ErrorOccurred(object sender, AdErrorEventArgs e)
        {
            if (this.isAdPubcenter)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.isAdPubcenter = false;
                    this.AdDuplexControl.Visibility = System.Windows.Visibility.Visible;
                    this.HideAdsStoryboard.Begin();
                });
            }

            this.ResetTimer(OurappsPage.adInterval);
        }

        private void adControl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Project.Common.Settings.AdClicked();
        }

        private void AdDuplexControl_AdLoadingError(object sender, AdDuplex.AdLoadingErrorEventArgs e)
        {
            // Retries pubCenter after 3 seconds instead of the usual 33.
            this.ResetTimer(3);
        }
    }
}
