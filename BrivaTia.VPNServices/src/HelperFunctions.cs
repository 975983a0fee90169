using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.ServiceProcess;

namespace BrivaTia.Helpers
{
    /// <summary>
    /// Paths, process, logging and address helpers shared by the libraries, the service and the
    /// client.
    /// </summary>
    public static class HelperFunctions
    {
        /// <summary>
        /// Folder of the running program.
        /// </summary>
        public static string AppPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// The bin folder beside the program that holds openvpn.exe and the other helper tools.
        /// </summary>
        public static string ToolsPath
        {
            get { return Path.Combine(AppPath, "bin"); }
        }

        public static bool IsAdmin()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void DebugLine(string line)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, line));
        }

        public static void LogException(Exception ex, string context, bool rethrow)
        {
            DebugLine(context + " " + ex);
            if (rethrow)
                throw ex;
        }

        public static bool IsServiceInstalled(string serviceName)
        {
            try
            {
                return ServiceController.GetServices().Any(s => s.ServiceName.Equals(serviceName, StringComparison.InvariantCultureIgnoreCase));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string ExecuteProcessAndGetResult(string file, string args, bool elevated)
        {
            return ExecuteProcessAndGetResult(new ProcessStartInfo(file, args), elevated);
        }

        /// <summary>
        /// Runs the program hidden and returns what it printed. An elevated run without admin
        /// rights goes through the "runas" verb, which cannot redirect output, so it returns an
        /// empty string. A program that cannot be started also gives an empty string.
        /// </summary>
        public static string ExecuteProcessAndGetResult(ProcessStartInfo psi, bool elevated)
        {
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            var runAs = elevated && !IsAdmin();
            psi.UseShellExecute = runAs;
            psi.RedirectStandardOutput = !runAs;
            if (runAs)
                psi.Verb = "runas";
            try
            {
                using (var process = Process.Start(psi))
                {
                    if (process == null)
                        return string.Empty;
                    var output = runAs ? string.Empty : process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            catch (Exception e)
            {
                DebugLine("COULD NOT RUN " + psi.FileName + ": " + e.Message);
                return string.Empty;
            }
        }

        public static string GetTempFile(string extension, bool create)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + extension);
            if (create)
                File.WriteAllText(file, string.Empty);
            return file;
        }

        /// <summary>
        /// Quotes a value for the OpenVPN management interface, escaping backslashes and quotes.
        /// </summary>
        public static string ToLiteral(string input)
        {
            return "\"" + (input ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        [DataContract]
        public class IpAddresssWithMask
        {
            public IpAddresssWithMask(string ip, string mask)
            {
                Ip = ip;
                Mask = mask;
            }

            [DataMember]
            public string Ip { get; set; }

            [DataMember]
            public string Mask { get; set; }

            public override bool Equals(object obj)
            {
                var other = obj as IpAddresssWithMask;
                return other != null && other.Ip == Ip && other.Mask == Mask;
            }

            public override int GetHashCode()
            {
                return (Ip + "/" + Mask).GetHashCode();
            }

            public override string ToString()
            {
                return Ip;
            }
        }

        /// <summary>
        /// An address stays as it is; a host name gives each of its IPv4 addresses. Each comes
        /// with a host mask. A name that does not resolve gives nothing.
        /// </summary>
        public static List<IpAddresssWithMask> ResolveIp(string ipOrHost)
        {
            var result = new List<IpAddresssWithMask>();
            if (string.IsNullOrEmpty(ipOrHost))
                return result;
            try
            {
                IPAddress address;
                var addresses = IPAddress.TryParse(ipOrHost, out address) ? new[] { address } : Dns.GetHostAddresses(ipOrHost);
                foreach (var ip in addresses.Where(a => a.AddressFamily == AddressFamily.InterNetwork))
                    result.Add(new IpAddresssWithMask(ip.ToString(), "255.255.255.255"));
            }
            catch (Exception e)
            {
                DebugLine("COULD NOT RESOLVE " + ipOrHost + ": " + e.Message);
            }
            return result;
        }

        public static List<IpAddresssWithMask> ResolveIp(ReadOnlyCollection<string> ipOrHostList)
        {
            if (ipOrHostList == null)
                return new List<IpAddresssWithMask>();
            return ipOrHostList.SelectMany(ResolveIp).Distinct().ToList();
        }

        /// <summary>
        /// True when a TCP connection to port 80 of the host opens within the time.
        /// </summary>
        public static bool CheckInternetConnection(int timeoutMs, string host)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(host, 80).Wait(timeoutMs) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsWinVistaOrGreater()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }

        public static bool IsWin8OrGreater()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 2);
        }

        /// <summary>
        /// A wireless interface as the Wi-Fi detector sees it.
        /// </summary>
        public class WlanInfos
        {
            public string InterfaceName { get; set; }
        }
    }
}
