/*
 * Manages Windows network settings for a VPN client by running external tools (ipconfig, netsh and
 * helper executables) and by editing registry values for TAP adapters, interface addresses, MTU
 * and DNS servers. It finds TAP adapters by matching NetworkInterface descriptions. It then pairs
 * each adapter with its driver entry by looking for the subkey of the device class key whose
 * NetCfgInstanceId equals the interface Id. After a driver value such as MediaStatus or MTU is
 * written, the adapter is disabled and re-enabled through netsh. DNS changes go through the Tcpip
 * interface key that GetRegNodeForAdapter returns, followed by a DhcpNotifyConfigChange call. Many
 * methods swallow exceptions, so callers get default results instead of errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;
using System.Management;
using BrivaTia.Helpers;

namespace BrivaTia.VPNServices
{
    public static class Helpers
    {
        /// <summary>
        /// One generator shared by every SetAdapterStaticIp call; it picks the last octet of the
        /// static address.
        /// </summary>
        private static readonly Random Mrnd = new Random();

        #region Registry functions

        /// <summary>
        /// Native entry point that ChangeNsAndNotify calls after writing NameServer, to tell the
        /// system the adapter's configuration has changed.
        /// </summary>
        [DllImport("dhcpcsvc.dll", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
        private static extern int DhcpNotifyConfigChange(string lpwszServerName, string lpwszAdapterName, bool bNewIpAddress, int dwIpIndex, int dwIpAddress, int dwSubNetMask, int nDhcpAction);

        #endregion


        #region Generic functions

        /// <summary>
        /// Flush DNS Cache
        /// </summary>
        public static void FlushDns()
        {
            // Builds the full path from the system directory, so the ipconfig that runs does not
            // depend on the PATH search.
            var psi = new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.SystemDirectory, "ipconfig.exe"),
                Arguments = "/flushdns"
            };
            using (var proc = new Process())
            {
                proc.StartInfo = psi;
                try
                {
                    proc.Start();
                    // Waits at most five seconds; if ipconfig is still running, the method returns
                    // anyway, and a failed start is ignored.
                    proc.WaitForExit(5000);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Set network Interface status
        /// </summary>
        /// <param name="aNetworkCardname">Interface Name</param>
        /// <param name="setDisabled">True to disable the Interface</param>
        public static void SetNetworkCardStatus(string aNetworkCardname, bool setDisabled)
        {
            // The name is quoted so that names with spaces stay one netsh argument. Example:
            // ("Ethernet 2", true) runs netsh interface set interface "Ethernet 2" DISABLED.
            HelperFunctions.ExecuteProcessAndGetResult("netsh", string.Format("interface set interface \"{0}\" {1}", aNetworkCardname, setDisabled ? "DISABLED" : "ENABLED"), true);
        }

        /// <summary>
        /// Disable all network adapters
        /// </summary>
        /// <param name="dataPath"></param>
        public static void DisableAllNetworkCards(string dataPath)
        {
            // Acts on all adapters at once through the nwchelper.exe found in dataPath, not
            // through netsh.
            HelperFunctions.ExecuteProcessAndGetResult(Path.Combine(dataPath, "nwchelper.exe"), "/disable", false);
        }

        /// <summary>
        /// Enable All Network Cards
        /// </summary>
        /// <param name="dataPath"></param>
        public static void EnableAllNetworkCards(string dataPath)
        {
            HelperFunctions.ExecuteProcessAndGetResult(Path.Combine(dataPath, "nwchelper.exe"), "/enable", false);
        }

        /// <summary>
        /// Set internet protocol parameters to default
        /// </summary>
        public static void ResetTcpIpStack()
        {
            // Resets the IP configuration first and the Winsock catalog second; neither result is
            // checked.
            HelperFunctions.ExecuteProcessAndGetResult("netsh", "int ip reset", false);
            HelperFunctions.ExecuteProcessAndGetResult("netsh", "winsock reset", false);
        }

        /// <summary>
        /// Check if TAP Adapter V9 is installed
        /// </summary>
        /// <param name="minVersion">Driver version to check</param>
        /// <returns>Returns True is TAP Adapter is installed, respectively False for not installed/incorrect TAP driver version</returns>
        public static bool IsTapV9Installed(string minVersion)
        {
            // new Version throws for strings it cannot parse, such as "9" or an empty string, so a
            // bad minVersion reaches the caller as an exception instead of a false result.
            return IsTapV9Installed(new Version(minVersion));
        }

        /// <summary>
        /// Check if TAP Adapter V9 is installed
        /// </summary>
        /// <param name="minVersion">Driver version to check</param>
        /// <returns>Returns True is TAP Adapter is installed, respectively False for not installed/incorrect TAP driver version</returns>
        public static bool IsTapV9Installed(Version minVersion)
        {
            // Starts empty so that a failed enumeration leaves the loop with nothing to do and the
            // method returns false.
            NetworkInterface[] interfaces = new NetworkInterface[] { };

            // GetAllNetworkInterfaces() is unreliable - catch any exception
            try
            {
                interfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (Exception) { }

            foreach (NetworkInterface adapter in interfaces)
            {
                // Accepts two description spellings, case-sensitive; the other TAP methods here
                // test only "TAP-Win".
                if (adapter.Description.Contains("TAP-Win") || adapter.Description.Contains("TAP Driver"))
                {
                    //CONTROL_CLASS - {4D36E972-E325-11CE-BFC1-08002BE10318}
                    try
                    {
                        // Each subkey of this class key is opened in turn to find the one whose
                        // NetCfgInstanceId equals the adapter's Id.
                        RegistryKey baseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\",
                                RegistryKeyPermissionCheck.ReadSubTree);
                        if (baseRegistryKey != null)
                        {
                            // GetSubKeyNames is evaluated once before the loop starts, so closing
                            // and reopening baseRegistryKey inside the loop does not change the
                            // list being walked.
                            foreach (string subKey in baseRegistryKey.GetSubKeyNames())
                            {
                                if (baseRegistryKey != null)
                                {
                                    baseRegistryKey.Close();
                                }
                                // Opened with the single-argument overload, so the key is
                                // read-only.
                                baseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + subKey);

                                if (baseRegistryKey != null)
                                {
                                    if (baseRegistryKey.GetValue("NetCfgInstanceId", string.Empty).ToString().Equals(adapter.Id,
                                            StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // Check for a matching name in the driver version
                                        if (baseRegistryKey.GetValue("MatchingDeviceId", string.Empty).ToString().Equals("tap0901"))
                                        {
                                            // Example: minVersion 9.21 and a DriverVersion of
                                            // "9.24.2" compare >= 0, giving true; "9.9" gives
                                            // false because minor 9 is less than 21. An empty or
                                            // malformed DriverVersion throws, and the catch moves
                                            // on to the next adapter.
                                            Version driverVersion = new Version(baseRegistryKey.GetValue("DriverVersion", string.Empty).ToString());
                                            baseRegistryKey.Close();

                                            // Generate a false if the adapter is to old
                                            return (driverVersion.CompareTo(minVersion) >= 0);
                                        }
                                    }
                                    baseRegistryKey.Close();
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
            // Reached when no TAP adapter has a readable tap0901 entry. The first matching entry
            // decides the result, so later adapters are never checked.
            return false;
        }

        /// <summary>
        ///  Get Tunnel Media status
        /// </summary>
        /// <returns><see cref="MediaStatus"/></returns>
        public static MediaStatus GetTapV9MediaStatus()
        {
            // Defaults to AlwaysConnected. Only a matching driver entry whose MediaStatus reads
            // "0" changes it; a missing value reads as "999" and keeps the default.
            MediaStatus ret = MediaStatus.AlwaysConnected;
            NetworkInterface[] interfaces = new NetworkInterface[] { };

            // GetAllNetworkInterfaces() is unreliable - catch any exception
            try
            {
                interfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (Exception) { }

            foreach (NetworkInterface adapter in interfaces)
            {
                // Unlike IsTapV9Installed, this description match ignores case.
                if (adapter.Description.IndexOf("TAP-Win", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    //CONTROL_CLASS - {4D36E972-E325-11CE-BFC1-08002BE10318}
                    try
                    {
                        RegistryKey baseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                            "SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\",
                            RegistryKeyPermissionCheck.ReadSubTree);

                        // The subkey names are copied and the parent key closed before the loop,
                        // so at most one registry handle is open at a time.
                        string[] subkeys;
                        if (baseRegistryKey != null)
                        {
                            subkeys = baseRegistryKey.GetSubKeyNames();
                            baseRegistryKey.Close();

                            foreach (string subKey in subkeys)
                            {
                                baseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                                    "SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" +
                                    subKey,
                                    RegistryKeyPermissionCheck.ReadSubTree);

                                if (baseRegistryKey != null)
                                {
                                    // A missing NetCfgInstanceId reads as "NaN", so ToString is
                                    // never called on null.
                                    if (baseRegistryKey.GetValue("NetCfgInstanceId", "NaN").ToString().Equals(adapter.Id,
                                        StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        if (baseRegistryKey.GetValue("MediaStatus", "999").ToString() == "0")
                                        {
                                            ret = MediaStatus.ApplicationControlled;
                                            baseRegistryKey.Close();
                                            // The break leaves only the subkey loop. Later TAP
                                            // adapters are still checked, but they can only set
                                            // the same result.
                                            break;
                                        }
                                    }
                                    baseRegistryKey.Close();
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
            return ret;
        }

        /// <summary>
        /// Set Tunnel MediaStatus.
        /// Restarton network if necessary
        /// </summary>
        /// <param name="aMediaStatus">The new Media Status</param>
        /// <param name="foreRestartNetwork">Force a network reset</param>
        public static void SetAllTapV9MediaStatus(MediaStatus aMediaStatus, bool foreRestartNetwork = true)
        {
            // Starts empty so that a failed enumeration changes nothing.
            NetworkInterface[] interfaces = new NetworkInterface[] { };

            // GetAllNetworkInterfaces() is unreliable - catch any exception
            try
            {
                interfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (Exception) { }

            foreach (NetworkInterface adapter in interfaces)
            {
                if (adapter.Description.IndexOf("TAP-Win", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    //CONTROL_CLASS - {4D36E972-E325-11CE-BFC1-08002BE10318}
                    try
                    {
                        // Opened read-only, only to list the subkeys.
                        RegistryKey baseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                            "SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\",
                            RegistryKeyPermissionCheck.ReadSubTree);

                        string[] subkeys;
                        if (baseRegistryKey != null)
                        {
                            subkeys = baseRegistryKey.GetSubKeyNames();
                            baseRegistryKey.Close();

                            foreach (string subKey in subkeys)
                            {
                                // Reopened with ReadWriteSubTree because SetValue below writes
                                // MediaStatus to this key.
                                baseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                                    "SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" +
                                    subKey,
                                    RegistryKeyPermissionCheck.ReadWriteSubTree);

                                if (baseRegistryKey != null)
                                {
                                    if (baseRegistryKey.GetValue("NetCfgInstanceId", "NaN").ToString().Equals(adapter.Id,
                                        StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // The stored value is an object compared with a string, so
                                        // only a stored string "0" or "1" counts as unchanged; a
                                        // value stored as a number never matches and is rewritten
                                        // as a string.
                                        object existingStatus = baseRegistryKey.GetValue("MediaStatus", "999");
                                        // Every status other than AlwaysConnected writes "0", the
                                        // value GetTapV9MediaStatus reads back as
                                        // ApplicationControlled.
                                        string statusAsStr = aMediaStatus == MediaStatus.AlwaysConnected ? "1" : "0";
                                        if (!existingStatus.Equals(statusAsStr))
                                        {
                                            baseRegistryKey.SetValue("MediaStatus", statusAsStr);

                                            if (aMediaStatus == MediaStatus.AlwaysConnected)
                                            {
                                                // Switching to always connected also gives the
                                                // adapter a fixed link-local address through netsh.
                                                SetAdapterStaticIp(adapter.Name);
                                            }
                                            // Runs only when the value actually changed. The
                                            // adapter is disabled and then enabled after the
                                            // write; with foreRestartNetwork false, the new value
                                            // is stored but no restart happens here.
                                            if (foreRestartNetwork)
                                            {
                                                SetNetworkCardStatus(adapter.Name, true);
                                                SetNetworkCardStatus(adapter.Name, false);
                                            }
                                        }
                                    }
                                    baseRegistryKey.Close();
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Fet the indexes for all Tunnel adapters
        /// </summary>
        /// <returns>An Integer array with all TAP Indexes</returns>
        public static int[] GetTapV9InterfaceIndexes()
        {
            // Starts empty, so a failed enumeration yields an empty array.
            NetworkInterface[] interfaces = new NetworkInterface[] { };
            List<int> indexes = new List<int>();

            // GetAllNetworkInterfaces() is unreliable - catch any exception
            try
            {
                interfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (Exception) { }

            foreach (NetworkInterface adapter in interfaces)
            {
                if (adapter.Description.IndexOf("TAP-Win", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    // GetIPProperties sits outside any try, so an exception it throws leaves this
                    // method.
                    IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                    if (adapterProperties != null)
                    {
                        IPv4InterfaceProperties p = null;
                        // Adapters without IPv4 settings, whether GetIPv4Properties throws or
                        // returns null, are skipped. The result can therefore be shorter than the
                        // number of TAP adapters, or empty.
                        try { p = adapterProperties.GetIPv4Properties(); } catch (NetworkInformationException) { }
                        if (p != null)
                        {
                            indexes.Add(p.Index);
                        }
                    }
                }
            }
            return indexes.ToArray<int>();
        }

        /// <summary>
        /// Unbind all protocols from the TAP device, enable IPv4 and, unless disabled, IPv6
        /// </summary>
        /// <param name="disableIpV6">True to leave IPv6 unbound from adapter <paramref name="aAdapterName"/></param>
        /// <param name="aAdapterName">The TAP Adapter Name</param>
        public static void CorrectProtocollsForAdapter(bool disableIpV6, string aAdapterName = "tap0901")
        {
            // Unbinds every component with the wildcard first and then binds IPv4 again; the
            // reverse order would let the wildcard remove the binding just enabled.
            HelperFunctions.ExecuteProcessAndGetResult(Path.Combine(HelperFunctions.ToolsPath, "nvspbind.exe"), String.Format("{0} /d *", aAdapterName), false);
            HelperFunctions.ExecuteProcessAndGetResult(Path.Combine(HelperFunctions.ToolsPath, "nvspbind.exe"), String.Format("{0} /e ms_tcpip", aAdapterName), false);
            if (!disableIpV6)
            {
                // IPv6 is bound again only when it is allowed, and in that case Teredo is turned
                // off globally through netsh.
                HelperFunctions.ExecuteProcessAndGetResult(Path.Combine(HelperFunctions.ToolsPath, "nvspbind.exe"), String.Format("{0} /e ms_tcpip6", aAdapterName), false);
                HelperFunctions.ExecuteProcessAndGetResult("netsh", "interface ipv6 set teredo disable", true);
            }
        }

        /// <summary>
        /// Set new MTU size
        /// </summary>
        /// <param name="newMtuSize">The new MTU size</param>
        public static void SetAllTapV9Mtu(int newMtuSize)
        {
            // Starts empty so that a failed enumeration changes nothing.
            NetworkInterface[] interfaces = new NetworkInterface[] { };

            // GetAllNetworkInterfaces() is unreliable - catch any exception
            try
            {
                interfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (Exception) { }

            foreach (NetworkInterface adapter in interfaces)
            {
                if (adapter.Description.Contains("TAP-Win"))
                {
                    //CONTROL_CLASS - {4D36E972-E325-11CE-BFC1-08002BE10318}
                    try
                    {
                        // Opened read-only to list subkeys; each subkey is reopened writable
                        // below.
                        RegistryKey baseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                            "SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\",
                            RegistryKeyPermissionCheck.ReadSubTree);
                        string[] subkeys;
                        if (baseRegistryKey != null)
                        {
                            subkeys = baseRegistryKey.GetSubKeyNames();
                            baseRegistryKey.Close();

                            foreach (string subKey in subkeys)
                            {
                                baseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                                    "SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" +
                                    subKey,
                                    RegistryKeyPermissionCheck.ReadWriteSubTree);

                                if (baseRegistryKey != null)
                                {
                                    // Writes only when the stored string differs. Example:
                                    // newMtuSize 1500 becomes "1500" under the invariant culture,
                                    // and an entry already holding "1500" is left alone, with no
                                    // adapter restart.
                                    if (baseRegistryKey.GetValue("NetCfgInstanceId", "NaN").ToString().Equals(adapter.Id, StringComparison.CurrentCultureIgnoreCase) &&
                                        !baseRegistryKey.GetValue("MTU", "999").Equals(newMtuSize.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                                    {
                                        baseRegistryKey.SetValue("MTU", newMtuSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                        // Each changed adapter is disabled and re-enabled right
                                        // after its own write, before the next subkey is checked.
                                        SetNetworkCardStatus(adapter.Name, true);
                                        SetNetworkCardStatus(adapter.Name, false);
                                    }
                                    baseRegistryKey.Close();
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Switch to static IP
        /// </summary>
        public static void SetAllTapStaticIp()
        {
            // The outer catch also takes exceptions from SetAdapterStaticIp, which stops the loop
            // for any remaining adapters.
            try
            {
                NetworkInterface[] interfaces = new NetworkInterface[] { };

                // GetAllNetworkInterfaces() is unreliable - catch any exception
                try
                {
                    interfaces = NetworkInterface.GetAllNetworkInterfaces();
                }
                catch (Exception) { }

                foreach (NetworkInterface adapter in interfaces)
                {
                    // Case-sensitive match on "TAP-Win", the same test SetAllTapV9Mtu uses.
                    if (adapter.Description.Contains("TAP-Win"))
                    {
                        SetAdapterStaticIp(adapter.Name);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switch interface to static IP
        /// </summary>
        /// <param name="aAdapterName">The Interface Name</param>
        public static void SetAdapterStaticIp(string aAdapterName)
        {
            // The last octet comes from Mrnd.Next(255), so it ranges from 0 to 254, and the mask
            // is 255.255.0.0. Example: Next returning 42 gives 169.254.123.42. Each call can pick
            // a different address.
            HelperFunctions.ExecuteProcessAndGetResult("netsh", string.Format("interface ip set address \"{0}\" static 169.254.123.{1} 255.255.0.0", aAdapterName, Mrnd.Next(255)), true);
        }

        /// <summary>
        /// Switch to Dynamic IP
        /// </summary>
        public static void SetAllTapDynamicIp()
        {
            // The outer catch also takes exceptions from SetAdapterDynamicIp, which stops the loop
            // for any remaining adapters.
            try
            {
                NetworkInterface[] interfaces = new NetworkInterface[] { };

                // GetAllNetworkInterfaces() is unreliable - catch any exception
                try
                {
                    interfaces = NetworkInterface.GetAllNetworkInterfaces();
                }
                catch (Exception) { }

                foreach (NetworkInterface adapter in interfaces)
                {
                    if (adapter.Description.Contains("TAP-Win"))
                    {
                        SetAdapterDynamicIp(adapter.Name);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switch adapter to dynamic IP
        /// </summary>
        /// <param name="aAdapterName">The Interface Name</param>
        public static void SetAdapterDynamicIp(string aAdapterName)
        {
            // Hands the adapter back to DHCP for its address, the reverse of SetAdapterStaticIp.
            HelperFunctions.ExecuteProcessAndGetResult("netsh", string.Format("interface ip set address \"{0}\" dhcp", aAdapterName), true);
        }

        /// <summary>
        /// Re-install TAP V9 driver
        /// </summary>
        /// <param name="dataPath">File path</param>
        /// <returns>True if driver is installed correctly, respectively False if installation failed</returns>
        public static bool ReInstallTapV9Driver(string dataPath)
        {
            // Runs the installer from dataPath silently with /S.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = Path.Combine(dataPath, "tap-windows-9.21.2.exe"),
                Arguments = "/S"
            };
            // Without admin rights, the runas verb asks for elevation; refusing the prompt throws,
            // and the catch turns that into false.
            if (!HelperFunctions.IsAdmin())
            {
                psi.Verb = "runas";
            }
            try
            {
                var ps = Process.Start(psi);
                if (ps != null)
                {
                    // Waits for the installer with no timeout, then pauses three seconds before
                    // the exit code is read; only exit code 0 counts as success.
                    ps.WaitForExit();
                    Thread.Sleep(3000);
                    if (ps.ExitCode == 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns a writable Tcpip interface key for aAdapterName, or null. It first treats the
        /// name as the key name itself, and if that fails, as a friendly interface name whose Id
        /// names the key. The caller owns the returned key and has to close it.
        /// </summary>
        public static RegistryKey GetRegNodeForAdapter(string aAdapterName)
        {
            try
            {
                RegistryKey ret = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces\\" + aAdapterName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (ret != null)
                {
                    return ret;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                NetworkInterface[] interfaces = new NetworkInterface[] { };

                // GetAllNetworkInterfaces() is unreliable - catch any exception
                try
                {
                    interfaces = NetworkInterface.GetAllNetworkInterfaces();
                }
                catch (Exception) { }
                foreach (NetworkInterface adapter in interfaces)
                {
                    // Friendly names are compared ignoring case. The first matching adapter
                    // decides the result, and if its key cannot be opened, null is returned
                    // without trying other adapters.
                    if (adapter.Name.Equals(aAdapterName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        try
                        {
                            return Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces\\" + adapter.Id, RegistryKeyPermissionCheck.ReadWriteSubTree);
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Get all active, non-loopback Network Adapters
        /// </summary>
        /// <returns>An string Array with all Network Adapters</returns>
        public static string[] GetAllNetworkAdapters()
        {
            NetworkInterface[] interfaces = new NetworkInterface[] { };

            // GetAllNetworkInterfaces() is unreliable - catch any exception
            try
            {
                interfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (Exception) { }

            // Keeps only adapters that are Up and not loopback, and returns their names rather
            // than their Ids; a failed enumeration gives an empty array.
            return interfaces.Where(adapter => adapter.OperationalStatus == OperationalStatus.Up &&
                                                 adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                                                    .Select(adapter => adapter.Name).ToArray();
        }

        /// <summary>
        /// Change the interface Nameserver and notify the Os for change
        /// </summary>
        /// <param name="adapterName"></param>
        /// <param name="ns1">Primary Name Server</param>
        /// <param name="ns2">Secondary Name Server</param>
        /// <returns>False if <paramref name="ns1"/> is "ERR" or the change failed, otherwise True</returns>
        public static bool ChangeNsAndNotify(string adapterName, string ns1, string ns2)
        {
            // An ns1 of "ERR" in any casing is rejected before the registry is touched; a null ns1
            // throws here.
            if (!ns1.Equals("ERR", StringComparison.InvariantCultureIgnoreCase))
            {
                RegistryKey regKey = GetRegNodeForAdapter(adapterName);
                if (regKey != null)
                {
                    string NsValue = ns1;
                    if (!string.IsNullOrEmpty(ns2))
                    {
                        NsValue += ("," + ns2);
                    }
                    try
                    {
                        regKey.SetValue("NameServer", NsValue);
                        // The notify call takes the adapter's GUID, the last part of the key's
                        // name, so an adapter given by its friendly name is found as well.
                        Helpers.DhcpNotifyConfigChange(null, regKey.Name.Substring(regKey.Name.LastIndexOf('\\') + 1), false, 0, 0, 0, 0);
                    }
                    catch
                    {
                        // A failed write or notify returns false, and NameServer may already hold
                        // the new value when the notify call is what failed.
                        return false;
                    }
                    regKey.Close();
                    return true;
                }
                // No registry key was found, so nothing changed.
                return false;
            }
            return false;
        }

        /// <summary>
        /// Get Interface Nameserver
        /// </summary>
        /// <param name="adapterName"></param>
        /// <returns>Interface Nameserver values</returns>
        public static string GetNsForAdapter(string adapterName)
        {
            // Returns an empty string both when the key is missing and when NameServer is unset; a
            // stored comma list is returned as a single string.
            RegistryKey regKey = GetRegNodeForAdapter(adapterName);
            if (regKey != null)
            {
                string ret = regKey.GetValue("NameServer", string.Empty).ToString();
                regKey.Close();
                return ret;
            }
            return string.Empty;
        }

        /// <summary>
        /// Disable SmartNameResolution for Windows 8.x
        /// </summary>
        public static void DisableSmartNameResolution()
        {
            try
            {
                // Runs only on Windows 8 or later. OpenSubKey does not create the policy key, so
                // if the key is missing nothing is written.
                if (HelperFunctions.IsWin8OrGreater())
                {
                    using (RegistryKey rkDnsClient = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows NT\DNSClient", RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        if (rkDnsClient != null)
                        {
                            // Stored as DWORD 1 under the DNS client policy key.
                            rkDnsClient.SetValue("DisableSmartNameResolution", 1, RegistryValueKind.DWord);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
