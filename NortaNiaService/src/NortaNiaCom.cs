/*
 * Serves every client from one shared WCF object, with calls allowed on several threads at once.
 * Clients call in to connect over OpenVPN or DotRas, change name servers, lock traffic through the
 * firewall, read the debug log and stage client updates, while library events come back through
 * Send to each subscribed callback channel. A connect call records its parameters in _mParams and
 * _mLastInfos, which the event handlers then read to reconnect or stamp the connect time. Shared
 * lists are locked on themselves around each use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using BrivaTia;
using BrivaTia.Helpers;
using BrivaTia.VPNServices;
using AdapterHelpers = BrivaTia.VPNServices.Helpers;

namespace VPNExpresUpdater
{
    /// <summary>
    /// The service's one INortaNiaCom instance. It drives one OpenVpn, one DotRas and one
    /// FirewallHelper, and passes their events on to every subscribed client.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class NortaNiaCom : INortaNiaCom
    {
        private readonly OpenVpn _mOpenVpn = new OpenVpn(HelperFunctions.ToolsPath);
        private readonly BrivaTia.VPNServices.DotRas _mDotRas = new BrivaTia.VPNServices.DotRas();
        private readonly FirewallHelper _mFirewall = new FirewallHelper();
        /// <summary>
        /// Copied under its lock before each send, so callbacks run without holding it.
        /// </summary>
        private readonly List<INortaNiaComCallback> _mSubscribers = new List<INortaNiaComCallback>();
        private readonly StringBuilder _mLog = new StringBuilder();
        private readonly List<string> _mWhiteList = new List<string>();
        /// <summary>
        /// Maps each adapter name to the name servers it had before its first change;
        /// RevertAllNameServerChanges restores them and empties it.
        /// </summary>
        private readonly Dictionary<string, string> _mOldNameServers = new Dictionary<string, string>();
        private readonly List<PeLauncherOptions> _mPeLauncherStates = new List<PeLauncherOptions>();

        /// <summary>
        /// Null until the first connect call, then kept; reconnects after a drop or a reconnect
        /// request reuse it.
        /// </summary>
        private VpnServerConnectionParams _mParams;
        private VpnServerLastConnectionInfos _mLastInfos;
        /// <summary>
        /// Set by whichever connect call came last; picks the library that GetConnectionStatus and
        /// EndSession ask.
        /// </summary>
        private bool _mDotRasSession;
        private bool _mLocked;
        /// <summary>
        /// While false, ConnectToVpnServer adds no default routes, whatever the params ask.
        /// </summary>
        private bool _mDefaultRoute = true;
        /// <summary>
        /// Only Lock changes anything: HandleConnectionDropped then locks the internet connection.
        /// </summary>
        private ConnectionLostOperation _mConnectionLostOperation = ConnectionLostOperation.Retry;
        /// <summary>
        /// Path of an updater written for a background update; null when none is waiting.
        /// </summary>
        private string _mStagedUpdater;

        public NortaNiaCom()
        {
            _mOpenVpn.OnConnected += s => HandleConnected();
            // A connect with errors is reported to clients as plain Connected.
            _mOpenVpn.OnConnectedWithErrors += s => HandleConnected();
            _mOpenVpn.OnDisconnected += s => SendStatus(ConnectionStatus.Disconnected);
            _mOpenVpn.OnConnectionDropped += s => HandleConnectionDropped();
            _mOpenVpn.OnTimeOut += s => Notify(c => c.OnTimeOut(), ConnectionStatus.TIMEOUT);
            _mOpenVpn.OnServerNotReachable += s => Notify(c => c.OnTimeOut(), ConnectionStatus.TIMEOUT);
            _mOpenVpn.OnAuthError += s => Notify(c => c.OnAuthError(), ConnectionStatus.WrongCredentials);
            // Each of these sends its own callback, then a status; TLS and certificate errors both
            // map to Unknown.
            _mOpenVpn.OnTapUpdateRequired += s => Notify(c => c.OnTapUpdateRequired(), ConnectionStatus.TapNotFound);
            _mOpenVpn.OnTapInUse += s => Notify(c => c.OnTapInUse(), ConnectionStatus.TapDisabled);
            _mOpenVpn.OnTlsError += s => Notify(c => c.OnTlsError(), ConnectionStatus.Unknown);
            _mOpenVpn.OnCertificateMissing += s => Notify(c => c.OnCertificateMissing(), ConnectionStatus.Unknown);
            _mOpenVpn.OnOptionsError += s => SendStatus(ConnectionStatus.Unknown);
            _mOpenVpn.OnMtuError += s => Send(c => c.OnMtuError());
            _mOpenVpn.OnNetShError += s => Send(c => c.OnNetShRouteError());
            // Reconnects with the last params through the public method, which also replaces
            // _mLastInfos, so ConnectedSince starts over.
            _mOpenVpn.OnNeedsReconnect += s => ConnectToVpnServer(_mParams);
            _mOpenVpn.OnDebugDataAvailable += HandleDebugData;
            _mOpenVpn.OnTrafficDataAvailable += (received, sent) =>
                Send(c => c.OnTrafficChanged(new TrafficChangeParams { BytesReceived = received, BytesSent = sent }));

            // DotRas reports only connect, disconnect, timeout, auth error and debug lines; drops
            // never reach HandleConnectionDropped from it.
            _mDotRas.OnConnected += s => HandleConnected();
            _mDotRas.OnDisconnected += s => SendStatus(ConnectionStatus.Disconnected);
            _mDotRas.onTimeOut += s => Notify(c => c.OnTimeOut(), ConnectionStatus.TIMEOUT);
            _mDotRas.OnAuthError += s => Notify(c => c.OnAuthError(), ConnectionStatus.WrongCredentials);
            _mDotRas.OnDebugDataAvailable += HandleDebugData;
        }

        #region Subscribers

        public void SubscribeToEvents()
        {
            // The calling client's channel; the Contains check makes a repeat subscribe from the
            // same channel a no-op.
            var callback = OperationContext.Current.GetCallbackChannel<INortaNiaComCallback>();
            lock (_mSubscribers)
                if (!_mSubscribers.Contains(callback))
                    _mSubscribers.Add(callback);
        }

        public void UnSubscribeFromEvents()
        {
            var callback = OperationContext.Current.GetCallbackChannel<INortaNiaComCallback>();
            lock (_mSubscribers)
                _mSubscribers.Remove(callback);
        }

        /// <summary>
        /// Sends to every subscriber; one whose channel fails is dropped.
        /// </summary>
        private void Send(Action<INortaNiaComCallback> callback)
        {
            INortaNiaComCallback[] subscribers;
            lock (_mSubscribers)
                subscribers = _mSubscribers.ToArray();
            // Looping over the copy lets the catch remove a subscriber without breaking the loop.
            foreach (var subscriber in subscribers)
            {
                try
                {
                    callback(subscriber);
                }
                catch (Exception e)
                {
                    // Any exception drops the channel, so that client hears nothing more until it
                    // subscribes again.
                    HelperFunctions.DebugLine("DROPPING SUBSCRIBER: " + e.Message);
                    lock (_mSubscribers)
                        _mSubscribers.Remove(subscriber);
                }
            }
        }

        private void SendStatus(ConnectionStatus status)
        {
            Send(c => c.OnConnectionStatusChanged(new ConnectionStatusChangedEventArgs { CurrentConnectionStatus = status }));
        }

        private void Notify(Action<INortaNiaComCallback> callback, ConnectionStatus status)
        {
            // The specific callback goes first, so clients learn the cause before the status
            // change.
            Send(callback);
            SendStatus(status);
        }

        #endregion

        #region Library events

        private void HandleConnected()
        {
            if (_mLastInfos != null)
                _mLastInfos.ConnectedSince = DateTime.Now;
            SendStatus(ConnectionStatus.Connected);
        }

        private void HandleConnectionDropped()
        {
            Send(c => c.OnConnectionDropped());
            // Clients hear of the drop first; then either the GUI is told to handle it, or the
            // service reconnects with the same params. The lock step after is separate: with Lock
            // set it runs in both cases, and also when no params were ever stored.
            if (_mParams != null && _mParams.GuiHandlesDisconnects)
                SendStatus(ConnectionStatus.GuiDropped);
            else if (_mParams != null)
                ConnectToVpnServer(_mParams);
            if (_mConnectionLostOperation == ConnectionLostOperation.Lock)
                LockInternetConnection();
        }

        private void HandleDebugData(string line)
        {
            // Logged before sending, so GetConnectionLog already holds the line when a client gets
            // it.
            AddToDebugLog(line);
            Send(c => c.OnDebugDataAvailable(line));
        }

        #endregion

        #region Sessions

        private void Remember(VpnServerConnectionParams p, bool dotRas)
        {
            _mParams = p;
            _mDotRasSession = dotRas;
            // A fresh record each time, with no ConnectedSince until HandleConnected; Protocol is
            // the DotRas type text or openvpn.
            _mLastInfos = new VpnServerLastConnectionInfos
            {
                ServerIp = p.ServerIp,
                ServerName = p.ServerName,
                ServerCountry = p.ServerCountry,
                Protocol = dotRas ? p.DotRasType : "openvpn"
            };
        }

        public bool ConnectToVpnServer(VpnServerConnectionParams p)
        {
            Remember(p, false);
            // Default routes need both the params and _mDefaultRoute; e.g. AddDefaultRoutes true
            // after DeactivateDefaultRoute passes false.
            return _mOpenVpn.ConnectToVpnServer(p.ServerIp, p.ServerPort, p.UserName, p.UserPassword,
                p.UserCertificateBasePath, p.CaCertificateBasePath, p.userKeyBasePath, p.KeyBasePath, p.ConnectionString,
                p.AddDefaultRoutes && _mDefaultRoute, p.RoutingExceptions, new ProxyServer());
        }

        public bool ConnectToDotRas(VpnServerConnectionParams p)
        {
            Remember(p, true);
            return _mDotRas.ConnectToDotRas(p.ServerIp, p.UserName, p.UserPassword, p.DotRasType);
        }

        public bool DisconnectFromVpnServer(bool doUnlockAndFireEvent)
        {
            var result = _mOpenVpn.DisconnectFromVpnServer(doUnlockAndFireEvent);
            // With false this method itself leaves the firewall lock and changed name servers in
            // place; with true it unlocks first, then reverts them.
            if (doUnlockAndFireEvent)
            {
                UnlockInternetConnection();
                RevertAllNameServerChanges();
            }
            return result;
        }

        public bool DisconnectFromDotRas(bool firedByUser)
        {
            // Returns true whatever the library did, and leaves the firewall lock and name servers
            // as they are.
            _mDotRas.DisconnectFromDotRas();
            return true;
        }

        /// <summary>
        /// Ends whichever session runs, when the service stops.
        /// </summary>
        public void EndSession()
        {
            // A DotRas session is ended if one was last started; otherwise OpenVPN is stopped only
            // if its status is not NotConnected, with true so locks and name servers are undone
            // too.
            if (_mDotRasSession)
                DisconnectFromDotRas(false);
            else if (_mOpenVpn.ConnectStatus != ConnectionStatus.NotConnected)
                DisconnectFromVpnServer(true);
        }

        public ConnectionStatus GetConnectionStatus()
        {
            // Before any connect the flag is false, so OpenVPN's status is reported.
            return _mDotRasSession ? _mDotRas.ConnectStatus : _mOpenVpn.ConnectStatus;
        }

        public VpnServerLastConnectionInfos GetLastConnectionInfos()
        {
            return _mLastInfos;
        }

        public void ActivateDefaultRoute()
        {
            // Takes effect only on the next ConnectToVpnServer.
            _mDefaultRoute = true;
        }

        public void DeactivateDefaultRoute()
        {
            _mDefaultRoute = false;
        }

        public bool IsDefaultRouteActivated()
        {
            return _mDefaultRoute;
        }

        #endregion

        #region Internet lock

        public void LockInternetConnection()
        {
            // IPv4 is locked with the white list as exceptions, then the TAP adapters are opened
            // so tunnel traffic still flows, then IPv6 is locked; _mLocked turns true only after
            // all three return.
            lock (_mWhiteList)
                _mFirewall.LockInternetConnectionIpV4(_mWhiteList.AsReadOnly());
            _mFirewall.UnlockInterface(AdapterHelpers.GetTapV9InterfaceIndexes());
            _mFirewall.LockInternetConnectionIpV6();
            _mLocked = true;
        }

        public void UnlockInternetConnection()
        {
            _mFirewall.UnlockInternetConnection(FirewallHelper.LockType.LockAll);
            _mLocked = false;
        }

        public bool IsInternetConnectionLocked()
        {
            return _mLocked;
        }

        public void WhiteListHostForConnectionLock(string aHostOrIp)
        {
            lock (_mWhiteList)
                if (!_mWhiteList.Contains(aHostOrIp))
                    _mWhiteList.Add(aHostOrIp);
            // While locked, the host is also added to the live rules at once; otherwise it waits
            // in the list for the next lock.
            if (_mLocked)
                _mFirewall.AddExceptionV4(aHostOrIp);
        }

        public void LockInternetConnectionOnConnectionLoose(ConnectionLostOperation doLockOperation)
        {
            _mConnectionLostOperation = doLockOperation;
        }

        #endregion

        #region Adapters

        public bool ChangeNameServerForAdapter(NameServerChangeParams nsParams)
        {
            // Only the first change per adapter saves its servers, so after two changes a revert
            // restores the servers from before the first one.
            lock (_mOldNameServers)
                if (!_mOldNameServers.ContainsKey(nsParams.AdapterName))
                    _mOldNameServers[nsParams.AdapterName] = AdapterHelpers.GetNsForAdapter(nsParams.AdapterName);
            var result = AdapterHelpers.ChangeNsAndNotify(nsParams.AdapterName, nsParams.NameServer1, nsParams.NameServer2);
            AdapterHelpers.FlushDns();
            return result;
        }

        public void RevertAllNameServerChanges()
        {
            lock (_mOldNameServers)
            {
                foreach (var adapter in _mOldNameServers)
                    AdapterHelpers.ChangeNsAndNotify(adapter.Key, adapter.Value, null);
                _mOldNameServers.Clear();
            }
            AdapterHelpers.FlushDns();
        }

        public void SetTapAdapterMediaStatus(MediaStatus aMediaStatus)
        {
            AdapterHelpers.SetAllTapV9MediaStatus(aMediaStatus);
        }

        public void SetTapAdapterMtu(int aMtu)
        {
            AdapterHelpers.SetAllTapV9Mtu(aMtu);
        }

        public void CorrectTapProtocollsWithParams(bool disableIpV6)
        {
            AdapterHelpers.CorrectProtocollsForAdapter(disableIpV6);
        }

        public void CorrectTapProtocolls()
        {
            AdapterHelpers.CorrectProtocollsForAdapter(false);
        }

        public void EnableNetworkInterfaces()
        {
            AdapterHelpers.EnableAllNetworkCards(HelperFunctions.ToolsPath);
        }

        public void DisableNetworkInterfaces()
        {
            AdapterHelpers.DisableAllNetworkCards(HelperFunctions.ToolsPath);
        }

        #endregion

        #region Log

        public string GetConnectionLog()
        {
            lock (_mLog)
                return _mLog.ToString();
        }

        public void ClearDebugLog()
        {
            lock (_mLog)
                _mLog.Clear();
        }

        public void AddToDebugLog(string aDebugData)
        {
            lock (_mLog)
                _mLog.AppendLine(aDebugData);
        }

        #endregion

        #region Applications and updates

        public void CloseApplication(string applicationName)
        {
            // Name without extension, as GetProcessesByName expects; each match is killed, and one
            // that fails is logged while the rest are still tried.
            foreach (var process in Process.GetProcessesByName(applicationName))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception e)
                {
                    HelperFunctions.DebugLine("COULD NOT CLOSE " + applicationName + ": " + e.Message);
                }
            }
        }

        public void SetPeLauncherState(PeLauncherOptions peLauncherOptions, PeLauncherOperation operation)
        {
            lock (_mPeLauncherStates)
            {
                // Removal first keeps at most one entry per Executable, so Add replaces an entry
                // and any other operation only removes it.
                _mPeLauncherStates.RemoveAll(o => o.Executable == peLauncherOptions.Executable);
                if (operation == PeLauncherOperation.Add)
                    _mPeLauncherStates.Add(peLauncherOptions);
            }
        }

        public PeLauncherOptions[] GetPeLauncherStates(string peLauncherExecuteableToSearchFor)
        {
            lock (_mPeLauncherStates)
                return _mPeLauncherStates.Where(o => string.Equals(o.Executable, peLauncherExecuteableToSearchFor,
                    StringComparison.InvariantCultureIgnoreCase)).ToArray();
        }

        public void StartClientUpdate(bool doForegroundUpdate, byte[] updater, string tempPath)
        {
            File.WriteAllBytes(tempPath, updater);
            // A foreground update runs the written file at once and clears any staged one; a
            // background update only stores the path and tells clients, for
            // IsClientUpdateAvailable to report.
            if (doForegroundUpdate)
            {
                _mStagedUpdater = null;
                Process.Start(tempPath);
            }
            else
            {
                _mStagedUpdater = tempPath;
                Send(c => c.OnClientUpdateAvailable());
            }
        }

        public bool IsClientUpdateAvailable()
        {
            // Stays true after a background update until a foreground one clears it.
            return _mStagedUpdater != null;
        }

        #endregion
    }
}
