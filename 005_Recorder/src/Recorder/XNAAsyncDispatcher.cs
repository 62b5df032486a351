/*
 * Pumps the XNA framework dispatcher on the UI thread at a fixed interval while the application
 * lifetime service runs. The constructor only configures the timer, and the host's StartService
 * and StopService calls start and stop the ticking.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework;
using System.Windows.Threading;

namespace Recorder
{
    public class XNAAsyncDispatcher : IApplicationService
    {
        DispatcherTimer frameworkDispatcherTimer;
        
        public XNAAsyncDispatcher(TimeSpan dispatchInterval)
        {
            frameworkDispatcherTimer = new DispatcherTimer();
            frameworkDispatcherTimer.Tick += new EventHandler(frameworkDispatcherTimer_Tick);
            frameworkDispatcherTimer.Interval = dispatchInterval;
        }

        void IApplicationService.StartService(ApplicationServiceContext context)
        {
            frameworkDispatcherTimer.Start();
        }

        void IApplicationService.StopService()
        {
            frameworkDispatcherTimer.Stop();
        }
        
        void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Exceptions from the update are discarded here, so a failing tick raises nothing and
            // the next tick simply calls it again.
            try
            {
                Microsoft.Xna.Framework.FrameworkDispatcher.Update();
            } 
            catch (Exception)
            {
            }
        }

    }
}
