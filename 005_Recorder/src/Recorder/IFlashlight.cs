/*
 * Uses the phone's video camera as a flashlight, so the lamp is lit only while a video is
 * recording. IFlashlight defines the contract and shared state: initialization flags, the lit and
 * SOS flags, events, and a static last-error record. VCFlashlight loads the camera types by
 * reflection in Initialize and hooks their events by handler name. It becomes usable only when the
 * camera raises Initialized. TurnOn starts recording, TurnOff disables the lamp and stops
 * recording, and the recording events set the lit state and report it. SOS mode runs a background
 * thread that drives TurnOn and TurnOff in a timed pattern, pacing itself on those events.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Linq;
using System.Threading;

namespace Recorder
{
	/// <summary>
	/// Signature of event args sent in Torch events is VC specific
	/// </summary>
	public class FlashlightArgs : EventArgs
	{
		/// <summary>
		/// isFlashOn is stored as IsRecording because the light is lit only while recording.
		/// filePath is the saved video's relative path when recording stops, or empty otherwise.
		/// </summary>
		public FlashlightArgs(bool isFlashOn, string filePath)
		{
			IsRecording = isFlashOn;
			VideoFilePath = filePath;
		}

		public bool IsRecording { get; set; }
		public string VideoFilePath { get; set; }
	}


	/// <summary>
	/// Interface for wrapping flashlight api
	/// </summary>
	public abstract class IFlashlight
	{
		/// <summary>
		/// Millisecond timings for the SOS pattern in VCFlashlight.SosLight: a gap between whole
		/// patterns, plus short and long on-durations. The short value is also the off pause
		/// between flashes.
		/// </summary>
		protected const int SOS_GAP = 1000;   // 1000 ms
		protected const int SOS_SHORT = 200;  // 200 ms
		protected const int SOS_LONG = 600;  // 600 ms

		/// <summary>
		/// Held as ints rather than bools so Interlocked can swap them. 1 means set and 0 means
		/// clear.
		/// </summary>
		protected int initialized;
		protected int initializing;
		protected bool lighton;
		protected bool sosmode;
        /// <summary>
        /// Static, so every flashlight instance writes to the same pair and only the latest error
        /// survives. ClearLastError resets both at the start of Initialize.
        /// </summary>
        public static string LastErrorMsg;
        public static string LastExceptionStackTr;

		/// <summary>
		/// Initializes the flashlight. (Must call first)
		/// </summary>
		/// <returns>True if no error so far</returns>
		public abstract bool Initialize();

		/// <summary>
		/// Dispose flashlight.
		/// </summary>
		public abstract void DisposeFlash();

		/// <summary>
		/// Turns the flash on.
		/// </summary>
		/// <returns>True if no error so far</returns>
		public abstract bool TurnOn();

		/// <summary>
		/// Turns the flash off.
		/// </summary>
		/// <returns>True if no error so far</returns>
		public abstract bool TurnOff();

        /// <summary>
        /// Enter SOS mode
        /// </summary>
        /// <remarks>Will toggle On/Off</remarks>
        public abstract void EnterSosMode();

        /// <summary>
        /// Exits from the SOS mode
        /// </summary>
        /// <param name="force">Whether force to exit (regardless of message)</param>
        /// <param name="finalOn">Whether set final state to On</param>
        public abstract void ExitSosMode(bool force, bool finalOn);

        /// <summary>
        /// Checks whether is in SOS mode
        /// </summary>
        /// <returns>In SOS mode</returns>
        public abstract bool IsSosMode();

		/// <summary>
		/// Occurs when initialized.
		/// </summary>
		public event EventHandler<FlashlightArgs> Initialized;

		/// <summary>
		/// Occurs when the on/off state changed.
		/// </summary>
		public event EventHandler<FlashlightArgs> StateChanged;

		/// <summary>
		/// Occurs when button pressed.
		/// </summary>
		public event EventHandler<EventArgs> ButtonPressed;


        /// <summary>
        /// Each raise helper checks for subscribers first, because raising an event with no
        /// handlers would throw a NullReferenceException.
        /// </summary>
        protected void OnInitialized(FlashlightArgs e)
        {
            if (Initialized != null)
            {
                Initialized(this, e);
            }
        }

        protected void OnStateChanged(FlashlightArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }

        protected void OnButtonPressed(EventArgs e)
        {
            if (ButtonPressed != null)
            {
                ButtonPressed(this, e);
            }
        }

        /// <summary>
        /// The message combines the context and the exception text. For example, exmsg " in VC
        /// init." gives "Exception at  in VC init. \n" followed by ex.Message, while the full
        /// ToString output goes to LastExceptionStackTr.
        /// </summary>
        protected void LogException(Exception ex, string exmsg)
        {
            LastErrorMsg = String.Format("Exception at {0} \n{1}", exmsg, ex.Message);
            LastExceptionStackTr = ex.ToString();
        }

        protected void ClearLastError()
        {
            LastErrorMsg = null;
            LastExceptionStackTr = null;
        }

        /// <summary>
        /// Only true after the camera's Initialized event has fired, not merely after Initialize
        /// returns.
        /// </summary>
        public bool IsInitialized()
        {
            return (this.initialized == 1);
        }

        public bool IsInitializing()
        {
            return (this.initializing == 1);
        }

        public virtual bool IsLightOn()
        {
            return this.lighton;
        }
        
        protected IFlashlight()
        {
        }
	}

	/// <summary>
	/// Video Camera based flashlight
	/// </summary>
	public class VCFlashlight : IFlashlight, IDisposable
	{
		// Constants
		private object[] emptyParameters = new object[] { };

		// Reflection APIs
		private Assembly extendedAssembly;
		/// <summary>
		/// Kept as object because its type is known only through reflection. Every camera call goes
		/// through the MethodInfo fields below.
		/// </summary>
		private Object videoCamera;
		/// <summary>
		/// The camera visualizer element, added to mainPanel during Initialize and removed again in
		/// DisposeFlash.
		/// </summary>
		private UIElement cvUiEl;

		/// <summary>
		/// Setter and getter of the camera's LampEnabled property. TurnOffImpl sets it to false
		/// before stopping the recording.
		/// </summary>
		private MethodInfo lambSetMethod;
		private MethodInfo lambGetMethod;
		private MethodInfo startRecordingMethod;
		private MethodInfo stopRecordingMethod;
		private MethodInfo isRecodingMethod;
		private MethodInfo disposeMethod;
		/// <summary>
		/// Getter of ContentReadyEventArgs.RelativePath. It is invoked on the RecordingStopped
		/// event args to get the saved file path.
		/// </summary>
		private MethodInfo getPathMethod;

		private Grid mainPanel;

        // SOS mode related
        private Thread sosThread;
        /// <summary>
        /// Set to 1 while a start or stop request waits for its camera event. This blocks duplicate
        /// requests for up to 4 seconds; TurnOnPri and TurnOffPri describe the timeout.
        /// </summary>
        private int turnOnProgress;
        private int turnOffProgress;
        /// <summary>
        /// Set by ExitSosMode and read when SosLight ends. dontRecover skips the final-state step,
        /// and finalOnOff picks whether that step leaves the light on or off.
        /// </summary>
        private bool dontRecover;
        private bool finalOnOff;
        private bool onShort = true;
        private int sosOnCount;
        /// <summary>
        /// Stamped after each successful stop or start call. The 4-second override in TurnOffPri
        /// and TurnOnPri is measured from these.
        /// </summary>
        private DateTime TurnOffStartTime;
        private DateTime TurnOnStartTime;
        /// <summary>
        /// Signalled by the RecordingStarted and RecordingStopped handlers, so the SOS thread can
        /// wait for the camera to confirm each change instead of guessing.
        /// </summary>
        private ManualResetEvent sosEvent = new ManualResetEvent(false);


        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="MainPanel">Main panel (should be a Grid)</param>
        public VCFlashlight(Grid MainPanel,
                            bool sosmode)
        {
            // Nothing is loaded here; Initialize must be called, and its camera event must fire,
            // before any other call does work. With sosmode true, the first user TurnOn also
            // starts the SOS thread.
            this.mainPanel = MainPanel;
            this.sosmode = sosmode;
            this.lighton = false;
        }

        /// <summary>
        /// Load related and initialize VideoCamera
        /// </summary>
        /// <returns>No error so far</returns>
        public override bool Initialize()
        {
            // The compare-exchange lets only one caller move initializing from 0 to 1. A second
            // call made while initializing or after initialization skips the body and still
            // returns true.
            if (initialized == 0
                && Interlocked.CompareExchange(ref initializing, 1, 0) == 0)
            {
                try
                {
                    this.ClearLastError();

                    // Load extended assembly
                    this.extendedAssembly = Assembly.Load("Microsoft.Phone.Media.Extended, Version=7.0.0.0, Culture=neutral, PublicKeyToken=24eec0d8c86cda1e");

                    // Get PrimaryCamera value
                    Type csType = extendedAssembly.GetType("Microsoft.Phone.CameraSource");
                    // The PrimaryCamera enum value is read as an int and converted back into a
                    // CameraSource enum instance. That instance is what the VideoCamera
                    // constructor takes.
                    FieldInfo pcField = csType.GetField("PrimaryCamera");
                    int pcValue = (int)pcField.GetValue(csType);
                    // And create enum instance
                    object csEnumInstance = Enum.ToObject(csType, pcValue);

                    // Construct a VideoCamera instance
                    Type vcType = extendedAssembly.GetType("Microsoft.Phone.VideoCamera");

                    // Finds the VideoCamera constructor that takes one CameraSource argument.
                    ConstructorInfo vcTypeCtr = vcType.GetConstructor(new Type[] { csType });
                    this.videoCamera = vcTypeCtr.Invoke(new object[] { csEnumInstance });

                    // Get flashlight related methods
                    vcType.GetMethods();
                    PropertyInfo lampEnabledProp = vcType.GetProperty("LampEnabled");
                    lambSetMethod = lampEnabledProp.GetSetMethod();
                    lambGetMethod = lampEnabledProp.GetGetMethod();

                    // Find and hook Initialized and Dispose event
                    disposeMethod = vcType.GetMethod("Dispose");

                    // Other methods
                    startRecordingMethod = vcType.GetMethod("StartRecording");
                    stopRecordingMethod = vcType.GetMethod("StopRecording");
                    isRecodingMethod = vcType.GetMethod("get_IsRecording");

                    // Event handlers
                    EventInfo initEvent = vcType.GetEvent("Initialized");
                    // Handlers are bound by method name, so renaming any of the private
                    // VideoCamera_* methods makes CreateDelegate throw here. Initialize then fails
                    // into the catch block.
                    Delegate initEH = Delegate.CreateDelegate(initEvent.EventHandlerType,
                                        this, "VideoCamera_Initialized");
                    initEvent.AddEventHandler(this.videoCamera, initEH);

                    EventInfo startEvent = vcType.GetEvent("RecordingStarted");
                    Delegate startEH = Delegate.CreateDelegate(startEvent.EventHandlerType,
                                        this, "VideoCamera_RecordingStarted");
                    startEvent.AddEventHandler(this.videoCamera, startEH);

                    EventInfo stopEvent = vcType.GetEvent("RecordingStopped");
                    Delegate stopEH = Delegate.CreateDelegate(stopEvent.EventHandlerType,
                                        this, "VideoCamera_RecordingStopped");
                    stopEvent.AddEventHandler(this.videoCamera, stopEH);

                    EventInfo shutterEvent = vcType.GetEvent("ShutterPressed");
                    Delegate shutterEH = Delegate.CreateDelegate(shutterEvent.EventHandlerType,
                                        this, "VideoCamera_ShutterPressed");
                    shutterEvent.AddEventHandler(this.videoCamera, shutterEH);

                    // The auto-focus button is routed to the same handler as the shutter, so both
                    // raise ButtonPressed.
                    EventInfo afEvent = vcType.GetEvent("AutoFocusButtonPressed");
                    Delegate afEH = Delegate.CreateDelegate(shutterEvent.EventHandlerType,
                                        this, "VideoCamera_ShutterPressed");
                    afEvent.AddEventHandler(this.videoCamera, afEH);
                    
                    Type crType = extendedAssembly.GetType("Microsoft.Phone.ContentReadyEventArgs");
                    PropertyInfo rproProp = crType.GetProperty("RelativePath");
                    this.getPathMethod = rproProp.GetGetMethod();

                    // Add CameraVisualizer
                    Type cvType = extendedAssembly.GetType("Microsoft.Phone.CameraVisualizer");
                    // The visualizer is created with its parameterless constructor and added to
                    // mainPanel collapsed, so it is never shown. SetSource then binds it to the
                    // camera instance.
                    MethodInfo cvmSetSource = cvType.GetMethod("SetSource");
                    ConstructorInfo cvFnCtr = cvType.GetConstructor(new Type[] { });
                    object cvValue = cvFnCtr.Invoke(null);
                    this.cvUiEl = (UIElement)cvValue;
                    this.cvUiEl.Visibility = Visibility.Collapsed;
                    this.mainPanel.Children.Add(this.cvUiEl);
                    cvmSetSource.Invoke(cvValue, new object[] { this.videoCamera });
                }
                catch (Exception ex)
                {
                    // Any failure in the reflection chain logs the error and clears both flags, so
                    // a later Initialize call can retry from scratch.
                    this.LogException(ex, " in VC init.");
                    Interlocked.Exchange(ref initializing, 0);
                    Interlocked.Exchange(ref initialized, 0);
                    return false;
                }
            }
            // True here also covers "already initialized or in progress". Readiness is signalled
            // separately by the Initialized event.
            return true;
        }

		/// <summary>
		/// Resets both progress flags and moves initializing to 0 and initialized to 1. From this
		/// point TurnOn and TurnOff stop returning false, and subscribers of Initialized are told.
		/// </summary>
		private void VideoCamera_Initialized(object sender, EventArgs e)
		{
			Interlocked.Exchange(ref turnOnProgress, 0);
			Interlocked.Exchange(ref turnOffProgress, 0);
			Interlocked.Exchange(ref initializing, 0);
			Interlocked.Exchange(ref initialized, 1);

			this.OnInitialized(new FlashlightArgs(false, String.Empty));
		}

		/// <summary>
		/// Recording has started, so the lamp is lit. Clearing turnOnProgress allows the next
		/// TurnOn, and setting sosEvent wakes an SOS thread waiting for confirmation.
		/// </summary>
		private void VideoCamera_RecordingStarted(object sender, EventArgs e)
		{
			this.lighton = true;
			Interlocked.Exchange(ref turnOnProgress, 0);
            this.sosEvent.Set();
			this.OnStateChanged(new FlashlightArgs(true, String.Empty));
		}

		private void VideoCamera_RecordingStopped(object sender, EventArgs e)
		{
			this.lighton = false;
			// RelativePath is read from the event args, which are expected to be
			// ContentReadyEventArgs. The path is passed on in StateChanged.
			string path = (string)this.getPathMethod.Invoke(e, this.emptyParameters);
			Interlocked.Exchange(ref turnOffProgress, 0);
            this.sosEvent.Set();
			this.OnStateChanged(new FlashlightArgs(false, path));
		}

		/// <summary>
		/// Forwards shutter and auto-focus presses with null args.
		/// </summary>
		private void VideoCamera_ShutterPressed(object sender, EventArgs e)
		{
			this.OnButtonPressed(null);
		}

		public void Dispose()
		{
			this.DisposeFlash();
		}

		/// <summary>
		/// Forces SOS off first, so the thread is aborted and skips its final-state step. A lit
		/// lamp is then turned off with exceptions ignored, before the camera itself is disposed.
		/// </summary>
		public override void DisposeFlash()
		{
            if (this.sosmode)
            {
                ExitSosMode(true, false);
            }

            if (this.lighton)
            {
                try
                {
                    this.TurnOff();
                }
                catch (Exception)
                {
                }
            }

            try
            {
                // If the camera's Dispose throws, the rest of this block is skipped and the error
                // is only logged. The visualizer then stays in the panel and the flags keep their
                // values.
                this.disposeMethod.Invoke(this.videoCamera, this.emptyParameters);
                this.mainPanel.Children.Remove(this.cvUiEl);
                Interlocked.Exchange(ref initialized, 0);
                Interlocked.Exchange(ref turnOnProgress, 0);
                Interlocked.Exchange(ref turnOffProgress, 0);
                this.lighton = false;

                this.extendedAssembly = null;
                this.videoCamera = null;
                this.cvUiEl = null;

                this.lambSetMethod = null;
                this.lambGetMethod = null;
                this.startRecordingMethod = null;
                this.stopRecordingMethod = null;
                this.isRecodingMethod = null;
                this.disposeMethod = null;
                this.getPathMethod = null;
                GC.Collect();
            }
            catch (Exception ex)
            {
                this.LogException(ex, " in VC Dispose.");
            }
        }

        public override bool TurnOn()
        {
            return TurnOnPri(true);
        }

        /// <summary>
        /// Returns false before initialization. userCall is false for calls from the SOS thread,
        /// which start no new thread and log no errors.
        /// </summary>
        private bool TurnOnPri(bool userCall)
        {
            if (this.initialized != 1)
                return false;

            bool boolret = true;
            // A request proceeds if no start is pending, or if the pending one began more than 4
            // seconds ago. For example, a TurnOn at 0 s with no RecordingStarted event blocks
            // calls at 2 s, which return true without doing anything. A call at 5 s retries. A
            // failed attempt clears the flag at once.
            if (Interlocked.CompareExchange(ref turnOnProgress, 1, 0) == 0
                || (DateTime.UtcNow - this.TurnOnStartTime) > TimeSpan.FromSeconds(4))
            {
                boolret = this.TurnOnImpl(userCall);
                if (!boolret)
                {
                    Interlocked.Exchange(ref turnOnProgress, 0);
                }
            }
            return boolret;
        }

        private bool TurnOnImpl(bool userCall)
        {
            try
            {
                // StartRecording only requests the start. lighton changes later in
                // VideoCamera_RecordingStarted.
                this.startRecordingMethod.Invoke(this.videoCamera, this.emptyParameters);
                this.TurnOnStartTime = DateTime.UtcNow;
                // In SOS mode a user TurnOn starts the SOS thread, unless one is already alive.
                if (userCall && this.sosmode)
                {
                    if (this.sosThread == null || !this.sosThread.IsAlive)
                    {
                        this.sosThread = new Thread(SosLight);
                        this.sosThread.Name = "SOS Thread";
                        this.sosThread.Start();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors from SOS-thread calls are not logged, so they do not overwrite the shared
                // last-error fields.
                if (userCall)
                {
                    this.LogException(ex, " in VC Turn On.");
                }
                return false;
            }
        }

        public override bool TurnOff()
        {
            return TurnOffPri(true);
        }

        private bool TurnOffPri(bool userCall)
        {
            bool boolret = true;
            if (this.initialized != 1)
                return false;

            if (Interlocked.CompareExchange(ref turnOffProgress, 1, 0) == 0 
                || (DateTime.UtcNow - this.TurnOffStartTime) > TimeSpan.FromSeconds(4))
            {
                boolret = this.TurnOffImpl(userCall);
                if (!boolret)
                {
                    Interlocked.Exchange(ref turnOffProgress, 0);
                }
            }
            return boolret;
        }

        private bool TurnOffImpl(bool userCall)
        {
            try
            {
                // Note: lamp will stick if not turned off first
                this.lambSetMethod.Invoke(this.videoCamera, new object[] { false });

                // Stop recording
                this.stopRecordingMethod.Invoke(this.videoCamera, this.emptyParameters);
                this.TurnOffStartTime = DateTime.UtcNow;
                return true;
            }
            catch (Exception ex)
            {
                if (userCall)
                {
                    this.LogException(ex, " in VC Turn off.");
                }
                return false;
            }
        }

        /// <summary>
        /// Reports false before initialization even if the sosmode flag is set.
        /// </summary>
        public override bool IsSosMode()
        {
            return (this.initialized == 1 && this.sosmode);
        }

        /// <summary>
        /// Has no effect until initialized. A live SOS thread is reused rather than duplicated.
        /// </summary>
        public override void EnterSosMode()
        {
            if (this.initialized == 1)
            {
                this.sosmode = true;
                if (this.sosThread == null || !this.sosThread.IsAlive)
                {
                    this.sosThread = new Thread(SosLight);
                    this.sosThread.Start();
                }
            }
        }

        /// <summary>
        /// Without force, the thread stops at its next check of sosmode and then drives the light
        /// toward finalOn. With force, the thread is aborted, so no final state is applied.
        /// </summary>
        public override void ExitSosMode(bool force, bool finalOn)
        {
            this.dontRecover = force;
            this.finalOnOff = finalOn;
            this.sosmode = false;
            if (this.sosThread != null)
            {
                if (force)
                {
                    try
                    {
                        this.sosThread.Abort();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the SOS thread until initialization is lost or sosmode is cleared. Each pass
        /// first turns a lit lamp off. It then plays three groups of three flashes: short, long,
        /// then short. After that it waits SOS_GAP. Every on or off request waits up to 5 seconds
        /// on sosEvent for the camera's confirmation before timing the flash.
        /// </summary>
        private void SosLight()
        {
            while (this.initialized == 1 && this.sosmode)
            {
                sosEvent.Reset();
                // Turns the light off before the pattern starts, retrying every 5 seconds while
                // the camera still reports it lit.
                while (this.lighton && this.initialized == 1 && this.sosmode)
                {
                    TurnOffPri(false);
                    
                    sosEvent.WaitOne(5000);
                }

                // Exiting?
                if (this.initialized != 1 || !this.sosmode)
                    break;
                for (int loop = 0; loop < 3 && this.initialized == 1 && this.sosmode; loop += 1)
                {
                    sosOnCount = 0;
                    // Group 1, the middle one, uses SOS_LONG (600 ms) on-times. Groups 0 and 2 use
                    // SOS_SHORT (200 ms).
                    onShort = (loop != 1);
                    sosEvent.Reset();
                    while (sosOnCount < 3 && this.initialized == 1 && this.sosmode)
                    {
                        TurnOnPri(false);


                        // Reset right after the wait so that a stale signal cannot end the next
                        // wait early.
                        sosEvent.WaitOne(5000);
                        sosEvent.Reset();

                        // Exiting?
                        if (this.initialized != 1 || !this.sosmode)
                            break;

                        // The on-time counts from the camera's confirmation, or from the 5 s
                        // timeout, rather than from the request.
                        Thread.Sleep(onShort ? SOS_SHORT : SOS_LONG);

                        // Off
                        TurnOffPri(false);

                        sosEvent.WaitOne(5000);
                        sosEvent.Reset();
                        
                        // Exiting?
                        if (this.initialized != 1 || !this.sosmode)
                            break;

                        Thread.Sleep(SOS_SHORT);

                        sosOnCount += 1;
                    }
                }

                // A GAP
                if (this.initialized == 1 && this.sosmode)
                {
                    // With the constants above, one full pattern lasts at least about 3 × (200 +
                    // 200) + 3 × (600 + 200) + 3 × (200 + 200) + 1000 = 4600 ms, plus camera
                    // latency.
                    Thread.Sleep(SOS_GAP);
                }
            }

            // After a non-forced exit, up to three attempts each wait up to 600 ms to reach the
            // requested final state. The loop stops early once lighton matches it.
            if (!dontRecover)
            {
                Thread.Sleep(SOS_LONG);
                sosEvent.Reset();
                for (int loop = 0; loop < 3 && this.initialized == 1; loop += 1)
                {
                    if (finalOnOff)
                    {
                        if (this.lighton)
                            break;
                        this.TurnOnPri(false);
                    }
                    else
                    {
                        if (!this.lighton)
                            break;
                        this.TurnOffPri(false);
                    }
                    sosEvent.WaitOne(SOS_LONG);
                }
            }

            // Only the thread that is still registered clears the field. A thread replaced by a
            // newer one leaves the newer reference alone.
            if (Thread.CurrentThread == this.sosThread)
            {
                this.sosThread = null;
                GC.Collect();
            }
        }
	}
}
