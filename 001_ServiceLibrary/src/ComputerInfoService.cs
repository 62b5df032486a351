using System;
using System.Collections;
using FluorineFx;

namespace ServiceLibrary
{
    [RemotingService]
    public class ComputerInfoService
    {
        // returns a hashtable for demo purposes,
        // but it could return any Action Message serializable
        // object
        public Hashtable GetComputerStats()
        {
            Hashtable stats = new Hashtable();

            stats["os"] = Environment.OSVersion.ToString();
            stats["clr"] = Environment.Version.ToString();

            double uptime = (uint)Environment.TickCount / 3600000.0;

            stats["uptime"] = uptime.ToString() + " :Hours";

            return stats;
        }
    }
}
