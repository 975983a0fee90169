/*
 * Dials and hangs up a Windows RAS VPN connection through the DotRas library, over PPTP or L2TP,
 * using an entry kept in the all-users phone book. ConnectToDotRas writes the server address into
 * the entry and starts an asynchronous dial. The DialCompleted callback sorts the outcome into the
 * auth-error, connected, timeout or disconnected handlers, which update the stored status and
 * raise the matching event. ConnectStatus reads live state from the connection and dialer; the
 * stored status is consulted only by the handlers. DisconnectFromDotRas cancels a busy dial or
 * hangs up the connection found by the last dial's handle, as Dispose also does.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using System.Windows;
using DotRas;

namespace BrivaTia.VPNServices
{
    public sealed class DotRas : IDisposable
    {
        /// <summary>
        /// Written by the ConnectStatus setter; the getter never reads it. HandleInitComplete and
        /// HandleDisconnected test it to decide whether to raise their events.
        /// </summary>
        private ConnectionStatus _mConnectionStatus;
        private Thread _mManagementThread;
        private string _mPassword;
        private string _mUserName;
        private string _mPhoneBookPath;
        /// <summary>
        /// Handle returned by the most recent DialAsync; DisconnectFromDotRas and Dispose look up
        /// the live connection through it.
        /// </summary>
        private RasHandle connectionHandle;
        /// <summary>
        /// Last known connection; while it is null ConnectStatus reports NotConnected. It is
        /// replaced when a dial connects, and on disconnect and dispose by a lookup on
        /// connectionHandle.
        /// </summary>
        private RasConnection connection;
        /// <summary>
        /// Replaced by a new instance on each ConnectToDotRas call, so IsBusy and DialAsyncCancel
        /// act on the latest dial.
        /// </summary>
        private RasDialer Dialer;
        /// <summary>
        /// Opened on the all-users phone-book path by the constructor; both VPN entries are created
        /// and looked up here, and its path is handed to the dialer.
        /// </summary>
        RasPhoneBook AllUsersPhoneBook = new RasPhoneBook();
        /// <summary>
        ///     Connection is not Authorized event
        /// </summary>
        public event NotifyEvent OnAuthError;

        /// <summary>
        ///     Connection is not Authorized event handler
        /// </summary>
        private void HandleAuthError()
        {
            ConnectStatus = ConnectionStatus.NotConnected;
            if (OnAuthError != null)
                OnAuthError(this);
        }

        /// <summary>
        ///     Connection is opned event
        /// </summary>
        public event NotifyEvent OnConnected;

        /// <summary>
        ///     Connection is open event handler
        /// </summary>
        private void HandleInitComplete()
        {
            // A dial that completes after DisconnectFromDotRas has begun does not raise
            // OnConnected. The stored status is read, as the getter reports the live connection.
            if (_mConnectionStatus != ConnectionStatus.Disconnecting)
            {
                ConnectStatus = ConnectionStatus.Connected;
                if (OnConnected != null)
                    OnConnected(this);
            }
        }

        /// <summary>
        ///     Connection is closed event
        /// </summary>
        public event NotifyEvent OnDisconnected;

        /// <summary>
        ///     Connection is close event handler
        /// </summary>
        private void HandleDisconnected()
        {
            // OnDisconnected is raised only when the stored status is not already NotConnected, so
            // a dial that is cancelled and then reported raises it once.
            if (_mConnectionStatus != ConnectionStatus.NotConnected)
            {
                ConnectStatus = ConnectionStatus.NotConnected;
                if (OnDisconnected != null)
                    OnDisconnected(this);
            }
        }

        /// <summary>
        ///     Debug event
        /// </summary>
        public event DebugDataEvent OnDebugDataAvailable;

        /// <summary>
        ///     Debug event handler
        /// </summary>
        /// <param name="aDataLine">Debug data</param>
        private void HandleDebugData(string aDataLine)
        {
            if (OnDebugDataAvailable != null)
                OnDebugDataAvailable(aDataLine);
        }

        /// <summary>
        ///     Connection Timeout event
        /// </summary>
        public event NotifyEvent onTimeOut;

        /// <summary>
        ///     Connection Timeout event handler
        /// </summary>
        private void HandleTimeout()
        {
            // Timeout is kept only in the stored status; the getter still reports from the
            // connection and dialer.
            ConnectStatus = ConnectionStatus.Timeout;
            if (onTimeOut != null)
                onTimeOut(this);
        }

        /// <summary>
        ///     Gets the state of the connection
        /// </summary>
        public ConnectionStatus ConnectStatus
        {
            get
            {
                // Checks run in order: no connection, a dial in progress, then an open handle.
                // Example: after a successful dial connection is set and the dialer is idle, so an
                // open handle yields Connected; once the handle is closed the result is
                // NotConnected.
                if (connection == null)
                    return ConnectionStatus.NotConnected;

                if (Dialer.IsBusy)
                    return ConnectionStatus.Connecting;

                if (connection.Handle.IsClosed == false)
                {
                    // Refreshes connection from the active connection of its own handle; the
                    // status call throws once that connection is gone.
                    connection = RasConnection.GetActiveConnectionByHandle(connection.Handle) ?? connection;
                    // Its return value is discarded, so callers of the getter must be ready for
                    // the exception it can raise.
                    connection.GetConnectionStatus();
                    return ConnectionStatus.Connected;
                }

                return ConnectionStatus.NotConnected;
            }
            // Setting only records the value in _mConnectionStatus; it does not change what the
            // getter returns.
            private set
            {
                _mConnectionStatus = value;
            }
        }

        /// <summary>
        /// Hangs up the active RAS connection of the last dial, if any. Failures are reported only
        /// through the debug event.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // connectionHandle belongs to the last DialAsync; if no active connection matches
                // it, nothing is hung up.
                connection = RasConnection.GetActiveConnectionByHandle(connectionHandle);
                if (connection != null )
                connection.HangUp();
            }
            catch (Exception e)
            {
                if (OnDebugDataAvailable != null)
                    OnDebugDataAvailable("COULD NOT CLOSE DOT RAS CONNECTION: " + e.Message);
            }
        }

        public DotRas()
        {
            // Sets only the stored status; the getter already reports NotConnected because
            // connection is still null.
            ConnectStatus = ConnectionStatus.NotConnected;
            // CreatePPTP and CreateL2TP read and add entries in this phone book, so it must be
            // open first; a failure here is not caught and leaves the constructor.
            AllUsersPhoneBook.Open(RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers));
        }

        /// <summary>
        /// Outcomes are checked in order: error, connected, timed out, and otherwise not connected,
        /// as for a cancelled dial.
        /// </summary>
        private void Dialer_DialCompleted(object sender, DialCompletedEventArgs e)
        {
            // Every dial error, whatever its cause, is reported as an auth error; its message goes
            // to the debug event after OnAuthError is raised.
            if (e.Error != null)
            {
                HandleAuthError();
                HandleDebugData(e.Error.Message);
                return;
            }

            if (e.Connected)
            {
                // connected: the status getter follows the connection of this dial's handle.
                connection = RasConnection.GetActiveConnectionByHandle(e.Handle);
                HandleInitComplete();
                return;
            }
            else if (e.TimedOut)
            {
                HandleTimeout();
                return;
            }

            // Reached only when the dial neither failed, connected nor timed out;
            // HandleDisconnected raises OnDisconnected only if the stored status is not already
            // NotConnected.
            if (!e.Connected)
            {
                HandleDisconnected();
                return;
            }
        }

        /// <summary>
        /// Starts a dial and returns without waiting: true means the dial was started, false that
        /// building the entry or starting the dial threw, leaving GeneralError stored. The outcome
        /// arrives later through the events. type must equal "pptp" exactly to choose PPTP; any
        /// other value, including null, dials L2TP.
        /// </summary>
        public bool ConnectToDotRas(string ip, string username, string password, string type)
        {
            var ret = true;
            Dialer = new RasDialer();
            Dialer.DialCompleted += Dialer_DialCompleted;

            try
            {
                // A still-open connection from an earlier dial is hung up before the entry is
                // reused; failures only reach the debug event and the new dial goes ahead.
                if (connection != null)
                {
                    try
                    {
                        if (!connection.Handle.IsClosed)
                            connection.HangUp();
                    }
                    catch (Exception e)
                    {
                        OnDebugDataAvailable?.Invoke("RESTARTING A NEW DOTRAS CONNECTION WHILE CONNECTION WAS NOT NULL EX " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                OnDebugDataAvailable?.Invoke("CANT GET ACTIVE CONNECTION " + e.Message);
            }

            try
            {
                if (type == "pptp")
                {
                    //using pptp not l2tp
                    var entry = CreatePPTP();
                    // A new entry holds a fixed address, so the server address is written here and
                    // saved with Update before dialing.
                    entry.PhoneNumber = ip;
                    entry.VpnStrategy = RasVpnStrategy.PptpOnly;
                    entry.Device = RasDevice.GetDeviceByName("(PPTP)", RasDeviceType.Vpn);
                    entry.Update();
                    Dialer.EntryName = "BRABEZA PPTP";
                    Dialer.PhoneBookPath = AllUsersPhoneBook.Path;
                    Dialer.Credentials = new NetworkCredential(username, password);
                    // The stored status stays Connecting until Dialer_DialCompleted or
                    // DisconnectFromDotRas changes it.
                    ConnectStatus = ConnectionStatus.Connecting;
                    connectionHandle = Dialer.DialAsync();
                }
                else
                {
                    // Any type other than "pptp" reaches this branch; it mirrors the PPTP branch
                    // with the L2TP entry, strategy and device.
                    var entry = CreateL2TP();
                    entry.PhoneNumber = ip;
                    entry.VpnStrategy = RasVpnStrategy.L2tpOnly;
                    entry.Device = RasDevice.GetDeviceByName("(L2TP)", RasDeviceType.Vpn);
                    entry.Update();
                    Dialer.EntryName = "BRABEZA L2TP";
                    Dialer.PhoneBookPath = AllUsersPhoneBook.Path;
                    Dialer.Credentials = new NetworkCredential(username, password);
                    ConnectStatus = ConnectionStatus.Connecting;
                    connectionHandle = Dialer.DialAsync();
                }
            }
            catch (Exception)
            {
                ConnectStatus = ConnectionStatus.GeneralError;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// The stored status stays Disconnecting on the paths that find nothing to stop or that
        /// fail; only a successful cancel or hang-up sets it to NotConnected.
        /// </summary>
        public void DisconnectFromDotRas()
        {
            ConnectStatus = ConnectionStatus.Disconnecting;
            OnDebugDataAvailable?.Invoke( "######################### DISCONNECTING FROM DOTRAS CONNECTION #########################");

            if (connectionHandle != null)
            {
                // The connection is looked up by the last dial's handle; if none is found, nothing
                // is cancelled or hung up, even while a dial is in progress.
                connection = RasConnection.GetActiveConnectionByHandle(connectionHandle);
                if (connection != null)
                {
                    if (Dialer.IsBusy == true)
                    {
                        try
                        {
                            // OnDisconnected is raised here at once, not when the cancelled dial
                            // reports back.
                            Dialer.DialAsyncCancel();
                            HandleDisconnected();
                            ConnectStatus = ConnectionStatus.NotConnected;
                        }
                        catch (Exception e)
                        {
                            OnDebugDataAvailable?.Invoke("CANT CANCEL DIAL DOTRAS CONNECTION : " + e.Message);
                        }
                    }
                    else   
                    {
                        try
                        {
                            // A connection whose handle is already closed is left alone and no
                            // OnDisconnected is raised.
                            if (connection.Handle.IsClosed == false)
                            {
                                connection.HangUp();
                                HandleDisconnected();
                                ConnectStatus = ConnectionStatus.NotConnected;
                            }
                        }
                        catch (Exception e)
                        {
                            OnDebugDataAvailable?.Invoke("CANT HANGUP DOTRAS CONNECTION WAS NOT NULL EX : " + e.Message);
                        }
                    }
                }
                else
                {
                    OnDebugDataAvailable?.Invoke("######################### CANT DISCONNECT DOTRAS IS ALREADY NULL CONNECTION #########################");
                    return;
                }

            }
            else
            {
                // Reached when no dial has yet returned a handle.
                OnDebugDataAvailable?.Invoke("######################### CONNECTION HANDLE IS NULL #########################");
            }
        }

        /// <summary>
        ///     Creates an entry in the phonebook to connect to VPN
        /// </summary>
        private RasEntry CreatePPTP()
        {
            // An existing entry of that name is returned unchanged; only a newly created one gets
            // the options below, with a fixed address that ConnectToDotRas overwrites. On any
            // failure GeneralError is stored and null is returned.
            RasEntry entry = new RasEntry("BRABEZA PPTP");
            try
            {
                if (!AllUsersPhoneBook.Entries.Contains("BRABEZA PPTP"))
                {
                    entry =
                    RasEntry.CreateVpnEntry(
                        "BRABEZA PPTP", "127.0.0.1",
                        RasVpnStrategy.PptpOnly, RasDevice.GetDeviceByName("(PPTP)", RasDeviceType.Vpn));
                    entry.Options.ReconnectIfDropped = false;
                    AllUsersPhoneBook.Entries.Add(entry);
                }
                else
                {
                    entry = AllUsersPhoneBook.Entries["BRABEZA PPTP"];
                }
            }
            catch (Exception)
            {
                ConnectStatus = ConnectionStatus.GeneralError;
                entry = null;
            }

            return entry;
        }

        private RasEntry CreateL2TP()
        {
            // Same lookup-or-create rule as CreatePPTP: the settings below apply only when the
            // entry is first created, so changing them has no effect where the entry already
            // exists.
            RasEntry entry = new RasEntry("BRABEZA L2TP");
            try
            {
                if (!AllUsersPhoneBook.Entries.Contains("BRABEZA L2TP"))
                {
                    entry =
                    RasEntry.CreateVpnEntry(
                        "BRABEZA L2TP", "127.0.0.1",
                        RasVpnStrategy.L2tpOnly, RasDevice.GetDeviceByName("(L2TP)", RasDeviceType.Vpn));
                    // Sets pre-shared-key use, required data encryption, and PAP as the only
                    // required authentication protocol.
                    entry.Options.UsePreSharedKey = true;

                    entry.Options.ReconnectIfDropped = false;

                    entry.EncryptionType = RasEncryptionType.Require;

                    entry.Options.RequireEap = false;
                    entry.Options.RequireDataEncryption = true;

                    entry.Options.RequireSpap = false;
                    entry.Options.RequireWin95MSChap = false;
                    entry.Options.RequireMSEncryptedPassword = false;
                    entry.Options.RequireMSChap2 = false;
                    entry.Options.RequireMSChap = false;
                    entry.Options.RequireChap = false;
                    entry.Options.RequirePap = true;
                    entry.Options.RequireEncryptedPassword = false;
                    entry.Options.UseLogOnCredentials = false;

                    // The entry is added to the phone book before its pre-shared key is stored
                    // with UpdateCredentials.
                    AllUsersPhoneBook.Entries.Add(entry);

                    entry.UpdateCredentials(RasPreSharedKey.Client, "PRE_SHARED_KEY_PLACEHOLDER");
                }
                else
                {
                    entry = AllUsersPhoneBook.Entries["BRABEZA L2TP"];
                }
            }
            catch (Exception)
            {
                ConnectStatus = ConnectionStatus.GeneralError;
                entry = null;
            }

            return entry;
        }

        /// <summary>
        ///     Debug delegate
        /// </summary>
        /// <param name="debugData"></param>
        public delegate void DebugDataEvent(string debugData);

        /// <summary>
        ///     Notify event delegate
        /// </summary>
        /// <param name="sender"></param>
        public delegate void NotifyEvent(object sender);
    }
}
