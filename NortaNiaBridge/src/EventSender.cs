/*
 * Acts as the client end of a duplex WCF named-pipe connection to a local service. Each public
 * command checks or rebuilds the pipe through TestAndReInitPipe, forwards to the channel in
 * _mProxy, and turns each failure into a plain default return plus a local event.
 * OnServiceNotReachable is raised for transport-type exceptions, OnServiceOutDated for service
 * faults, and other exceptions are only logged. Notifications pushed by the service arrive on the
 * INortaNiaComCallback methods, which relay them to the matching public events. The factory and
 * proxy fields are shared, and every command reads them after the pipe check replaces them.
 */
namespace NortaNiaBridge {
    using System;
    using System.ServiceModel;
    using BrivaTia;
    using BrivaTia.Helpers;
    using BrivaTia.VPNServices;
    
    
    /// <summary>
    /// With UseSynchronizationContext=false, callbacks run on WCF worker threads and not on the
    /// thread that created this object, so subscribers that touch UI must marshal the call
    /// themselves. Reentrant concurrency lets a handler that runs inside a callback call one of
    /// this class's commands (an outgoing call to the service) without deadlocking on the callback
    /// instance lock.
    /// </summary>
    [CallbackBehaviorAttribute(UseSynchronizationContext=false, ConcurrencyMode=ConcurrencyMode.Reentrant)]
    public class EventSender : INortaNiaComCallback, IDisposable {
        
        private readonly string _mPipeName;
        
        /// <summary>
        /// Replaced by every InitPipe call. Its State decides in TestAndReInitPipe whether a
        /// rebuild happens, and nothing in this class sets it back to null once it has been
        /// assigned.
        /// </summary>
        private DuplexChannelFactory<INortaNiaCom> _mPipeFactory;
        
        /// <summary>
        /// Stays null only until the first CreateChannel succeeds, and nothing in this class
        /// assigns null afterwards. The "_mProxy == null" branches in the commands are therefore
        /// reached only when no channel has been created since construction. A failed rebuild
        /// leaves the previous or newly created proxy in place.
        /// </summary>
        private INortaNiaCom _mProxy;
        
        /// <summary>
        /// Unlike the other delegates this one has no sender parameter, so subscribers get only the
        /// event arguments forwarded from the service callback.
        /// </summary>
        public delegate void ConnectionStatusChanged(ConnectionStatusChangedEventArgs e);
        
        public delegate void DebugDataAvailableEvent(object sender, string debugData);
        
        public delegate void TrafficChanged(object sender, TrafficChangeParams e);
        
        /// <summary>
        /// Shared by all parameterless notifications: the service-driven ones relayed by the
        /// callback methods and the locally raised status events below. The sender is always this
        /// EventSender instance.
        /// </summary>
        public delegate void NotifyEvent(object sender);
        
        public event EventSender.ConnectionStatusChanged OnConnectionStatusChangedEvent;
        
        public event EventSender.DebugDataAvailableEvent OnDebugDataAvailableEvent;
        
        public event EventSender.TrafficChanged OnTrafficChangedEvent;
        
        public event EventSender.NotifyEvent OnAuthErrorEvent;
        
        public event EventSender.NotifyEvent OnTimeOutEvent;
        
        public event EventSender.NotifyEvent OnCertificateMissingEvent;
        
        public event EventSender.NotifyEvent OnConnectionDroppedEvent;
        
        public event EventSender.NotifyEvent OnTapUpdateRequiredEvent;
        
        public event EventSender.NotifyEvent OnTapInUseEvent;
        
        public event EventSender.NotifyEvent OnTlsErrorEvent;
        
        public event EventSender.NotifyEvent OnMtuErrorEvent;
        
        public event EventSender.NotifyEvent OnNetShRouteErrorEvent;
        
        /// <summary>
        /// Raised locally and never by a service callback. It fires when InitPipe or a command
        /// catches a timeout, faulted-channel, endpoint-not-found or protocol exception, and when a
        /// command finds no proxy. One failing command may raise it twice: once from the rebuild
        /// inside TestAndReInitPipe and again from the command's own catch.
        /// </summary>
        public event EventSender.NotifyEvent OnServiceNotReachable;
        
