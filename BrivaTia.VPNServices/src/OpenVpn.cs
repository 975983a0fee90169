/*
 * Runs openvpn.exe as a child process and tracks its connection state. The arguments come either
 * from explicit server, certificate, route and proxy settings or from a config file path. Each
 * ConnectToVpnServer overload clears the named quit event and builds arguments, then ExecOpenVpn
 * starts the process with redirected output and a thread that connects to OpenVPN's management
 * port on localhost. Output lines are matched against known message fragments, and the management
 * thread releases the hold, answers credential prompts, forwards byte counts and reacts to
 * EXITING. These paths, the process Exited callback and the caller all read and write
 * _mConnectionStatus, and their handlers raise the public events. DisconnectFromVpnServer signals
 * the quit event, waits up to 30 seconds for exit, then kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using BrivaTia.Helpers;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;
using HelperFunctions = BrivaTia.Helpers.HelperFunctions;

namespace BrivaTia.VPNServices
{
    public sealed class OpenVpn : IDisposable
    {
        /// <summary>
        /// Equals the Win32 EVENT_ALL_ACCESS mask, so the handle from OpenEvent can be waited on,
        /// reset and set.
        /// </summary>
        private const uint EventAllAccess = 0x1F0003;

        private readonly string _mOpenVpnBinDir;
        /// <summary>
        /// Set by DisconnectFromVpnServer and cleared by ExecOpenVpn. It blocks a second disconnect
        /// until the next launch and makes the management thread stop retrying its connect.
        /// </summary>
        private bool _exitOpenVpn;
        /// <summary>
        /// Path of the temporary proxy credential file, or empty when there is none. It is deleted
        /// before each new argument build and on every HandleExiting.
        /// </summary>
        private string _mAuthFile;
        private string _mCaPath;
        private string _mUserCaPath;
        private string _mUserKeyPath;
        private string _mKeyPath;
        /// <summary>
        /// Backing field for ConnectStatus. The Exited callback, HandleExiting and
        /// HandleInactivityTimeOut read it directly, so they see the stored state even after the
        /// process has gone.
        /// </summary>
        private ConnectionStatus _mConnectionStatus;
        private Thread _mManagementThread;

        private Process _mOpenVpnEx;
        /// <summary>
        /// Whether an exit during Disconnecting raises OnDisconnected. Each connect resets it to
        /// false, and DisconnectFromVpnServer sets it from its argument.
        /// </summary>
        private bool _mSendDisconnectedEvent;

        /// <summary>
        /// The management port is chosen here, so the first launch can use it without any other
        /// setup.
        /// </summary>
        public OpenVpn(string openVpnBinDir)
        {
            _mOpenVpnBinDir = openVpnBinDir;

            RandOpenVpnPort();
            ConnectStatus = ConnectionStatus.NotConnected;
            DisconnectOnDroppedConnection = false;
        }

        /// <summary>
        /// When true, a timeout-like output line also calls DisconnectFromVpnServer(false).
        /// </summary>
        public bool DisconnectOnDroppedConnection { get; set; }

        /// <summary>
        /// The getter reports NotConnected whenever there is no process, the process has exited, or
        /// HasExited throws (for example on a Process that never started). Otherwise it returns the
        /// stored state, so a stale Connected is never reported once the process is gone.
        /// </summary>
        public ConnectionStatus ConnectStatus
        {
            get
            {
                if (_mOpenVpnEx == null)
                    return ConnectionStatus.NotConnected;
                try
                {
                    if (_mOpenVpnEx.HasExited)
                        return ConnectionStatus.NotConnected;
                }
                catch
                {
                    return ConnectionStatus.NotConnected;
                }

                return _mConnectionStatus;
            }
            private set { _mConnectionStatus = value; }
        }

        #region IDisposable Members

        /// <summary>
        ///     Dispose method, use for disposing this object
        /// </summary>
        public void Dispose()
        {
            // If no process was ever launched, the member access throws and the exception is
            // reported through OnDebugDataAvailable.
            try
            {
                if (!_mOpenVpnEx.HasExited)
                    _mOpenVpnEx.Kill();
                _mOpenVpnEx.Close();
            }
            catch (Exception exception)
            {
                //If we cannot kill the OpenVPN process, there is nothing we can do
                //Internal Exception Handling
                DebugDataEvent handler = OnDebugDataAvailable;
                if (handler != null)
                    handler("COULD NOT CLOSE OPENVPN: " + exception.Message);
            }
        }

        #endregion

        /// <summary>
        /// Opens an existing named Win32 event and returns IntPtr.Zero when no event of that name
        /// exists, such as when no OpenVPN instance was started with that --service name.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr OpenEvent(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        /// <summary>
        /// Seeds from the current millisecond, so only 1000 seeds are possible. Next(2000, 65500)
        /// yields a port from 2000 to 65499 inclusive.
        /// </summary>
        private void RandOpenVpnPort()
        {
            var ran = new Random(DateTime.Now.Millisecond);
            _mOpenVpnManagementPort = ran.Next(2000, 65500);
        }

        #region Event Handling

        /// <summary>
        /// These events can be raised on the caller's thread, the process output thread, the
        /// management thread or the Exited callback.
        /// </summary>
        public event NotifyEvent OnAuthError;
        public event NotifyEvent OnConnectedWithErrors;
        public event NotifyEvent OnConnected;
        public event NotifyEvent OnDisconnected;
        public event NotifyEvent OnConnectionDropped;
        public event NotifyEvent OnNeedsReconnect;
        public event NotifyEvent OnTlsError;
        public event NotifyEvent OnMtuError;
        public event NotifyEvent OnTimeOut;
        public event NotifyEvent OnCertificateMissing;
        public event NotifyEvent OnTapUpdateRequired;
        public event NotifyEvent OnTapInUse;
        public event NotifyEvent OnServerNotReachable;
        public event NotifyEvent OnOptionsError;
        public event DebugDataEvent OnDebugDataAvailable;
        public event TrafficDataEvent OnTrafficDataAvailable;
        public event NotifyEvent OnNetShError;
        public event NotifyEvent OnVpnExited;

        #endregion

        #region Openvpn Command Handling

        /// <summary>
        /// Returns false only when Start or the setup after it throws, and sets GeneralError in
        /// that case. A process still running from an earlier launch is killed first so two
        /// instances never share the quit event.
        /// </summary>
        private bool ExecOpenVpn(string openVpnParams)
        {
            _exitOpenVpn = false;
            var returnValue = true;
            //Cancel existing Connection
            if (_mOpenVpnEx != null)
                try
                {
                    // Reading Handle throws on a Process that was never started. That lands in the
                    // catch and is only reported.
                    if (_mOpenVpnEx.Handle.ToInt32() != 0 && !_mOpenVpnEx.HasExited)
                        _mOpenVpnEx.Kill();
                }
                catch (Exception e)
                {
                    if (OnDebugDataAvailable != null)
                        OnDebugDataAvailable("RESTARTING A NEW CONNECTION WHILE CONNECTION WAS NOT NULL EX " +
                                             e.Message);
                }

            // EnableRaisingEvents is required for the Exited callback to fire.
            _mOpenVpnEx = new Process {EnableRaisingEvents = true};
            //Build OpenVPN Process
            _mOpenVpnEx.OutputDataReceived += m_OpenVPNEx_OutputDataReceived;
            _mOpenVpnEx.Exited += _mOpenVpnEx_Exited;
            _mOpenVpnEx.StartInfo.FileName = Path.Combine(_mOpenVpnBinDir, "openvpn.exe");
            _mOpenVpnEx.StartInfo.CreateNoWindow = true;
            _mOpenVpnEx.StartInfo.UseShellExecute = false;
            _mOpenVpnEx.StartInfo.RedirectStandardOutput = true;
            _mOpenVpnEx.StartInfo.RedirectStandardInput = true;
            // Callers may pass multi-line option text, which is flattened to one command line
            // here; for example "a\r\nb" becomes "a b".
            _mOpenVpnEx.StartInfo.Arguments = openVpnParams.Replace("\n", " ").Replace("\r", "");

            try
            {
                // Connecting is set before Start so that an early exit is mapped by HandleExiting
                // to OnServerNotReachable instead of OnConnectionDropped.
                ConnectStatus = ConnectionStatus.Connecting;
                _mOpenVpnEx.Start();
                _mOpenVpnEx.BeginOutputReadLine();
                // Setting PriorityClass needs a started process. An exception here, like one from
                // Start, reports GeneralError and returns false.
                _mOpenVpnEx.PriorityClass = ProcessPriorityClass.High;
                // The management thread starts only after the process so its connect retries can
                // wait for OpenVPN to open the port.
                HandleOpenVpnManagementThreaded();
            }
            catch (Exception)
            {
                //Service could not be started or stopped 
                ConnectStatus = ConnectionStatus.GeneralError;
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Returns false, raising OnCertificateMissing, when any of the four required files is
        /// missing. It also returns false, silently, when connectionString is empty; otherwise it
        /// returns ExecOpenVpn's result. The process is touched only after both checks pass.
        /// </summary>
        public bool ConnectToVpnServer(string serverIp, int serverPort, string userName, string userPassword,
            string userCertificateBasePath, string caCertificateBasePath, string UserKeyBasePath, string keyBasePath, string connectionString,
            bool addDefaultRoutes, IEnumerable<HelperFunctions.IpAddresssWithMask> routingExceptions,
            ProxyServer proxy)
        {
            // Detaching the old process's handlers keeps its late output or exit from changing the
            // state of the new connection.
            if (_mOpenVpnEx != null)
            {
                _mOpenVpnEx.OutputDataReceived -= m_OpenVPNEx_OutputDataReceived;
                _mOpenVpnEx.Exited -= _mOpenVpnEx_Exited;
            }
            _mSendDisconnectedEvent = false;

            if (OnDebugDataAvailable != null)
                OnDebugDataAvailable("######################### STARTING A NEW CONNECTION #########################");

            //We need to open the Event and Set it again to Close it, so the running OPENVPN intance gets the close event
            IntPtr eventHandle = OpenEvent(EventAllAccess, true, "NortaNiaOVPNQuit");
            if (IntPtr.Zero != eventHandle)
            {
                // ownsHandle is true, so Close on the wait handle also releases the native handle
                // returned by OpenEvent.
                var waitHandle = new ManualResetEvent(false) {SafeWaitHandle = new SafeWaitHandle(eventHandle, true)};
                waitHandle.Reset();
                while (waitHandle.WaitOne(100))
                {
                    if (OnDebugDataAvailable != null)
                        OnDebugDataAvailable("RESET EVENT");
                    waitHandle.Reset();
                }
                waitHandle.Close();
            }

            _mUserCaPath = userCertificateBasePath;
            _mCaPath = caCertificateBasePath;
            _mKeyPath = keyBasePath;
            _mUserKeyPath = UserKeyBasePath;

            // The file names are fixed. auth.key and acc.tmp come from the user key directory, and
            // acc.tmp is not checked for existence below.
            string caPath = Path.Combine(_mCaPath, "ca.crt");
            string certificatePath = Path.Combine(_mUserCaPath, "cert.crt");
            string keyPath = Path.Combine(_mKeyPath, "key.key");
            string tlsAuthPath = Path.Combine(_mUserKeyPath, "auth.key");
            string accountPath = Path.Combine(_mUserKeyPath, "acc.tmp");

            if (!File.Exists(caPath) || !File.Exists(certificatePath) || !File.Exists(keyPath) ||
                !File.Exists(tlsAuthPath))
            {
                HandleCertificateLoadError();
                return false;
            }


            var openVpnParams = new StringBuilder();

            // Stored for Management_HandleAuth, which sends them only when OpenVPN asks through
            // the management interface.
            _mUserName = userName;
            _mPassword = userPassword;

            //Add remote host
            openVpnParams.AppendFormat(
                "--remote {0} {1} --service NortaNiaOVPNQuit --management 127.0.0.1 {4} --management-hold --management-query-passwords --ca \"{2}\" --cert \"{3}\" --key \"{5}\" --tls-auth \"{6}\" --auth-user-pass \"{7}\"",
                serverIp, serverPort,
                caPath, certificatePath,
                _mOpenVpnManagementPort, keyPath,
                tlsAuthPath, accountPath);

            // def1 adds routes that cover the whole address space, so all traffic goes through the
            // tunnel.
            if (addDefaultRoutes)
                openVpnParams.Append(" --redirect-gateway def1");

            if (string.IsNullOrEmpty(connectionString))
                return false;
            //Add Connection String
            openVpnParams.Append(" ").Append(connectionString);

            if (routingExceptions != null)
            {
                var added = new List<HelperFunctions.IpAddresssWithMask>();
                foreach (HelperFunctions.IpAddresssWithMask ipAdr in routingExceptions)
                {
                    if (!added.Contains(ipAdr))
                    {
                        openVpnParams.AppendFormat(" --route {0} {1} net_gateway default", ipAdr.Ip, ipAdr.Mask);
                        added.Add(ipAdr);
                    }
                }
                added.Clear();
            }

            //Add Proxy Server Commands
            DeleteAuthFile();
            _mAuthFile = string.Empty;
            if (proxy.ProxyType != ProxyServerType.None)
            {
                if (proxy.ProxyType == ProxyServerType.Http)
                {
                    openVpnParams.AppendFormat(" --http-proxy {0} {1}", proxy.ProxyAdress, proxy.ProxyPort);
                    if (proxy.ProxyAuth != ProxyAuthType.None)
                    {
                        // The file holds the user name on the first line and the password on the
                        // second. Its path follows the proxy address and port in the --http-proxy
                        // option, with basic or ntlm after it.
                        _mAuthFile = HelperFunctions.GetTempFile("txt", false);
                        File.WriteAllLines(_mAuthFile, new[] {proxy.ProxyUser, proxy.ProxyPass});
                        if (proxy.ProxyAuth == ProxyAuthType.Basic)
                            openVpnParams.AppendFormat(" \"{0}\" basic", _mAuthFile);
                        else if (proxy.ProxyAuth == ProxyAuthType.Ntlm)
                            openVpnParams.AppendFormat(" \"{0}\" ntlm", _mAuthFile);
                    }
                }
                else if (proxy.ProxyType == ProxyServerType.Socks5)
                {
                    // No credentials are passed for a SOCKS5 proxy.
                    openVpnParams.AppendFormat(" --socks-proxy {0} {1}", proxy.ProxyAdress, proxy.ProxyPort);
                }
            }

            return ExecOpenVpn(openVpnParams.ToString().Trim());
        }

        /// <summary>
        /// Starts OpenVPN from a config file and skips the certificate checks. If OpenVPN asks for
        /// credentials, the management thread sends whatever the other overload stored last.
        /// </summary>
        public bool ConnectToVpnServer(string config)
        {
            if (_mOpenVpnEx != null)
            {
                _mOpenVpnEx.OutputDataReceived -= m_OpenVPNEx_OutputDataReceived;
                _mOpenVpnEx.Exited -= _mOpenVpnEx_Exited;
            }
            _mSendDisconnectedEvent = false;

            if (OnDebugDataAvailable != null)
                OnDebugDataAvailable("######################### STARTING A NEW CONNECTION #########################");

            //We need to open the Event and Set it again to Close it, so the running OPENVPN intance gets the close event
            IntPtr eventHandle = OpenEvent(EventAllAccess, true, "NortaNiaOVPNQuit");
            if (IntPtr.Zero != eventHandle)
            {
                var waitHandle = new ManualResetEvent(false) { SafeWaitHandle = new SafeWaitHandle(eventHandle, true) };
                waitHandle.Reset();
                while (waitHandle.WaitOne(100))
                {
                    if (OnDebugDataAvailable != null)
                        OnDebugDataAvailable("RESET EVENT");
                    waitHandle.Reset();
                }
                waitHandle.Close();
            }

            var openVpnParams = new StringBuilder();


            //Add remote host
            openVpnParams.AppendFormat(
                "--config \"{0}\" --service NortaNiaOVPNQuit --management 127.0.0.1 {1} --management-hold --management-query-passwords",
                config, _mOpenVpnManagementPort);

            return ExecOpenVpn(openVpnParams.ToString().Trim());
        }

        /// <summary>
        /// Failures are only reported. The field is not cleared here, so the caller decides whether
        /// to forget the path.
        /// </summary>
        private void DeleteAuthFile()
        {
            if (!string.IsNullOrEmpty(_mAuthFile) && File.Exists(_mAuthFile))
                try
                {
                    File.Delete(_mAuthFile);
                }
                catch (Exception e)
                {
                    if (OnDebugDataAvailable != null)
                        OnDebugDataAvailable("COULD NOT DELETE AUTHFILE: " + e.Message);
                }
        }

        /// <summary>
        /// Returns false at once if a disconnect already ran since the last launch; otherwise it
        /// returns whether the quit event could be opened. The call blocks for up to 30 seconds,
        /// including when it is called from output or management handlers. sendDisconnectEvent
        /// controls whether OnDisconnected can follow.
        /// </summary>
        public bool DisconnectFromVpnServer(bool sendDisconnectEvent = true)
        {
            // The guard also stops recursion, because HandleExiting can call back into this
            // method.
            if (_exitOpenVpn)
                return false;

            _exitOpenVpn = true;

            _mSendDisconnectedEvent = sendDisconnectEvent;
            ConnectStatus = ConnectionStatus.Disconnecting;


            //Send Exit via Event
            IntPtr sigusr1Event = OpenEvent(EventAllAccess, true, "NortaNiaOVPNQuit");
            //Set the NortaNiaOVPNQuit as signaled
            if (IntPtr.Zero != sigusr1Event)
            {
                var waitHandle = new ManualResetEvent(false) { SafeWaitHandle = new SafeWaitHandle(sigusr1Event, true) };
                waitHandle.Set();
                waitHandle.Close();
            }

            if (_mOpenVpnEx != null)
            {
                try
                {
                    if (!_mOpenVpnEx.HasExited)
                    {
                        if (!_mOpenVpnEx.WaitForExit(30000))
                        {
                            try
                            {
                                _mOpenVpnEx.Kill();
                                // Nulling the process skips the block below. HandleExiting then
                                // sees Disconnecting and raises OnDisconnected if requested.
                                _mOpenVpnEx = null;
                                if (sendDisconnectEvent)
                                    HandleExiting();
                            }
                            catch (Exception e)
                            {
                                if (OnDebugDataAvailable != null)
                                    OnDebugDataAvailable("COULD NOT KILL PROCESS: " + e.Message);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //ignore all errors here
                }
            }

            //Forcing Tap Diconnect Event
            if (sendDisconnectEvent && _mOpenVpnEx != null)
            {
                // The status is forced to NotConnected first, so HandleExiting only deletes the
                // credential file and raises nothing. OnDisconnected for a clean exit therefore
                // comes from the Exited callback, if it ran while the state was still
                // Disconnecting.
                try
                {
                    if (_mOpenVpnEx.HasExited)
                    {
                        ConnectStatus = ConnectionStatus.NotConnected;
                        HandleExiting();
                    }
                }
                catch (Exception)
                {
                    //ignore all errors here
                }
            }


            // A true result means only that the quit event existed and was set, not that the
            // process has exited.
            return IntPtr.Zero != sigusr1Event;
        }

        /// <summary>
        /// Runs on process exit. Disconnecting becomes NotConnected and raises OnDisconnected when
        /// requested. Connected reports a dropped connection, plus OnDisconnected when requested.
        /// Any other state is left to the output and management handlers.
        /// </summary>
        private void _mOpenVpnEx_Exited(object sender, EventArgs e)
        {
            switch (_mConnectionStatus)
            {
                case ConnectionStatus.Disconnecting:
                    _mConnectionStatus = ConnectionStatus.NotConnected;
                    if (_mSendDisconnectedEvent)
                        if (OnDisconnected != null)
                            OnDisconnected(this);
                    break;
                case ConnectionStatus.Connected:
                    // A late exit line in the output then finds NotConnected and reports nothing.
                    _mConnectionStatus = ConnectionStatus.NotConnected;
                    if (OnConnectionDropped != null)
                        OnConnectionDropped(this);

                    if (_mSendDisconnectedEvent)
                    {
                        Thread.Sleep(100);
                        if (OnDisconnected != null)
                            OnDisconnected(this);
                    }

                    break;
            }
        }

        /// <summary>
        /// Every non-blank line goes to OnDebugDataAvailable first. Matching is a case-insensitive
        /// substring test in which the first hit wins, so order matters: "Initialization Sequence
        /// Completed with errors" must be tested before the plain phrase it contains.
        /// </summary>
        private void m_OpenVPNEx_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e?.Data?.Trim()))
                return;

            HandleDebugData(e.Data);
            if (e.Data.IndexOf("SIGTERM[hard,] received, process exiting", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleSigtermHard();
                return;
            }
            if (e.Data.IndexOf("TLS Error: ", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleTlsError();
                return;
            }
            // Soft restarts from ping timeout, connection reset and decryption errors, along with
            // the connect-timeout retry line below, are all handled as an inactivity timeout.
            if (e.Data.IndexOf("SIGUSR1[soft,ping-restart]", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleInactivityTimeOut();
                return;
            }
            if (e.Data.IndexOf("SIGUSR1[soft,connection-reset]", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleInactivityTimeOut();
                return;
            }
            if (e.Data.IndexOf("SIGUSR1[soft,decryption-error]", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleInactivityTimeOut();
                return;
            }
            if (
                e.Data.IndexOf("failed, will try again in 5 seconds: Connection timed out (WSAETIMEDOUT)",
                    StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleInactivityTimeOut();
                return;
            }
            if (e.Data.IndexOf("SIGTERM[soft,auth-failure]", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleAuthError();
                return;
            }
            if (e.Data.IndexOf("AUTH: Received control message: AUTH_FAILED", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleAuthError();
                return;
            }
            // This broad fragment matches any "Cannot load" message, such as for a certificate or
            // key file.
            if (e.Data.IndexOf("Cannot load", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleCertificateLoadError();
                return;
            }
            if (e.Data.IndexOf("Error: private key password verification failed",
                StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleCertificateLoadError();
                return;
            }
            // Both an outdated TAP driver and a missing TAP adapter raise OnTapUpdateRequired.
            if (e.Data.IndexOf("This version of OpenVPN requires a TAP-Win32 driver that is at least version",
                StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleTapUpdateRequired();
                return;
            }
            if (e.Data.IndexOf("There are no TAP-Windows adapters on this system",
                StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleTapUpdateRequired();
                return;
            }
            if (e.Data.IndexOf("All TAP-Windows adapters on this system are currently in use",
                StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleAllTapInUse();
                return;
            }
            // A bind failure picks a new random port for the next launch. Nothing is retried here;
            // OnNeedsReconnect asks the caller to connect again.
            if (e.Data.IndexOf("Socket bind failed on local address", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleManagementPortInUse();
                return;
            }
            // Both fragments are reported as an MTU problem; the connection is not stopped.
            if (e.Data.IndexOf("ERROR_GEN_FAILURE", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleMtuTooHighError();
                return;
            }
            if (e.Data.IndexOf("Replay-window backtrack occurred", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleMtuTooHighError();
                return;
            }
            if (e.Data.IndexOf("ERROR: netsh command failed: returned error code 1",
                StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleDynamicAdapterError();
                return;
            }
            if (e.Data.IndexOf("Options error:", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleOptionsError();
                return;
            }
            // A fatal exit is handled like any other exit, keyed on the current state.
            if (e.Data.IndexOf("Exiting due to fatal error", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleExiting();
                return;
            }
            if (e.Data.IndexOf("Initialization Sequence Completed with errors",
                StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleInitCompleteWithErrors();
                return;
            }
            if (e.Data.IndexOf("Initialization Sequence Completed", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HandleInitComplete();
            }
        }

        /// <summary>
        /// Only reports the netsh failure; the state and the process are left as they are.
        /// </summary>
        private void HandleDynamicAdapterError()
        {
            if (OnNetShError != null)
                OnNetShError(this);
        }

        /// <summary>
        /// The status is cleared before disconnecting, and passing false means the resulting exit
        /// raises no OnDisconnected. OnOptionsError can wait up to 30 seconds for that disconnect.
        /// </summary>
        private void HandleOptionsError()
        {
            ConnectStatus = ConnectionStatus.NotConnected;
            DisconnectFromVpnServer(false);
            if (OnOptionsError != null)
                OnOptionsError(this);
        }

        private void HandleMtuTooHighError()
        {
            if (OnMtuError != null)
                OnMtuError(this);
        }

        /// <summary>
        /// Only the status changes. Stopping the process is left to the later exit handling or to
        /// the caller.
        /// </summary>
        private void HandleAuthError()
        {
            ConnectStatus = ConnectionStatus.NotConnected;
            if (OnAuthError != null)
                OnAuthError(this);
        }

        private void HandleDebugData(string aDataLine)
        {
            if (OnDebugDataAvailable != null)
                OnDebugDataAvailable(aDataLine);
        }

        private void HandleTapUpdateRequired()
        {
            if (OnTapUpdateRequired != null)
                OnTapUpdateRequired(this);
        }

        private void HandleAllTapInUse()
        {
            if (OnTapInUse != null)
                OnTapInUse(this);
        }

        /// <summary>
        /// Called both before launch, for a missing file, and from output lines. GeneralError is
        /// reported only while the process is alive, because the getter reports NotConnected
        /// otherwise.
        /// </summary>
        private void HandleCertificateLoadError()
        {
            ConnectStatus = ConnectionStatus.GeneralError;
            if (OnCertificateMissing != null)
                OnCertificateMissing(this);
        }

        /// <summary>
        /// Exit notices can come from output lines, the management STATE line and
        /// DisconnectFromVpnServer. After the first one sets NotConnected, later ones only delete
        /// the credential file, so each outcome event is raised once. Connecting is treated as an
        /// unreachable server, Disconnecting as a requested disconnect, and any other state as a
        /// dropped connection.
        /// </summary>
        private void HandleExiting()
        {
            DeleteAuthFile();

            if (_mConnectionStatus == ConnectionStatus.NotConnected)
                return;
            switch (_mConnectionStatus)
            {
                case(ConnectionStatus.Connecting):
                    _mConnectionStatus = ConnectionStatus.NotConnected;
                    if (OnServerNotReachable != null)
                        OnServerNotReachable(this);
                    if (OnVpnExited != null)
                        OnVpnExited(this);
                    // The state is NotConnected by now, but DisconnectFromVpnServer sets
                    // Disconnecting again. With true passed, the Exited callback may still raise
                    // OnDisconnected.
                    DisconnectFromVpnServer(true);
                    break;
                case(ConnectionStatus.Disconnecting):
                    _mConnectionStatus = ConnectionStatus.NotConnected;
                    if (_mSendDisconnectedEvent)
                        if (OnDisconnected != null)
                            OnDisconnected(this);
                    break;
                default:
                    _mConnectionStatus = ConnectionStatus.NotConnected;
                    if (OnConnectionDropped != null)
                        OnConnectionDropped(this);
                    if (OnVpnExited != null)
                        OnVpnExited(this);
                    DisconnectFromVpnServer(false);
                    break;
            }
            
            
        }
        /// <summary>
        /// The Disconnecting check keeps a late completion line from flipping a connection that is
        /// shutting down back to Connected.
        /// </summary>
        private void HandleInitComplete()
        {
            if (ConnectStatus != ConnectionStatus.Disconnecting)
            {
                ConnectStatus = ConnectionStatus.Connected;
                if (OnConnected != null)
                    OnConnected(this);
            }
        }

        /// <summary>
        /// Unlike HandleInitComplete, this does not check for Disconnecting.
        /// </summary>
        private void HandleInitCompleteWithErrors()
        {
            ConnectStatus = ConnectionStatus.ConnectedWithErrors;
            if (OnConnectedWithErrors != null)
                OnConnectedWithErrors(this);
        }

        private void HandleSigtermHard()
        {
            HandleExiting();
        }

        /// <summary>
        /// Repeated TLS error lines act only once, because the first sets NotConnected. Passing
        /// false means the following exit raises no OnDisconnected.
        /// </summary>
        private void HandleTlsError()
        {
            if (ConnectStatus == ConnectionStatus.NotConnected)
                return;
            ConnectStatus = ConnectionStatus.NotConnected;
            if (OnTlsError != null)
                OnTlsError(this);
            DisconnectFromVpnServer(false);
        }


        /// <summary>
        /// OnTimeOut is raised only while a connection is being made or is up. The optional
        /// disconnect uses signal, which every call here leaves false, so OnDisconnected is not
        /// raised.
        /// </summary>
        private void HandleInactivityTimeOut(bool signal = false)
        {
            switch (_mConnectionStatus)
            {
                case ConnectionStatus.NotConnected:
                    break;
                case ConnectionStatus.Disconnecting:
                    break;
                default:
                    if (OnTimeOut != null)
                        OnTimeOut(this);
                    break;
            }
            if (DisconnectOnDroppedConnection)
                DisconnectFromVpnServer(signal);
        }

        /// <summary>
        /// The process that failed to bind is not stopped here.
        /// </summary>
        private void HandleManagementPortInUse()
        {
            RandOpenVpnPort();
            if (OnNeedsReconnect != null)
                OnNeedsReconnect(this);
        }

        #endregion

        #region Openvpn Management Interface Handling

        private void HandleOpenVpnManagementThreaded()
        {
            _mManagementThread = new Thread(HandleOpenVpnManagement);
            _mManagementThread.Start();
        }

        /// <summary>
        /// Connect attempts repeat every 500 ms. The counter passes 20 after the 21st failure,
        /// giving about 10.5 s of sleeping before the thread gives up. A user cancel sets it to 999
        /// so the loop exits after the first failure that follows.
        /// </summary>
        private void HandleOpenVpnManagement()
        {
            int connectCounter = 0;
            TcpClient client;
            try
            {
                client = new TcpClient();
            }
            catch (Exception e)
            {
                if (OnDebugDataAvailable != null)
                    OnDebugDataAvailable("COULD NOT CREATE MANAGEMENT SOCKET: " + e.Message);
                return;
            }
            while (!client.Connected)
            {
                try
                {
                    client.Connect("127.0.0.1", _mOpenVpnManagementPort);
                }
                catch (Exception e)
                {
                    if (OnDebugDataAvailable != null)
                        OnDebugDataAvailable("COULD NOT CONNECT TO MANAGEMENT SOCKET: " + e.Message);
                    //User Cancelled
                    if (_exitOpenVpn)
                        connectCounter = 999;
                    else
                    {
                        connectCounter++;
                        Thread.Sleep(500);
                    }
                }
                if (connectCounter > 20)
                {
                    client.Close();
                    return;
                }
            }

            try
            {
                //Open Reader and writer for management interface
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII))
                {
                    try
                    {
                        if (client.Connected)
                        {
                            // "bytecount 1" asks for a BYTECOUNT line every second, and "state on"
                            // turns on live STATE notices.
                            writer.WriteLine("bytecount 1");
                            writer.WriteLine("state on");
                        }
                        string lineString;
                        // The loop ends when OpenVPN closes the socket, since ReadLine then
                        // returns null, or when a handler throws into the catch below.
                        while (client.Connected && (lineString = reader.ReadLine()) != null)
                        {
                            if (string.IsNullOrEmpty(lineString))
                                continue;
                            if (lineString.Contains("HOLD:Waiting for hold release"))
                                Management_HandleHoldRelease(writer);
                            else if (lineString.Contains("PASSWORD:Need 'Auth' username/password"))
                                Management_HandleAuth(writer);
                            else if (lineString.Contains(">BYTECOUNT:"))
                                Management_HandleByteCount(lineString);
                            else if (lineString.Contains(">STATE:"))
                            {
                                if (OnDebugDataAvailable != null)
                                    OnDebugDataAvailable("--> MANAGEMENT STATE CHANGE: " + lineString);
                                Management_HandleState(lineString);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (OnDebugDataAvailable != null)
                            OnDebugDataAvailable("MANAGEMENT EX: " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                if (OnDebugDataAvailable != null)
                    OnDebugDataAvailable("MANAGEMENT EX GLOBAL: " + e.Message);
            }
            if (client.Connected)
                client.Close();
        }

        /// <summary>
        /// A line such as "&gt;STATE:123,EXITING,SIGTERM" gives state EXITING and condition
        /// SIGTERM, which triggers HandleExiting. token[1] needs at least one comma. auth-failure
        /// exits are skipped here because the output parser already reports them through
        /// HandleAuthError.
        /// </summary>
        private void Management_HandleState(string line)
        {
            string[] token = line.Split(',');
            string state = token[1];
            string condition = "";
            if (token.Length >= 3)
                condition = token[2];
            switch (state)
            {
                case "EXITING":
                    if (!condition.Equals("auth-failure", StringComparison.CurrentCultureIgnoreCase))
                    {
                        HandleExiting();
                    }
                    break;
            }
        }

        /// <summary>
        /// Counts are forwarded only while ConnectStatus is Connected, so ConnectedWithErrors sends
        /// none. For "&gt;BYTECOUNT:1024,2048" the handler gets 1024 received and 2048 sent, and a
        /// missing number becomes 0 through TryParse.
        /// </summary>
        private void Management_HandleByteCount(string line)
        {
            if (ConnectStatus != ConnectionStatus.Connected)
                return;
            Match matchByteCount = _mByteCountRegEx.Match(line);
            ulong.TryParse(matchByteCount.Groups[1].Value, out var bytesReceived);
            ulong.TryParse(matchByteCount.Groups[2].Value, out var bytesSend);
            TrafficDataEvent handler = OnTrafficDataAvailable;
            if (handler != null) handler(bytesReceived, bytesSend);
        }

        /// <summary>
        /// Lets OpenVPN continue past the wait imposed by --management-hold. The Flush also sends
        /// the buffered setup commands.
        /// </summary>
        private void Management_HandleHoldRelease(StreamWriter writer)
        {
            try
            {
                writer.WriteLine("hold release");
                writer.Flush();
            }
            catch (Exception e)
            {
                if (OnDebugDataAvailable != null)
                    OnDebugDataAvailable("COULD NOT SEND HOLD RELEASE: " + e.Message);
            }
        }

        /// <summary>
        /// Answers the "Auth" realm prompt with the stored credentials, formatted by
        /// HelperFunctions.ToLiteral.
        /// </summary>
        private void Management_HandleAuth(StreamWriter writer)
        {
            try
            {
                writer.WriteLine("username \"Auth\" {0}", HelperFunctions.ToLiteral(_mUserName));
                writer.WriteLine("password \"Auth\" {0}", HelperFunctions.ToLiteral(_mPassword));
                writer.Flush();
            }
            catch (Exception e)
            {
                if (OnDebugDataAvailable != null)
                    OnDebugDataAvailable("COULD NOT HANDLE AUTH DATA: " + e.Message);
            }
        }

        #endregion

        #region Delegates

        public delegate void DebugDataEvent(string debugData);

        public delegate void NotifyEvent(object sender);

        /// <summary>
        /// The two arguments are the received and sent byte counts read from a BYTECOUNT line.
        /// </summary>
        public delegate void TrafficDataEvent(ulong bytesReceived, ulong bytesSend);

        #endregion

        #region Connection Params

        /// <summary>
        /// Used both in the --management argument and by the management thread's connect. It is
        /// re-randomized only by the constructor and by HandleManagementPortInUse.
        /// </summary>
        private int _mOpenVpnManagementPort;

        /// <summary>
        /// The * quantifiers allow empty groups, which Management_HandleByteCount turns into 0.
        /// </summary>
        private readonly Regex _mByteCountRegEx = new Regex(">BYTECOUNT:([0-9]*),([0-9]*)");
        private string _mPassword;
        private string _mUserName;

        #endregion
    }
}
