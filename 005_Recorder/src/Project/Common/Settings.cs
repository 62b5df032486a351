/*
 * Persists app settings and launch counters in isolated-storage application settings, and uses
 * them in PerformCheck to decide once per process whether to show a review prompt or an ad-support
 * prompt. The same static class also lists other apps for in-app promotion and reports device,
 * storage and licence details. It reads the app title from the manifest, which decides whether ads
 * show. Errors are appended to a text file by ReportException and offered as an email on the next
 * launch by CheckForPreviousException. Nearly every member catches its own exceptions and falls
 * back to a default value, so callers never see a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;

namespace Project.Common
{
    public class Settings
	{
		/// <summary>
		/// Storage keys used by PerformCheck and the prompt callbacks. The rating and ad message
		/// keys are tested only for presence, never for their stored value.
		/// </summary>
		const string NumberOfAppLaunchesKey = "Rating_numAppLaunches_New";
		const string RatingNumberNextPromptKey = "Rating_numNextRatingPrompt_New";
		const string AdNumberNextPromptKey = "Rating_numNextAdPrompt_New";
		const string RatingMsgPromptKey = "Rating_MsgPrompt_New";
		const string AdMsgPromptKey = "Ad_MsgPrompt_New";
		const string AdlastClickedKey = "Adlast_Clicked_New";

		/// <summary>
		/// Launch counts: the first review prompt comes at launch 5 and the first ad prompt 15
		/// launches after the last recorded click. MAX_PROMT_INTERVAL caps how far the next prompt
		/// can move ahead.
		/// </summary>
		const int PROMT_INTERVAL = 5;
		const int MAX_PROMT_INTERVAL = 50;
		const int AD_PROMT_INTERVAL = 15;

		/// <summary>
		/// Every read and write below goes through this one shared settings dictionary.
		/// </summary>
		static System.IO.IsolatedStorage.IsolatedStorageSettings myIsolatedSettings = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;
		/// <summary>
		/// Set on the first PerformCheck call, so later calls in the same process do nothing.
		/// </summary>
		public static bool checkPerformed = false;

        private static Random random = new Random();
        /// <summary>
        /// Upper bound passed to random.Next, so getRandomHouseAd draws keys 0 through 6.
        /// </summary>
        private static int maxFrees = 7;

        /// <summary>
        /// Keys are consecutive from 0 because getRandomHouseAd indexes this dictionary directly by
        /// a random number.
        /// </summary>
        private static Dictionary<int, HouseApp> freeApps = new Dictionary<int, HouseApp>()
        {
            {0, new HouseApp("Flashlight-X","Don't stay in the dark! Get the real LED flashlight.","2638b778-5eab-45f1-a511-a08e1dbde751","/Images/AppIcons/FlashlightX.png",true)},
            {1, new HouseApp("Emoti","Type emoticons in your messages.","b3cc9c0e-3413-4255-ae61-4a13b1256973","/Images/AppIcons/Emoti.png",true)},
            {2, new HouseApp("Sleep Recorder","Do you talk in your sleep?","923294e1-59b6-40e0-86d9-21ba6c503230","/Images/AppIcons/SleepRecorder.png",true)},
            {3, new HouseApp("Colorify","Have fun with pictures!","2e11ef9c-deb8-424f-9a66-11cb43abfe81","/Images/AppIcons/Colorify.png",true)},
            {4, new HouseApp("Detective","Play detective by recording sounds around you.","b979bf02-0456-4810-ae0c-22c15478b220","/Images/AppIcons/Detective.png",true)},
            {5, new HouseApp("Sunlight","Meet the next generation flashlight.","51770774-305d-42c0-a40c-9e938da69a1e","/Images/AppIcons/Sunlight.png",true)},
            {6, new HouseApp("Red Alert","Get notified every hour.","2e261f43-89d8-4867-bade-f71e04cd64a4","/Images/AppIcons/RedAlert.png",true)},
            {7, new HouseApp("Call Recorder","Record your calls.","0ae54c27-41f6-43eb-8b91-61a7f95e01a3","/Images/AppIcons/RedAlert.png",true)}
        };
        private static Dictionary<int, HouseApp> paidApps = new Dictionary<int, HouseApp>()
        {
            {0, new HouseApp("Flashlight-X Pro","","857f5e58-6704-4f82-bbcf-2c4bf796e70b","/Images/AppIcons/FlashlightX.png",false)},
            {1, new HouseApp("Emoti Pro","","24d40f88-42e2-4257-9099-76a6ed5481f2","/Images/AppIcons/Emoti.png",false)},
            {2, new HouseApp("Sleep Recorder Pro","","d8fd11fb-7256-4de7-93f5-eb78ec6e8786","/Images/AppIcons/SleepRecorder.png",false)},
            {3, new HouseApp("Colorify Pro","","a1f0d36e-1199-4258-b2e4-79bc0d489ca5","/Images/AppIcons/Colorify.png",false)},
            {4, new HouseApp("Detective Pro","","0b456f9c-e275-4fef-b148-853ef4cd3ce5","/Images/AppIcons/Detective.png",false)},
            {5, new HouseApp("Sunlight Pro","","6a6d6307-1e5c-4faa-8066-7e60ddf3921e","/Images/AppIcons/Sunlight.png",false)},
            {6, new HouseApp("Red Alert Pro","","1cac04b3-4f8d-46ee-adf7-b80cb65b61e0","/Images/AppIcons/RedAlert.png",false)},
            {7, new HouseApp("Call Recorder Pro","Record your calls.","7f16d4e8-c64f-441b-8aa6-008675d213b4","/Images/AppIcons/RedAlert.png",false)}
        };

		/// <summary>
		/// Exposes only the free list; paid entries are reachable by name through getHouseApp.
		/// </summary>
		public static System.Collections.Generic.Dictionary<int, HouseApp> HouseApps
		{
			get
			{
				return freeApps;
			}
		}

        /// <summary>
        /// Redraws until the chosen entry's name does not appear in the current application title,
        /// so the running app never promotes itself. The loop ends only when at least one entry in
        /// range passes that test.
        /// </summary>
        public static HouseApp getRandomHouseAd()
        {
            int index;
            HouseApp app;
            do
            {
                index = random.Next(maxFrees);
                app = freeApps[index];
            } while (ApplicationTitle.Contains(app.Name));
            
            return app;
        }

        /// <summary>
        /// Searches free entries before paid ones with an exact, case-sensitive name match, and
        /// returns null when neither list has the name.
        /// </summary>
        public static HouseApp getHouseApp(string name)
        {
            foreach (HouseApp app in freeApps.Values)
            {
                if (app.Name.Equals(name))
                    return app;
            }
            foreach (HouseApp app in paidApps.Values)
            {
                if (app.Name.Equals(name))
                    return app;
            }
            return null;
        }

		public static long AvailableSpace
		{
			get
			{
				try
				{
					using (var store = IsolatedStorageFile.GetUserStoreForApplication())
					{
						// Integer division truncates to whole mebibytes, so 5,500,000 free bytes
						// report as 5. A failure to open the store gives -1 instead.
						return store.AvailableFreeSpace / (1024 * 1024);
					}
				}
				catch (Exception)
				{
					return -1;
				}
			}
		}

		public static bool IsUnsportedHtcPhone
		{
			get
			{
				try
				{
					string manufacturer = Microsoft.Phone.Info.DeviceStatus.DeviceManufacturer.ToLower();
					string model = Microsoft.Phone.Info.DeviceStatus.DeviceName.ToLower();

					// Both the manufacturer and the model are lower-cased first, so the matches
					// ignore case. Any failure reading the device properties counts as not
					// matched.
					return manufacturer.Contains("htc") && (model.Contains("mozart") || model.Contains("t8697") || model.Contains("t8698") || model.Contains("t8699"));
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		public static string DeviceInfo
		{
			get
			{
				try
				{
					// One line combining the manufacturer, device name, hardware and firmware
					// versions, free space in MiB and the HTC flag. The error report email
					// includes it.
					return String.Format("{0} {1}, HW:{2}, FW:{3}, SP: {4} MZ: {5}", Microsoft.Phone.Info.DeviceStatus.DeviceManufacturer, Microsoft.Phone.Info.DeviceStatus.DeviceName, Microsoft.Phone.Info.DeviceStatus.DeviceHardwareVersion, Microsoft.Phone.Info.DeviceStatus.DeviceFirmwareVersion, AvailableSpace, IsUnsportedHtcPhone);
				}
				catch (Exception)
				{
					return String.Empty;
				}
			}
		}

		/// <summary>
		/// Removes a key and saves at once. It returns the result of Remove, which is false when
		/// the key was absent.
		/// </summary>
		public static bool Delete(string key)
		{
			if (myIsolatedSettings.Contains(key))
			{
				myIsolatedSettings[key] = null;//workaround
			}

			var retVal = myIsolatedSettings.Remove(key);
			myIsolatedSettings.Save();

			return retVal;
		}

		/// <summary>
		/// The return value tells whether a stored value was found; value always ends up holding
		/// either that value or defaultValue.
		/// </summary>
		public static bool GetValue<T>(string key, out T value, T defaultValue)
		{
			// The is-check makes a stored value of another type, or a stored null, fall back to
			// the default, just as a missing key does.
			if (myIsolatedSettings.Contains(key) && myIsolatedSettings[key] is T)
			{
				value = (T)myIsolatedSettings[key];
				return true;
			}
			else
			{
				value = defaultValue;
				return false;
			}
		}

		public static T GetValue<T>(string key, T defaultValue)
		{
			if (myIsolatedSettings.Contains(key) && myIsolatedSettings[key] is T)
			{
				return (T)myIsolatedSettings[key];
			}
			return defaultValue;
		}

		/// <summary>
		/// Adds the key or overwrites it, then saves immediately, so each call writes the whole
		/// settings store.
		/// </summary>
		public static void SetValue<T>(string key, T value)
		{
			if (myIsolatedSettings.Contains(key))
			{
				myIsolatedSettings[key] = value;
			}
			else
			{
				myIsolatedSettings.Add(key, value);
			}
			myIsolatedSettings.Save();
		}

		/// <summary>
		/// If one time is specified in seconds, wait is performed before the task is actually run
		/// </summary>
		/// <param name="waitSeconds"></param>
		public static void CleanStorageRoot(int waitSeconds)
		{
			// Blocks the calling thread for the given seconds before any file work. Zero or a
			// negative value skips the wait.
			if (waitSeconds > 0)
			{
				Thread.Sleep(waitSeconds * 1000);
			}

			try
			{
				using (var store = IsolatedStorageFile.GetUserStoreForApplication())
				{
					// Lists files in the store root only, so files in subfolders are never
					// deleted.
					var files = store.GetFileNames();
					foreach (var file in files)
					{
						// A file that fails to delete is skipped and the loop continues with the
						// rest.
						if (file.EndsWith(".mp4") || file.EndsWith(".jpg"))
						{
							try
							{
								store.DeleteFile(file);
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

		}

        public static void CleanStorageRoot2(int waitSeconds)
        {
            if (waitSeconds > 0)
            {
                Thread.Sleep(waitSeconds * 1000);
            }

            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Deletes only .jpg files from the root, skipping files that cannot be
                    // deleted, with the same optional delay.
                    var files = store.GetFileNames("*.jpg");
                    foreach (var file in files)
                    {
                        if (file.EndsWith(".jpg"))
                        {
                            try
                            {
                                store.DeleteFile(file);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }

		public static void SendEmail(string to, string subject, string body)
		{
			const int BodyLength = 32000;
			Microsoft.Phone.Tasks.EmailComposeTask emailTask = new Microsoft.Phone.Tasks.EmailComposeTask();
			emailTask.To = to;
			// The body is cut to its first 32000 characters; a longer body loses its tail.
			if (body.Length <= BodyLength)
			{
				emailTask.Body = body;
			}
			else
			{
				emailTask.Body = body.Substring(0, BodyLength);
			}
			emailTask.Subject = subject;

			try
			{
				// Errors from showing the compose task are swallowed, so the caller is not told
				// whether the email screen opened.
				emailTask.Show();
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Records the launch count at the time of the click. PerformCheck measures the ad-prompt
		/// gap from this number (0 if never clicked).
		/// </summary>
		public static void AdClicked()
		{
			int value = 0;
			GetValue<int>(NumberOfAppLaunchesKey, out value, 0);

			SetValue<int>(AdlastClickedKey, value);
		}

		/// <summary>
		/// Any stored value marks the review as done, because PerformCheck tests only whether the
		/// key exists.
		/// </summary>
		public static void RateClicked()
		{
			SetValue<bool>(RatingMsgPromptKey, true);
		}

		/// <summary>
		/// Call once per launch with the page's ad control and app bar. It applies the ad
		/// visibility, bumps the launch counter and shows at most one prompt. The review prompt
		/// wins when both are due.
		/// </summary>
		public static void PerformCheck(Microsoft.Advertising.Mobile.UI.AdControl adControl, Microsoft.Phone.Shell.IApplicationBar applicationBar)
		{
			if (checkPerformed)
			{
				return;
			}
			checkPerformed = true;

			CheckTrialMode(adControl, applicationBar);

			int numAppLaunchesValue = GetValue<int>(NumberOfAppLaunchesKey, 0);
			int numNextRatingPromptValue = GetValue<int>(RatingNumberNextPromptKey, PROMT_INTERVAL);
			int lastClicked = GetValue<int>(AdlastClickedKey, 0);
			int adPromptValue = GetValue<int>(AdNumberNextPromptKey, AD_PROMT_INTERVAL);

			// The counter is saved before any prompt shows, so it counts this launch even if the
			// user never answers.
			numAppLaunchesValue++;
			SetValue<int>(NumberOfAppLaunchesKey, numAppLaunchesValue);

			// Example with defaults: on launch 5 the count reaches the threshold of 5 and the
			// prompt is due, provided the review key was never written.
			bool needAskForRating = (numAppLaunchesValue >= numNextRatingPromptValue && !myIsolatedSettings.Contains(RatingMsgPromptKey));
			// Example: last click at launch 3 and interval 15, so the prompt becomes due at launch
			// 18. It never shows when ads are off.
			bool needAskForAdSupport = (numAppLaunchesValue - lastClicked >= adPromptValue && !myIsolatedSettings.Contains(AdMsgPromptKey) && IsShowAds);


			string text;
			if (needAskForRating)
			{
				// The threshold roughly doubles, up to a step of 50: 5 → 10 → 20 → 40 → 80 → 130 →
				// 180.
				numNextRatingPromptValue += Math.Min(numNextRatingPromptValue, MAX_PROMT_INTERVAL);
				SetValue<int>(RatingNumberNextPromptKey, numNextRatingPromptValue);

				text = string.Format("Thank you for using {0}. Would you like to review this app?", ApplicationTitle.Replace(" Pro", ""));

				// The Ask-me-later choice adds nothing here. The next prompt simply waits for the
				// new threshold that was saved just above.
				Tomers.Phone.Controls.NotificationBox.ShowAgain(
					"Review App",
					text,
					"Ask me later", false,
					Surpressed => { },
                    "Rating_MsgPrompt_New__1",
					new Tomers.Phone.Controls.NotificationBoxCommand("Yes", () =>
					{
						// Saying yes also records the click launch count, which pushes back the
						// next ad-support prompt.
						RateClicked();
						AdClicked();

						try
						{
							new Microsoft.Phone.Tasks.MarketplaceReviewTask().Show();
						}
						catch (Exception) { }
					}),
					new Tomers.Phone.Controls.NotificationBoxCommand("No", () =>
					{
						// Removing the key allows the review prompt again once the next threshold
						// is reached.
						Delete((RatingMsgPromptKey));
					}));
			}
			else if (needAskForAdSupport)
			{
				// The interval doubles up to 65 launches: 15 → 30 → 60 → 65.
				adPromptValue = Math.Min(adPromptValue * 2, AD_PROMT_INTERVAL + MAX_PROMT_INTERVAL);
				SetValue<int>(AdNumberNextPromptKey, adPromptValue);

				text = "If you like using the app, please support us by clicking advertisements once in a while. Thanks!";

				Tomers.Phone.Controls.NotificationBox.ShowAgain(
					"Enjoying the app?",
					text,
					"Remind me later", false,
					Surpressed => { },
                    "Ad_MsgPrompt_New__1",
					new Tomers.Phone.Controls.NotificationBoxCommand("Yes", () =>
					{
							SetValue<bool>(AdMsgPromptKey, false);//otherwise notificationBox thinks it has been displayed already
					}),
					new Tomers.Phone.Controls.NotificationBoxCommand("No", () =>
					{
						// Declining treats this launch as the last click, restarts the interval at
						// 15 and clears the key, so the prompt can return 15 launches later.
						AdClicked();
						SetValue<int>(AdNumberNextPromptKey, AD_PROMT_INTERVAL);
						Delete((AdMsgPromptKey));
					}));
			}
		}
        /// <summary>
        /// When ads are off, applicationBar must be non-null, because its menu is walked without a
        /// check.
        /// </summary>
        public static void CheckTrialMode(Microsoft.Advertising.Mobile.UI.AdControl adControl, Microsoft.Phone.Shell.IApplicationBar applicationBar)
        {
            if (IsShowAds)
            {
                if (adControl != null)
                {
                    
                    //bad things seems to happen when there are more than 1 country setup in dev center
                    //this is a quick fix
                    FixAdControl(adControl);

                    //only show ad if needed
                    adControl.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                //hide ad when not needed
                if (adControl != null)
                {
                    adControl.Visibility = System.Windows.Visibility.Collapsed;
                }
                //once even if you have multiple ones, only remove the first one
                foreach (Microsoft.Phone.Shell.ApplicationBarMenuItem item in applicationBar.MenuItems)
                {
                    // Only the first match is removed. The break also ends the loop right after
                    // the collection being enumerated has changed.
                    if (item.Text.Contains("Remove Ads") || item.Text.Contains("Buy Full Version"))
                    {
                        applicationBar.MenuItems.Remove(item);
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Forces en-US for both culture properties of the current thread, and sets the ad region
        /// to US, when the UI culture is not one of the five listed names. It returns true only
        /// when it made that change.
        /// </summary>
        public static bool FixAdControl(Microsoft.Advertising.Mobile.UI.AdControl adControl)
        {
            System.Collections.Generic.List<string> supportedCountries = new System.Collections.Generic.List<string>()
            {
                { "en-US"}, {"en-CA"}, { "fr-FR"}, {"de-DE"}, { "en-GB"}
            };
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // The match is exact and case-sensitive, so a neutral culture such as "en" is also
            // switched to en-US.
            if (!supportedCountries.Contains(ci.Name))
            {
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US");

                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;

                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;

                if (adControl != null)
                {
                    adControl.CountryOrRegion = "US";
                }

                return true;
            }
            return false;
        }

		public static bool IsLowMemDevice
		{
			get
			{
				try
				{
					long WorkingSetLimit = (long)Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("ApplicationWorkingSetLimit");
					// A working-set limit below 94371840 counts as low memory. A missing or
					// unreadable property counts as not low.
					if (WorkingSetLimit < 94371840L)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				catch (Exception) { }
				return false;
			}
		}
		/// <summary>
		/// CheckForPreviousException reads this file, ReportException appends to it and
		/// SafeDeleteErrorFile removes it.
		/// </summary>
		public static readonly string ErrorFilename = "ApplicationError.txt";


        /// <summary>
        /// Gets the last charlimit characters of a file, or an empty string if it was not possible to read the file
        /// </summary>
        public static string GetTrimedFileContents(string filename,int charlimit)
        {
            string content=GetFileContents(filename);
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            if (content.Length <= charlimit)
            {
                return content;
            }
            // Keeps the tail of the text, where the most recent errors are: 40000 characters with
            // a limit of 31000 return characters 9000 onward.
            return content.Substring(content.Length-charlimit);
        }
        public static string GetFileContents(string filename)
        {
            // Tries to open and read the file up to three times. It returns null when all three
            // attempts fail, including when the file does not exist.
            for (int i = 0; i < 3; i++)
            {
                try
                {

                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {

                        using (var file = store.OpenFile(filename, FileMode.Open))
                        {
                            using (var reader = new System.IO.StreamReader(file))
                            {
                                return reader.ReadToEnd();
                            }
                        }

                    }
                }
                catch (Exception) { }
            }
            return null;
        }

        public static void CheckForPreviousException(string subject, string to)
        {
            try
            {
                // The limit of 31000 leaves about 1000 characters for the header and device line
                // before SendEmail's 32000 cap.
                string contents = GetTrimedFileContents(ErrorFilename, 31000);
                if (!string.IsNullOrEmpty(contents) && MessageBox.Show("A problem occurred the last time you ran this application. Would you like to send an email to report it?", "Problem Report", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // The file is deleted before the email opens, so a given report is offered
                    // only once, even if the email is never sent.
                    SafeDeleteErrorFile();
                    string body = string.Format("\n\nSome useful information about the last error.\nDevice: {0}\nError: {1}", DeviceInfo, contents);
                    SendEmail(to, subject, body);
                }
            }
            catch (Exception) { }
        }

        public static void ReportException(Exception ex, string extra)
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Append mode creates the file when missing, so reports pile up until the file
                    // is deleted after one is offered.
                    using (TextWriter output = new StreamWriter(store.OpenFile(ErrorFilename, FileMode.Append)))
                    {
                        output.WriteLine(extra);
                        output.WriteLine(ex.Message);
                        output.WriteLine(ex.StackTrace);
                        output.WriteLine();
                    }
                }
            }
            catch (Exception) { }
        }

        public static void SafeDeleteErrorFile()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    store.DeleteFile(ErrorFilename);
                }
            }
            catch (Exception) { }
        }

		public static bool IsInTrialMode
		{
			get
			{
				Microsoft.Phone.Marketplace.LicenseInformation licenseInfo = new Microsoft.Phone.Marketplace.LicenseInformation();
				// A new LicenseInformation is created and queried on every read; the result is not
				// cached.
				return licenseInfo.IsTrial();
			}
		}

        public static bool IsApplicationPro
        {
            get
            {
                // The Pro check is a suffix match on the manifest title, which is empty when the
                // manifest cannot be read.
                return ApplicationTitle.EndsWith("Pro");
            }
        }

        public static bool IsShowAds
        {
            get
            {
                // Ads show for any non-Pro title, and for a Pro title while running as a trial.
                return (!ApplicationTitle.EndsWith("Pro")) || IsInTrialMode;
            }
        }

        /// <summary>
        /// Returns an attribute from WMAppManifest.xml, or throws an exception when the file is malformed.
        /// </summary>
        static string GetAppAttribute(string attributeName)
        {
            string file = "WMAppManifest.xml";
            string appElement = "App";
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.XmlResolver = new System.Xml.XmlXapResolver();

            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(file, settings))
            {
                // Moves to the first App element; if there is none, the reader is not on a start
                // element and the method throws.
                reader.ReadToDescendant(appElement);
                if (!reader.IsStartElement())
                {
                    throw new FormatException(file + " is missing " + appElement);
                }
                return reader.GetAttribute(attributeName);
            }
        }

		/// <summary>
		/// Loads WMAppPRHeader.xml to check if the app is installed or not
		/// </summary>
		public static bool IsAppInstalled
		{
			get
			{
				bool retVal = false;
				try
				{
					string file = "WMAppPRHeader.xml";
					System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
					settings.XmlResolver = new System.Xml.XmlXapResolver();

					using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(file, settings))
					{
						// Being able to open the file is the whole test; its content is never
						// read.
						retVal = true;
						reader.Close();
					}
				}
				catch (Exception) { }
				return retVal;
			}
		}

		/// <summary>
		/// Loads WPInteropManifest.xml to check if it is present or not
		/// </summary>
		public static bool IsXmlPresent
		{
			get
			{
				bool retVal = false;
				try
				{
					string file = "WPInteropManifest.xml";
					System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
					settings.XmlResolver = new System.Xml.XmlXapResolver();

					using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(file, settings))
					{
						// Presence is tested only by opening the file; a failure to open gives
						// false.
						retVal = true;
						reader.Close();
					}
				}
				catch (Exception) { }
				return retVal;
			}
		}

		/// <summary>
		/// Loads MyMango.jpg to check if it is present or not
		/// </summary>
		public static bool IsJpgPresent
		{
			get
			{
				bool retVal = false;
				try
				{
					if (Application.GetResourceStream(new Uri("MyMango.jpg", UriKind.Relative)) != null)//should not give an exception if not found
					{
						retVal = true;
					}
				}
				catch (Exception) { }
				return retVal;
			}
		}

		/// <summary>
		/// An empty value means not yet loaded, so a failed or empty manifest read is retried on
		/// every access.
		/// </summary>
		static string APP_TITLE = "";
		public static string ApplicationTitle
		{
			get
			{
				try
				{
					// On success the title is cached for the rest of the process. On an exception
					// the getter returns whatever is cached, possibly the empty string.
					if (string.IsNullOrEmpty(APP_TITLE))
					{
						APP_TITLE = GetAppAttribute("Title");
					}
				}
				catch (Exception) { }

				return APP_TITLE;
			}
		}
	}
}