        /// <summary>
        /// Raised for FaultException and, because typed faults derive from it, for any
        /// FaultException&lt;T&gt; too. InitPipe also raises it for ConfigurationErrorsException.
        /// The value returned alongside it is the same default a transport failure gives.
        /// </summary>
        public event EventSender.NotifyEvent OnServiceOutDated;
        
        /// <summary>
        /// Raised after every remote call that returned without an exception, and also at the end
        /// of each successful InitPipe. A command whose pipe check triggers a rebuild can therefore
        /// raise it twice.
        /// </summary>
        public event EventSender.NotifyEvent OnFunctionCallOk;
        
        public event EventSender.NotifyEvent OnClientUpdateAvailableEvent;
        
        /// <summary>
        /// Connects at once, before any handler can be attached, so events raised by this first
        /// InitPipe reach no subscriber. A failed first connect is visible only through the
        /// exception log or through the events of the next command, whose pipe check retries the
        /// connection.
        /// </summary>
        public EventSender(string pipeName="VExpressPipe") {
            this._mPipeName = pipeName;
            this.InitPipe();
        }
        
        /// <summary>
        /// Shuts the pipe through DisconnectFromService, which swallows every exception, so Dispose
        /// never throws. A command called afterwards still reconnects, because TestAndReInitPipe
        /// rebuilds whenever the factory is not open.
        /// </summary>
        public void Dispose() {
            this.DisconnectFromService();
        }
        
