using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using BrivaTia.Helpers;

namespace BrivaTia.VPNServices
{
    /// <summary>
    /// Closes the machine's TCP connections of one state through the IP helper API.
    /// </summary>
    public static class TcpConnectionEnumerator
    {
        public enum State
        {
            Established = TcpState.Established
        }

        /// <summary>
        /// The MIB_TCP_STATE value that tells SetTcpEntry to drop a connection.
        /// </summary>
        private const uint DeleteTcb = 12;

        [StructLayout(LayoutKind.Sequential)]
        private struct MibTcpRow
        {
            public uint State;
            public uint LocalAddr;
            public uint LocalPort;
            public uint RemoteAddr;
            public uint RemotePort;
        }

        [DllImport("iphlpapi.dll")]
        private static extern int SetTcpEntry(ref MibTcpRow row);

        /// <summary>
        /// Returns how many connections were closed. Loopback connections are kept unless
        /// closeLoopback is set.
        /// </summary>
        public static int CloseAllConnections(State state, bool closeLoopback)
        {
            var closed = 0;
            try
            {
                foreach (var connection in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                    .Where(c => c.State == (TcpState)state && c.LocalEndPoint.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
                {
                    if (!closeLoopback && IPAddress.IsLoopback(connection.RemoteEndPoint.Address))
                        continue;
                    var row = new MibTcpRow
                    {
                        State = DeleteTcb,
                        LocalAddr = BitConverter.ToUInt32(connection.LocalEndPoint.Address.GetAddressBytes(), 0),
                        LocalPort = (uint)IPAddress.HostToNetworkOrder((short)connection.LocalEndPoint.Port) & 0xFFFF,
                        RemoteAddr = BitConverter.ToUInt32(connection.RemoteEndPoint.Address.GetAddressBytes(), 0),
                        RemotePort = (uint)IPAddress.HostToNetworkOrder((short)connection.RemoteEndPoint.Port) & 0xFFFF
                    };
                    if (SetTcpEntry(ref row) == 0)
                        closed++;
                }
            }
            catch (Exception e)
            {
                HelperFunctions.DebugLine("COULD NOT CLOSE TCP CONNECTIONS: " + e.Message);
            }
            return closed;
        }
    }
}
