using System.ServiceModel;
using BrivaTia.VPNServices;

namespace BrivaTia
{
    /// <summary>
    /// The service's operations, as the bridge calls them over its duplex channel.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(INortaNiaComCallback))]
    public interface INortaNiaCom
    {
        /// <summary>
        /// The contract requires a session, so the service cannot be opened on a binding without
        /// sessions. Events go over the callback channel of the caller's session, so a client must
        /// implement INortaNiaComCallback to use this contract.
        /// </summary>
        [OperationContract] void SubscribeToEvents();
        [OperationContract] void UnSubscribeFromEvents();
        [OperationContract] bool ConnectToVpnServer(VpnServerConnectionParams connectionParams);
        [OperationContract] bool ConnectToDotRas(VpnServerConnectionParams connectionParams);
        [OperationContract] bool DisconnectFromDotRas(bool firedByUser);
        [OperationContract] bool DisconnectFromVpnServer(bool doUnlockAndFireEvent);
        [OperationContract] ConnectionStatus GetConnectionStatus();
        [OperationContract] bool IsInternetConnectionLocked();
        [OperationContract] void LockInternetConnection();
        [OperationContract] void UnlockInternetConnection();
        [OperationContract] string GetConnectionLog();
        [OperationContract] void LockInternetConnectionOnConnectionLoose(ConnectionLostOperation doLockOperation);
        [OperationContract] VpnServerLastConnectionInfos GetLastConnectionInfos();
        [OperationContract] void ActivateDefaultRoute();
        [OperationContract] void DeactivateDefaultRoute();
        [OperationContract] bool IsDefaultRouteActivated();
        [OperationContract] bool ChangeNameServerForAdapter(NameServerChangeParams nsParams);
        [OperationContract] void RevertAllNameServerChanges();
        [OperationContract] void WhiteListHostForConnectionLock(string aHostOrIp);
        [OperationContract] void SetTapAdapterMediaStatus(MediaStatus aMediaStatus);
        [OperationContract] void SetTapAdapterMtu(int aMtu);
        [OperationContract] void CorrectTapProtocollsWithParams(bool disableIpV6);
        [OperationContract] void CorrectTapProtocolls();
        [OperationContract] void ClearDebugLog();
        [OperationContract] void SetPeLauncherState(PeLauncherOptions peLauncherOptions, PeLauncherOperation operation);
        [OperationContract] PeLauncherOptions[] GetPeLauncherStates(string peLauncherExecuteableToSearchFor);
        [OperationContract] void AddToDebugLog(string aDebugData);
        [OperationContract] void StartClientUpdate(bool doForegroundUpdate, byte[] updater, string tempPath);
        [OperationContract] bool IsClientUpdateAvailable();
        [OperationContract] void CloseApplication(string applicationName);
        [OperationContract] void EnableNetworkInterfaces();
        [OperationContract] void DisableNetworkInterfaces();
    }

    /// <summary>
    /// The notifications the service sends to each subscriber.
    /// </summary>
    public interface INortaNiaComCallback
    {
        /// <summary>
        /// Every callback is one-way: the service does not wait for the client to handle it, and a
        /// fault in the client is not returned to the service. One-way operations must return void,
        /// so any new callback must too.
        /// </summary>
        [OperationContract(IsOneWay = true)] void OnConnectionStatusChanged(ConnectionStatusChangedEventArgs e);
        [OperationContract(IsOneWay = true)] void OnDebugDataAvailable(string debugData);
        [OperationContract(IsOneWay = true)] void OnAuthError();
        [OperationContract(IsOneWay = true)] void OnTimeOut();
        [OperationContract(IsOneWay = true)] void OnCertificateMissing();
        [OperationContract(IsOneWay = true)] void OnConnectionDropped();
        [OperationContract(IsOneWay = true)] void OnTapUpdateRequired();
        [OperationContract(IsOneWay = true)] void OnTapInUse();
        [OperationContract(IsOneWay = true)] void OnTlsError();
        [OperationContract(IsOneWay = true)] void OnMtuError();
        [OperationContract(IsOneWay = true)] void OnNetShRouteError();
        [OperationContract(IsOneWay = true)] void OnTrafficChanged(TrafficChangeParams e);
        [OperationContract(IsOneWay = true)] void OnClientUpdateAvailable();
    }
}
