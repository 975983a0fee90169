using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Timers;
using BrivaTia.Helpers;

namespace BrivaTia.Network
{
    public class NetworkInfo
    {
        public string InterfaceName { get; set; }
    }

    /// <summary>
    /// Polls the network interfaces on its interval and reports those that were there at the last
    /// poll and are gone now.
    /// </summary>
    public abstract class InterfaceDetector : Timer
    {
        /// <summary>
        /// Names seen at the last poll. Only removals are reported; an interface that appears is
        /// taken in silently at the next poll.
        /// </summary>
        private HashSet<string> _mLastNames;

        protected InterfaceDetector()
        {
            // Watches is abstract and runs here in the base constructor, before any derived
            // constructor body, so an override must not rely on fields of the derived class.
            _mLastNames = CurrentNames();
            // Nothing polls until the timer is started. Elapsed is raised on a pool thread, so a
            // slow poll can overlap the next one.
            Elapsed += (sender, e) => Poll();
        }

        protected abstract bool Watches(NetworkInterface adapter);

        protected abstract void Report(string[] goneNames);

        private HashSet<string> CurrentNames()
        {
            try
            {
                return new HashSet<string>(NetworkInterface.GetAllNetworkInterfaces().Where(Watches).Select(a => a.Name));
            }
            catch (Exception)
            {
                // A failed listing counts as no interfaces, so that poll reports every name from
                // the previous poll as gone.
                return new HashSet<string>();
            }
        }

        private void Poll()
        {
            var names = CurrentNames();
            var gone = _mLastNames.Where(name => !names.Contains(name)).ToArray();
            _mLastNames = names;
            if (gone.Length > 0)
                Report(gone);
        }
    }

    public class NetworkDetector : InterfaceDetector
    {
        public delegate void NetworkDisconnectedEvent(NetworkInfo[] networks);

        public event NetworkDisconnectedEvent networkDisconnected;

        protected override bool Watches(NetworkInterface adapter)
        {
            return adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback;
        }

        protected override void Report(string[] goneNames)
        {
            networkDisconnected?.Invoke(goneNames.Select(name => new NetworkInfo { InterfaceName = name }).ToArray());
        }
    }

    public class WiFiDetector : InterfaceDetector
    {
        public delegate void WifiDisconnectedEvent(HelperFunctions.WlanInfos[] wiFis);

        public event WifiDisconnectedEvent OnWifiDisconnected;

        protected override bool Watches(NetworkInterface adapter)
        {
            return adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211;
        }

        protected override void Report(string[] goneNames)
        {
            OnWifiDisconnected?.Invoke(goneNames.Select(name => new HelperFunctions.WlanInfos { InterfaceName = name }).ToArray());
        }
    }
}
