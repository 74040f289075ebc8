/*
 * OWIN startup, named by the assembly attribute, maps SignalR hubs at the default /signalr path.
 */
using Owin;
using Microsoft.Owin;

[assembly: OwinStartup(typeof(RealTimeClock.Startup))]

namespace RealTimeClock
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            app.MapSignalR();
        }
    }
}
