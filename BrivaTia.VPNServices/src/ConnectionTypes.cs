using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BrivaTia.Helpers;

namespace BrivaTia.VPNServices
{
    /// <summary>
    /// With [EnumMember] and no Value, each member is sent under its own name, so renaming a member
    /// changes what is on the wire and breaks the other side of the contract.
    /// </summary>
    [DataContract]
    public enum ConnectionStatus
    {
        [EnumMember] NotConnected,
        [EnumMember] Connecting,
        [EnumMember] Connected,
        [EnumMember] ConnectedWithErrors,
        [EnumMember] Disconnecting,
        [EnumMember] Disconnected,
        [EnumMember] GeneralError,
        [EnumMember] Timeout,
        [EnumMember] TIMEOUT,
        [EnumMember] GuiDropped,
        [EnumMember] WrongCredentials,
        [EnumMember] TapNotFound,
        [EnumMember] TapDisabled,
        [EnumMember] Unknown,
        [EnumMember] InternalError
    }

    [DataContract]
    public enum MediaStatus
    {
        [EnumMember] AlwaysConnected,
        [EnumMember] ApplicationControlled
    }

    [DataContract]
    public enum ConnectionLostOperation
    {
        [EnumMember] Retry,
        [EnumMember] Lock
    }

    [DataContract]
    public enum SecureConnectMode
    {
        [EnumMember] ViaGT
    }

    [DataContract]
    public enum PeLauncherOperation
    {
        [EnumMember] Add,
        [EnumMember] Remove
    }

    /// <summary>
    /// ProxyServerType, ProxyAuthType and ProxyServer carry no data contract attributes, and none
    /// of the contract types here has a ProxyServer member.
    /// </summary>
    public enum ProxyServerType
    {
        None,
        Http,
        Socks5
    }

    public enum ProxyAuthType
    {
        None,
        Basic,
        Ntlm
    }

    public class ProxyServer
    {
        public ProxyServerType ProxyType { get; set; }
        public string ProxyAdress { get; set; }
        public int ProxyPort { get; set; }
        public ProxyAuthType ProxyAuth { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPass { get; set; }
    }

    /// <summary>
    /// What the client sends to start an OpenVPN or RAS session.
    /// </summary>
    [DataContract]
    public class VpnServerConnectionParams
    {
        [DataMember] public string ServerIp { get; set; }
        [DataMember] public string ServerCountry { get; set; }
        [DataMember] public string ServerName { get; set; }
        [DataMember] public int ServerPort { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string UserPassword { get; set; }
        [DataMember] public ConnectionLostOperation ConnectionLost { get; set; }
        [DataMember] public bool SecureConnect { get; set; }
        [DataMember] public SecureConnectMode SecureConnectMode { get; set; }
        [DataMember] public bool DisableIpV6 { get; set; }
        [DataMember] public string ConnectionString { get; set; }
        [DataMember] public string NameServer1 { get; set; }
        [DataMember] public string NameServer2 { get; set; }
        [DataMember] public bool AddDefaultRoutes { get; set; }
        [DataMember] public bool GuiHandlesDisconnects { get; set; }
        /// <summary>
        /// The serializer does not run constructors, so this list stays null when a sender leaves
        /// it out.
        /// </summary>
        [DataMember] public List<HelperFunctions.IpAddresssWithMask> RoutingExceptions { get; set; }
        [DataMember] public string DotRasType { get; set; }
        [DataMember] public string CaCertificateBasePath { get; set; }
        [DataMember] public string UserCertificateBasePath { get; set; }
        [DataMember] public string KeyBasePath { get; set; }
        /// <summary>
        /// The serialized name is taken from the property name, lower-case first letter included,
        /// so renaming this property changes the wire name.
        /// </summary>
        [DataMember] public string userKeyBasePath { get; set; }
    }

    [DataContract]
    public class ConnectionStatusChangedEventArgs
    {
        [DataMember] public ConnectionStatus CurrentConnectionStatus { get; set; }
    }

    [DataContract]
    public class TrafficChangeParams
    {
        /// <summary>
        /// The byte counts are unsigned 64-bit values, so they are never negative.
        /// </summary>
        [DataMember] public ulong BytesReceived { get; set; }
        [DataMember] public ulong BytesSent { get; set; }
    }

    [DataContract]
    public class VpnServerLastConnectionInfos
    {
        [DataMember] public string ServerIp { get; set; }
        [DataMember] public string ServerName { get; set; }
        [DataMember] public string ServerCountry { get; set; }
        [DataMember] public string Protocol { get; set; }
        [DataMember] public DateTime ConnectedSince { get; set; }
    }

    [DataContract]
    public class NameServerChangeParams
    {
        [DataMember] public string AdapterName { get; set; }
        [DataMember] public string NameServer1 { get; set; }
        [DataMember] public string NameServer2 { get; set; }
    }

    [DataContract]
    public class PeLauncherOptions
    {
        [DataMember] public string Executable { get; set; }
    }
}