        private void InitPipe() {
            try {
                // The plain binding is only a template. Its elements are copied into the
                // CustomBinding below so the transport element can be tuned directly.
                NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding();
                System.ServiceModel.Channels.CustomBinding b = new System.ServiceModel.Channels.CustomBinding(pipeBinding);
                // Find returns null if the binding has no named-pipe transport element. The null
                // check skips the transport tuning in that case instead of throwing.
                System.ServiceModel.Channels.NamedPipeTransportBindingElement p = b.Elements.Find<System.ServiceModel.Channels.NamedPipeTransportBindingElement>();
                if ((p != null)) {
                    // 4194304 bytes is 4 × 1024 × 1024, that is 4 MiB. Replies and callback
                    // messages this side receives above that size are rejected by WCF instead of
                    // being delivered.
                    p.MaxReceivedMessageSize = 4194304;
                    // A pooled pipe connection may stay idle for 20 days before the pool drops it,
                    // so long gaps between commands do not force a new connection on each call.
                    p.ConnectionPoolSettings.IdleTimeout = TimeSpan.FromDays(20);
                }
                // These limits apply to the binding the factory actually uses. A call may block up
                // to 20 days before a TimeoutException, instead of the binding default of one
                // minute for sends.
                b.ReceiveTimeout = TimeSpan.FromDays(20);
                b.SendTimeout = TimeSpan.FromDays(20);
                pipeBinding.ReceiveTimeout = TimeSpan.FromDays(20);
                // This object is passed as the callback instance, which is how the service's
                // notifications reach the INortaNiaComCallback methods below.
                this._mPipeFactory = new DuplexChannelFactory<INortaNiaCom>(this, b, new EndpointAddress("net.pipe://localhost/VExpressService"));
                // Subscribed before the channel is created, so a factory that closes at any later
                // point starts a rebuild through _mPipeFactory_Closed. DisconnectFromService
                // detaches this handler before shutting the factory, so a deliberate shutdown does
                // not rebuild at once.
                this._mPipeFactory.Closed += new EventHandler(this._mPipeFactory_Closed);
                this._mProxy = this._mPipeFactory.CreateChannel();
                // Registers this instance with the service for callbacks. If this call throws, the
                // fields already hold the new factory and proxy, so later commands use that
                // channel and report its failure through their own catch blocks.
                this._mProxy.SubscribeToEvents();
            }
            catch (TimeoutException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.Configuration.ConfigurationErrorsException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
            EventSender.NotifyEvent callOk = this.OnFunctionCallOk;
            if ((callOk != null)) {
                callOk(this);
            }
        }
        
        /// <summary>
        /// Rebuilds the factory and channel as soon as the factory it is attached to closes. It
        /// stays attached to the closed factory until DisconnectFromService detaches it from the
        /// current one.
        /// </summary>
        private void _mPipeFactory_Closed(object sender, System.EventArgs e) {
            this.InitPipe();
        }
        
        /// <summary>
        /// This is called before every command. It rebuilds when the factory is not open, and
        /// otherwise probes the service with a GetConnectionStatus round trip, so each command
        /// costs one extra call to the service. Any failure of the probe, including a null factory,
        /// leads to a rebuild instead of an exception. Because InitPipe and DisconnectFromService
        /// catch everything, this method does not throw.
        /// </summary>
        private void TestAndReInitPipe() {
            try {
                // After a rebuild the code does not return: it goes on to probe the new proxy
                // below. For example, when the factory is Faulted, InitPipe builds a new one,
                // GetConnectionStatus is sent on the new channel, and only if that throws is the
                // pipe torn down and built a third time.
                if ((this._mPipeFactory.State != System.ServiceModel.CommunicationState.Opened)) {
                    this.InitPipe();
                }
                // The probe's result is discarded; only whether it throws matters.
                if ((this._mProxy != null)) {
                    this._mProxy.GetConnectionStatus();
                }
                else {
                    this.InitPipe();
                }
            }
            catch (Exception) {
                // The failed pipe is released before a new one is built.
                this.DisconnectFromService();
                this.InitPipe();
            }
        }
        
        public void DisconnectFromService() {
            try {
                // A failure here, for example on a faulted channel or a null proxy, is ignored so
                // that the factory below is still shut down.
                this._mProxy.UnSubscribeFromEvents();
            }
            catch (Exception) {
            }
            try {
                // Removing a newly built delegate works because delegates with the same target and
                // method compare equal, so the handler added in InitPipe is removed. If this runs
                // before Abort, shutting the factory down does not set off another rebuild.
                this._mPipeFactory.Closed -= new EventHandler(this._mPipeFactory_Closed);
                // Abort ends the factory without waiting for pending work. The following Close on
                // an already aborted factory is covered by the same catch, so neither can throw
                // out of this method.
                this._mPipeFactory.Abort();
                this._mPipeFactory.Close();
            }
            catch (Exception) {
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung erfolgreich
        ///             ist, oder unterbrochen wurde.
        /// </summary>
        public virtual void OnConnectionStatusChanged(ConnectionStatusChangedEventArgs e) {
            // Forwards the service's status change to subscribers with no sender argument. The
            // handler is copied to a local first so that an unsubscribe on another thread between
            // the null check and the call cannot cause a null call.
            try {
                EventSender.ConnectionStatusChanged handler = this.OnConnectionStatusChangedEvent;
                if ((handler != null)) {
                    handler(e);
                }
            }
            catch (Exception ex) {
                // Subscriber exceptions are logged and not rethrown, so they never travel back to
                // the service through the callback reply.
                HelperFunctions.LogException(ex, "", false);
            }
        }

        /// <summary>
        /// Relays debug text from the service unchanged, with this instance as sender. It follows
        /// the same copy, check, call and log pattern as the status callback.
        /// </summary>
        public virtual void OnDebugDataAvailable(string debugData) {
            try {
                EventSender.DebugDataAvailableEvent handler = this.OnDebugDataAvailableEvent;
                if ((handler != null)) {
                    handler(this, debugData);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung aufgrund eines
        ///             AuthErrors abgelehnt wird.
        /// </summary>
        public virtual void OnAuthError() {
            // Relays the service's auth-error notice to OnAuthErrorEvent. Exceptions thrown by
            // subscribers are logged here and not passed back to the service.
            try {
                EventSender.NotifyEvent handler = this.OnAuthErrorEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung aufgrund eines
        ///             TimeOut Errors abgelehnt wird.
        /// </summary>
        public virtual void OnTimeOut() {
            // Relays the timeout notice pushed by the service. This is separate from a local
            // TimeoutException on the pipe, which OnTimeOutEvent never reports.
            try {
                EventSender.NotifyEvent handler = this.OnTimeOutEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung aufgrund eines
        ///             nicht vorhandenen Zertifikats abgelehnt wird.
        /// </summary>
        public virtual void OnCertificateMissing() {
            // Relays the certificate-missing notice to OnCertificateMissingEvent using the same
            // guarded invoke as the other callbacks.
            try {
                EventSender.NotifyEvent handler = this.OnCertificateMissingEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung aufgrund einer
        ///             unterbrochenen Verbindung im Connecting-Process trennt.
        /// </summary>
        public virtual void OnConnectionDropped() {
            // Relays the dropped-connection notice. Like every callback here it runs on a WCF
            // thread, because the callback behaviour does not use the synchronization context.
            try {
                EventSender.NotifyEvent handler = this.OnConnectionDroppedEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung aufgrund
        ///             von einem fehlenden TAP-Update die Verbindung unterbricht.
        /// </summary>
        public virtual void OnTapUpdateRequired() {
            // Relays the notice that a TAP update is required, logging instead of propagating any
            // subscriber exception.
            try {
                EventSender.NotifyEvent handler = this.OnTapUpdateRequiredEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung nicht erfolgreich
        ///             war, da der zulässige TAP-Adapter bereits im Gebrauch ist.
        /// </summary>
        public virtual void OnTapInUse() {
            // Relays the TAP-in-use notice to OnTapInUseEvent through the guarded invoke.
            try {
                EventSender.NotifyEvent handler = this.OnTapInUseEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung aufgrund eines
        ///             TLS-Errors abgelehnt wird.
        /// </summary>
        public virtual void OnTlsError() {
            // Relays the TLS-error notice from the service to subscribers; subscriber exceptions
            // are logged.
            try {
                EventSender.NotifyEvent handler = this.OnTlsErrorEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald eine Verbindung aufgrund eines
        ///             MTU-Errors abgelehnt wird.
        /// </summary>
        public void OnMtuError() {
            // Not virtual, unlike the earlier callbacks, so a subclass cannot override it;
            // otherwise it relays the MTU-error notice in the same way.
            try {
                EventSender.NotifyEvent handler = this.OnMtuErrorEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald aufgrund eines Fehlers bei einem
        ///             NetSh-Aufruf ein NetSh-Error entsteht.
        /// </summary>
        public void OnNetShRouteError() {
            // Relays the service's netsh route-error notice. This method is also non-virtual.
            try {
                EventSender.NotifyEvent handler = this.OnNetShRouteErrorEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Passes the service's traffic data object straight to subscribers with this instance as
        /// sender. Any exception from a subscriber is logged.
        /// </summary>
        public void OnTrafficChanged(TrafficChangeParams e) {
            try {
                EventSender.TrafficChanged handler = this.OnTrafficChangedEvent;
                if ((handler != null)) {
                    handler(this, e);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Methode, die aufgerufen wird, sobald im VPN ein Update des Client- bzw. 
        ///             Distribution-Executables gefunden wird.
        /// </summary>
        public void OnClientUpdateAvailable() {
            // Relays the service's update-available notice. IsClientUpdateAvailable further down
            // is a polling call that can also learn this, without waiting for a callback.
            try {
                EventSender.NotifyEvent handler = this.OnClientUpdateAvailableEvent;
                if ((handler != null)) {
                    handler(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Every command below follows this pattern: check or rebuild the pipe, stop with
        /// OnServiceNotReachable and a default if no proxy exists, forward the call, then raise
        /// OnFunctionCallOk. Any exception becomes that default plus an event or a log entry, so
        /// commands never throw. Here the default is false, which the caller cannot tell apart from
        /// a false answer from the service except by which event fired.
        /// </summary>
        public bool ConnectToVpnServer(VpnServerConnectionParams connectionParams) {
            try {
                // Cannot throw, since it catches everything itself, and it may replace _mProxy, so
                // the proxy is read only after this call.
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return false;
                }
                // The connection parameters are serialized across the pipe. A true or false from
                // the service is returned as is.
                bool res = this._mProxy.ConnectToVpnServer(connectionParams);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return false;
            }
        }
        
        /// <summary>
        /// Same pattern as ConnectToVpnServer, but it forwards to the service's ConnectToDotRas
        /// operation and takes the same parameter type. It returns false when the pipe is
        /// unavailable or the call fails.
        /// </summary>
        public bool ConnectToRasDotRas(VpnServerConnectionParams rasEntry) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return false;
                }
                bool res = this._mProxy.ConnectToDotRas(rasEntry);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return false;
            }
        }
        
        /// <summary>
        /// Passes FiredByUser through to the service unchanged; it defaults to false when omitted.
        /// A false result means either the service answered false or the call failed, and only the
        /// raised event tells which.
        /// </summary>
        public bool DisconnectFromDotRas(bool FiredByUser=false) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return false;
                }
                bool res = this._mProxy.DisconnectFromDotRas(FiredByUser);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return false;
            }
        }
        
        /// <summary>
        /// Forwards the disconnect with doUnlockAndFireEvent unchanged. It follows the shared
        /// command pattern and returns false on every failure path.
        /// </summary>
        public bool DisconnectFromVpnServer(bool doUnlockAndFireEvent) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return false;
                }
                bool res = this._mProxy.DisconnectFromVpnServer(doUnlockAndFireEvent);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return false;
            }
        }
        
        /// <summary>
        /// The pipe check already sends a GetConnectionStatus probe, so a healthy call makes two
        /// GetConnectionStatus round trips and returns the second result.
        /// ConnectionStatus.InternalError is the value used for every local failure, so a caller
        /// seeing it should also look at which event fired.
        /// </summary>
        public ConnectionStatus GetConnectionStatus() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return ConnectionStatus.InternalError;
                }
                // The second round trip mentioned above. If the service state changes between the
                // probe and this call, this later value is the one returned.
                ConnectionStatus res = this._mProxy.GetConnectionStatus();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return ConnectionStatus.InternalError;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return ConnectionStatus.InternalError;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return ConnectionStatus.InternalError;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return ConnectionStatus.InternalError;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return ConnectionStatus.InternalError;
            }
        }
        
        /// <summary>
        /// Asks the service whether the internet lock is on. False is also the failure value, so
        /// "not locked" and "could not ask" look the same apart from the raised event.
        /// </summary>
        public bool IsInternetConnectionLocked() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return false;
                }
                bool res = this._mProxy.IsInternetConnectionLocked();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return false;
            }
        }
        
        /// <summary>
        /// Returns nothing, so success shows only through OnFunctionCallOk and failure through
        /// OnServiceNotReachable, OnServiceOutDated or a log entry.
        /// </summary>
        public void LockInternetConnection() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.LockInternetConnection();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Mirrors LockInternetConnection with the same void pattern. A caller that needs to
        /// confirm the state afterwards can call IsInternetConnectionLocked.
        /// </summary>
        public void UnlockInternetConnection() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.UnlockInternetConnection();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// res starts as string.Empty and is assigned only when the remote call returns, so every
        /// catch below returns an empty string. Empty therefore means either an empty log or a
        /// failed call.
        /// </summary>
        public string GetConnectionLog() {
            string res = string.Empty;
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return string.Empty;
                }
                // The whole log comes back in one reply, so a log larger than the 4 MiB receive
                // limit set in InitPipe cannot be delivered and the call fails.
                res = this._mProxy.GetConnectionLog();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return res;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return res;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return res;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return res;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return res;
            }
        }
        
        /// <summary>
        /// Forwards the chosen ConnectionLostOperation to the service unchanged. Like the other
        /// void commands, it reports its outcome only through events.
        /// </summary>
        public void LockInternetConnectionOnConnectionLoose(ConnectionLostOperation doLockOperation) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.LockInternetConnectionOnConnectionLoose(doLockOperation);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Returns null both when no proxy exists and on every caught failure, so callers must
        /// handle null before reading the result.
        /// </summary>
        public VpnServerLastConnectionInfos GetLastConnectionInfos() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return null;
                }
                VpnServerLastConnectionInfos res = this._mProxy.GetLastConnectionInfos();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return null;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return null;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return null;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return null;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return null;
            }
        }
        
        /// <summary>
        /// Void command following the shared pattern. It can be checked afterwards with
        /// IsDefaultRouteActivated.
        /// </summary>
        public void ActivateDefaultRoute() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.ActivateDefaultRoute();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Counterpart of ActivateDefaultRoute with identical error handling and events.
        /// </summary>
        public void DeactivateDefaultRoute() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.DeactivateDefaultRoute();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// False doubles as the failure value, so a false reading should be checked against the
        /// events raised during the call.
        /// </summary>
        public bool IsDefaultRouteActivated() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return false;
                }
                bool res = this._mProxy.IsDefaultRouteActivated();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return false;
            }
        }
        
        /// <summary>
        /// Sends the name-server change parameters to the service and returns its bool. It returns
        /// false on an unreachable pipe, a service fault or any other exception.
        /// </summary>
        public bool ChangeNameServerForAdapter(NameServerChangeParams nsParams) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return false;
                }
                bool res = this._mProxy.ChangeNameServerForAdapter(nsParams);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return res;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return false;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return false;
            }
        }
        
        /// <summary>
        /// Asks the service to undo all name-server changes. It takes no arguments and reports
        /// success only through OnFunctionCallOk.
        /// </summary>
        public void RevertAllNameServerChanges() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.RevertAllNameServerChanges();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Forwards the host name or IP string to the service as given; no check or parsing happens
        /// on this side.
        /// </summary>
        public void WhiteListHostForConnectionLock(string aHostOrIp) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.WhiteListHostForConnectionLock(aHostOrIp);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Forwards the requested MediaStatus value to the service unchanged, following the void
        /// command pattern.
        /// </summary>
        public void SetTapAdapterMediaStatus(MediaStatus aMediaStatus) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.SetTapAdapterMediaStatus(aMediaStatus);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// The MTU integer is passed as is, with no range check here; whatever limits apply are up
        /// to the service.
        /// </summary>
        public void SetTapAdapterMtu(int aMtu) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.SetTapAdapterMtu(aMtu);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// This overload calls the service's CorrectTapProtocollsWithParams operation and not the
        /// parameterless CorrectTapProtocolls, so the two overloads reach different remote
        /// operations.
        /// </summary>
        public void CorrectTapProtocolls(bool disableIpV6) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.CorrectTapProtocollsWithParams(disableIpV6);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Calls the parameterless remote operation. It has the same error handling as the overload
        /// that takes disableIpV6.
        /// </summary>
        public void CorrectTapProtocolls() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.CorrectTapProtocolls();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Asks the service to clear its debug log. The void pattern means a failed clear is
        /// visible only through events or the exception log.
        /// </summary>
        public void ClearDebugLog() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.ClearDebugLog();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Both the options and the operation are serialized and sent in one call. Nothing here
        /// checks that they match each other.
        /// </summary>
        public void SetPeLauncherState(PeLauncherOptions peLauncherOptions, PeLauncherOperation operation) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy == null)) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.SetPeLauncherState(peLauncherOptions, operation);
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Here the null check is inverted compared with the earlier commands, but the outcome is
        /// the same: a result with OnFunctionCallOk, or null with OnServiceNotReachable. Every
        /// caught failure also returns null.
        /// </summary>
        public PeLauncherOptions[] GetPeLauncherStates(string peLauncherExecuteableToSearchFor) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy != null)) {
                    PeLauncherOptions[] res = this._mProxy.GetPeLauncherStates(peLauncherExecuteableToSearchFor);
                    EventSender.NotifyEvent e = this.OnFunctionCallOk;
                    if ((e != null)) {
                        e(this);
                    }
                    return res;
                }
                else {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return null;
                }
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return null;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return null;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return null;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return null;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return null;
            }
        }
        
        /// <summary>
        /// If the pipe cannot be used, the debug text is dropped; nothing here keeps it for a later
        /// attempt. Success and failure show only through events.
        /// </summary>
        public void AddToDebugLog(string aDebugData) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy != null)) {
                    this._mProxy.AddToDebugLog(aDebugData);
                    EventSender.NotifyEvent e = this.OnFunctionCallOk;
                    if ((e != null)) {
                        e(this);
                    }
                }
                else {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                }
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// The updater bytes and the path string go to the service in one message. The 4 MiB limit
        /// set in InitPipe applies to messages this side receives, not to this request. Failures
        /// are reported only through events or the log.
        /// </summary>
        public void StartClientUpdate(bool doForegroundUpdate, byte[] updater, string Temppath) {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy != null)) {
                    this._mProxy.StartClientUpdate(doForegroundUpdate, updater, Temppath);
                    EventSender.NotifyEvent e = this.OnFunctionCallOk;
                    if ((e != null)) {
                        e(this);
                    }
                }
                else {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                }
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// The catch blocks below have no return of their own, so every caught failure falls
        /// through to the final return false.
        /// </summary>
        public bool IsClientUpdateAvailable() {
            try {
                this.TestAndReInitPipe();
                if ((this._mProxy != null)) {
                    bool res = this._mProxy.IsClientUpdateAvailable();
                    EventSender.NotifyEvent e = this.OnFunctionCallOk;
                    if ((e != null)) {
                        e(this);
                    }
                    return res;
                }
                else {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return false;
                }
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
            // Reached only after a caught exception, so false here always means the question could
            // not be answered.
            return false;
        }
        
        /// <summary>
        /// Sends the application name to the service unchanged. It uses the shared void pattern
        /// with short exception type names, which resolve to the same System.ServiceModel types as
        /// in the other commands.
        /// </summary>
        public void CloseApplication(string applicationName) {
            try {
                TestAndReInitPipe();
                if (_mProxy != null) {
                    _mProxy.CloseApplication(applicationName);
                    EventSender.NotifyEvent e = this.OnFunctionCallOk;
                    if ((e != null)) {
                        e(this);
                    }
                }
                else {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                }
            }
            catch (CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
            }
        }
        
        /// <summary>
        /// Asks the service to enable network interfaces. There is no return value, so the caller
        /// must watch OnFunctionCallOk and the failure events.
        /// </summary>
        public void EnableNetworkInterfaces() {
            try {
                TestAndReInitPipe();
                if (_mProxy == null) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.EnableNetworkInterfaces();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
        
        /// <summary>
        /// Counterpart of EnableNetworkInterfaces with the same pipe check, event mapping and
        /// logging.
        /// </summary>
        public void DisableNetworkInterfaces() {
            try {
                TestAndReInitPipe();
                if (_mProxy == null) {
                    EventSender.NotifyEvent e = this.OnServiceNotReachable;
                    if ((e != null)) {
                        e(this);
                    }
                    return;
                }
                this._mProxy.DisableNetworkInterfaces();
                EventSender.NotifyEvent event_ = this.OnFunctionCallOk;
                if ((event_ != null)) {
                    event_(this);
                }
                return;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.EndpointNotFoundException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.ProtocolException) {
                EventSender.NotifyEvent e = this.OnServiceNotReachable;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (System.ServiceModel.FaultException) {
                EventSender.NotifyEvent e = this.OnServiceOutDated;
                if ((e != null)) {
                    e(this);
                }
                return;
            }
            catch (Exception ex) {
                HelperFunctions.LogException(ex, "", false);
                return;
            }
        }
    }
}
