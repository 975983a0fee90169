/*
 * Locks and unlocks the machine's internet access by running an external helper executable and
 * remembering how to undo each step. Each helper call's output is recorded in a shared list as
 * commands that, passed back to the helper, reverse that change, tagged with a lock type;
 * unlocking replays and drops the matching commands. The IPv4 lock parses a layer id from the
 * output, and the exception and interface calls add rules to that layer, so they expect an IPv4
 * lock to have run first. Before Vista the helper is not used: locking disables all network cards
 * and unlocking enables them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Globalization;
using BrivaTia.Helpers;
using System.Diagnostics;
using System.Threading;
using System.Collections.ObjectModel;
using System.IO;

namespace BrivaTia.VPNServices
{
    public class FirewallHelper
    {
        /// <summary>
        /// Tags recorded undo commands by the lock that produced them; LockAll serves only for
        /// unlocking, where it selects every entry.
        /// </summary>
        public enum LockType
        {
            LockIpv4,
            LockIpv6,
            LockPort,
            LockAll
        }

        /// <summary>
        ///     The filename of the windows firewall helper executable
        /// </summary>
        private const string HelperExeName = "FirewallHelper.exe";

        /// <summary>
        ///     The path of the windows firewall helper executable
        /// </summary>
        private readonly string _mHelperExe;

        /// <summary>
        /// Directory holding the helper; also passed to the pre-Vista network-card fallback.
        /// </summary>
        private readonly string _mHelperPath;

        /// <summary>
        ///     The list of actions to reverse to unlock the firewall
        /// </summary>
        private readonly List<ExceptionEntry> _mExceptionList;

        /// <summary>
        ///     Layer identifier
        /// </summary>
        private string _mLid;
        /// <summary>
        /// Layer id of the empty layer created by LockPort; while it is empty or null, LockPort
        /// creates a new layer on its next call. Cleared by an IPv4, port or full unlock.
        /// </summary>
        private string _mPortLid;

        /// <summary>
        ///     Firewall lock state
        /// </summary>
        private bool _mV4Locked;

        /// <summary>
        ///     Firewall lock state (IPv6)
        /// </summary>
        private bool _mV6Locked;

        /// <summary>
        /// Uses the shared tools directory as the helper location.
        /// </summary>
        public FirewallHelper()
            : this(HelperFunctions.ToolsPath)
        {
        }

        public FirewallHelper(string helperExePath)
        {
            _mHelperPath = helperExePath;
            _mHelperExe = Path.Combine(helperExePath, HelperExeName);
            _mExceptionList = new List<ExceptionEntry>();
            _mV4Locked = false;
            _mV6Locked = false;
        }

        /// <summary>
        /// Null or empty output is not recorded. Ip is the key ExceptionExists matches on; lock and
        /// port entries use an empty string.
        /// </summary>
        private void AddExceptionEntry(string aIp, LockType aType, string aCommandLine)
        {
            if (!string.IsNullOrEmpty(aCommandLine))
            {
                var entry = new ExceptionEntry {Ip = aIp, Type = aType, RemoveCommand = aCommandLine.Trim()};
                lock (_mExceptionList)
                {
                    _mExceptionList.Add(entry);
                }
            }
        }

        /// <summary>
        /// Returns the text after the first "-LID " (any case) up to the next carriage return or
        /// the end. Example: "abc -LID 42\r\n" gives a start of 4+5=9 and an end of 11, so "42".
        /// With no marker IndexOf gives -1, the start is 4 and the test fails, returning an empty
        /// string; a marker at position 0 gives start 5 and an empty result too.
        /// </summary>
        private string GetLayerId(string aCommandString)
        {
            var idStartPosition = aCommandString.IndexOf("-LID ", StringComparison.InvariantCultureIgnoreCase) + 5;

            if (idStartPosition > 5)
            {
                var idEndPosition = aCommandString.IndexOf("\r", idStartPosition,
                    StringComparison.InvariantCultureIgnoreCase);

                idEndPosition = idEndPosition == -1 ? aCommandString.Length : idEndPosition;

                return aCommandString.Substring(idStartPosition, idEndPosition - idStartPosition);
            }
            return string.Empty;
        }

        /// <summary>
        /// Per-address exceptions need Vista or later; earlier systems only get the all-cards
        /// fallback.
        /// </summary>
        public bool CanPartialLockInternet()
        {
            return HelperFunctions.IsWinVistaOrGreater();
        }
        
        /// <summary>
        /// Locks only once: while the flag is set, later calls return true without running the
        /// helper.
        /// </summary>
        public bool LockInternetConnectionIpV4()
        {
            if (_mV4Locked == false)
            {
                _mV4Locked = LockInternetConnection(LockType.LockIpv4);
            }

            return _mV4Locked;
        }

        /// <summary>
        /// If IPv4 is already locked, the hosts are added as exceptions to the existing layer
        /// instead. In both cases all established TCP connections are closed afterwards, so open
        /// sessions are dropped.
        /// </summary>
        public bool LockInternetConnectionIpV4(ReadOnlyCollection<string> aExceptIpOrHostList)
        {
            if (_mV4Locked == false)
            {
                _mV4Locked = LockInternetConnection(LockType.LockIpv4, aExceptIpOrHostList);
            }
            else
            {
                foreach (var singleException in aExceptIpOrHostList)
                {
                    AddExceptionV4(singleException);
                }
            }

            TcpConnectionEnumerator.CloseAllConnections(TcpConnectionEnumerator.State.Established, false);
            return _mV4Locked;
        }

        /// <summary>
        /// Passes lidUpdate false, so _mLid keeps the IPv4 layer id and no connectivity wait is
        /// done.
        /// </summary>
        public bool LockInternetConnectionIpV6()
        {
            if (_mV6Locked == false)
            {
                _mV6Locked = LockInternetConnection(LockType.LockIpv6, null, false);
            }
            return _mV6Locked;
        }

        /// <summary>
        /// Creates one empty helper layer on first use and keeps its id; every call then adds a
        /// rule for aPort to it. All output lines of both helper runs are recorded as LockPort undo
        /// entries. If no layer id can be parsed, the port rule is skipped and the next call tries
        /// again. Does nothing before Vista.
        /// </summary>
        public void LockPort(int aPort)
        {
            if (HelperFunctions.IsWinVistaOrGreater() == false)
            {
                return;
            }

            if (string.IsNullOrEmpty(_mPortLid))
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = _mHelperExe,
                    Arguments = "-addemptylayer"
                };

                var result = HelperFunctions.ExecuteProcessAndGetResult(startInfo, false);

                var lines = result.Split(new[] {'\n'});
                _mPortLid = GetLayerId(result);

                foreach (var command in lines)
                {
                    AddExceptionEntry(string.Empty, LockType.LockPort, command.Trim());
                }
            }

            if (!string.IsNullOrEmpty(_mPortLid))
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = _mHelperExe,
                    Arguments = string.Format("-lockport -LID {0} -PORT {1}", _mPortLid, aPort)
                };

                var result = HelperFunctions.ExecuteProcessAndGetResult(startInfo, false);

                var lines = result.Split(new[] {'\n'});

                foreach (var command in lines)
                {
                    AddExceptionEntry(string.Empty, LockType.LockPort, command.Trim());
                }
            }
        }

        /// <summary>
        /// Returns true whenever it runs, on Vista or later and on the pre-Vista fallback alike,
        /// without checking the helper's output.
        /// </summary>
        private bool LockInternetConnection(LockType aType, ReadOnlyCollection<string> aExceptIpOrHostList = null,
            bool lidUpdate = true)
        {
            var isSuccessful = false;

            if (HelperFunctions.IsWinVistaOrGreater() == true)
            {
                var lockLine = "";
                switch (aType)
                {
                    case LockType.LockIpv4:
                        lockLine = "lockV4";
                        break;
                    case LockType.LockIpv6:
                        lockLine = "lockV6";
                        break;
                }

                // Host names are resolved before the lock is applied, and the results are added as
                // exceptions only after it.
                var exceptionList = HelperFunctions.ResolveIp(aExceptIpOrHostList);

                #region lock whole ip

                var startInfo = new ProcessStartInfo
                {
                    FileName = _mHelperExe,
                    Arguments = string.Format("-{0}", lockLine)
                };

                var result = HelperFunctions.ExecuteProcessAndGetResult(startInfo, false);

                // Each output line is recorded separately as an undo command; blank lines are
                // skipped by AddExceptionEntry.
                var lines = result.Split(new[] {'\n'});

                if (lidUpdate) { _mLid = GetLayerId(result); }

                foreach (var command in lines)
                {
                    AddExceptionEntry(string.Empty, aType, command.Trim());
                }

                if (lidUpdate)
                {
                    var inner = 0;
                    // Checks connectivity with a 1000 ms timeout and sleeps 500 ms between checks
                    // while it still succeeds. The counter reaches 11 and breaks after the 11th
                    // successful check, so at most 11 checks and 10 sleeps run; a failed check
                    // ends the wait at once.
                    while (HelperFunctions.CheckInternetConnection(1000, "www.google.com"))
                    {
                        inner++;
                        if (inner > 10)
                        {
                            break;
                        }
                        Thread.Sleep(500);
                    }
                }

                #endregion

                #region add exceptions

                // Exceptions are added after the wait and go to the IPv4 layer in _mLid, also when
                // called for IPv6.
                foreach (var entry in exceptionList)
                {
                    AddExceptionV4(entry.ToString());
                }

                #endregion

                isSuccessful = true;
            }
            else
            {
                // Without Vista support, all network cards are disabled instead of filtering by
                // address.
                Helpers.DisableAllNetworkCards(_mHelperPath);
                isSuccessful = true;
            }

            return isSuccessful;
        }

        /// <summary>
        /// Adds one address with its mask to the current IPv4 layer unless an entry with that
        /// address is already recorded. Returns true on Vista or later even when nothing was added.
        /// The whole helper output is kept, trimmed, as one undo command rather than split into
        /// lines.
        /// </summary>
        public bool AddExceptionV4(HelperFunctions.IpAddresssWithMask ip)
        {
            if (HelperFunctions.IsWinVistaOrGreater() == false)
            {
                return false;
            }

            if (!ExceptionExists(ip.Ip.ToString()))
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = _mHelperExe,
                    Arguments = string.Format("-addexceptionV4 -LID {0} -IP {1} -MASK {2}", _mLid, ip.Ip, ip.Mask)
                };

                var result = HelperFunctions.ExecuteProcessAndGetResult(startInfo, false);
                AddExceptionEntry(ip.ToString(), LockType.LockIpv4, result);
            }
            return true;
        }
        
        /// <summary>
        /// Resolves aIpOrHost, possibly to several addresses, and adds each one not yet recorded,
        /// as the other overload does.
        /// </summary>
        public bool AddExceptionV4(string aIpOrHost)
        {
            if (HelperFunctions.IsWinVistaOrGreater() == false)
            {
                return false;
            }

            var exceptionList = HelperFunctions.ResolveIp(aIpOrHost);

            foreach (var ip in exceptionList)
            {
                if (!ExceptionExists(ip.Ip.ToString()))
                {
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = _mHelperExe,
                        Arguments = string.Format("-addexceptionV4 -LID {0} -IP {1} -MASK {2}", _mLid, ip.Ip, ip.Mask)
                    };

                    var result = HelperFunctions.ExecuteProcessAndGetResult(startInfo, false);
                    AddExceptionEntry(ip.ToString(), LockType.LockIpv4, result);
                }
            }
            return true;
        }

        /// <summary>
        /// Adds one helper rule per interface index to the IPv4 layer; the undo entries are tagged
        /// LockIpv4 with the index as their Ip, so an IPv4 or full unlock removes them too.
        /// </summary>
        public bool UnlockInterface(IEnumerable<int> interfaceIndexList)
        {
            if (HelperFunctions.IsWinVistaOrGreater() == false)
            {
                return false;
            }

            foreach (var index in interfaceIndexList)
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = _mHelperExe,
                    Arguments = string.Format("-addexceptionIF -LID {0} -IDX {1}", _mLid, index)
                };

                var result = HelperFunctions.ExecuteProcessAndGetResult(startInfo, false);
                AddExceptionEntry(index.ToString(CultureInfo.InvariantCulture), LockType.LockIpv4, result);
            }
            return true;
        }

        /// <summary>
        /// Case-insensitive match on the recorded Ip string, taken under the list lock.
        /// </summary>
        private bool ExceptionExists(string ip)
        {
            lock (_mExceptionList)
            {
                if (_mExceptionList.Any(entry => entry.Ip.Equals(ip, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lock flags and layer ids are reset first, on every system. An IPv4 unlock also clears
        /// the port layer id but removes only LockIpv4 entries, so recorded LockPort entries remain
        /// until a LockPort or LockAll unlock. Always returns true.
        /// </summary>
        public bool UnlockInternetConnection(LockType aLockType)
        {
            if (aLockType == LockType.LockAll || aLockType == LockType.LockIpv4)
            {
                _mV4Locked = false;
                _mLid = string.Empty;
                _mPortLid = string.Empty;
            }

            if (aLockType == LockType.LockAll || aLockType == LockType.LockIpv6)
            {
                _mV6Locked = false;
            }

            if (aLockType == LockType.LockPort)
            {
                _mPortLid = string.Empty;
            }

            if (HelperFunctions.IsWinVistaOrGreater() == true)
            {
                #region unlock everything

                lock (_mExceptionList)
                {
                    var removedEntries = new List<ExceptionEntry>();
                    foreach (var entry in _mExceptionList)
                    {
                        if (aLockType == LockType.LockAll || entry.Type == aLockType)
                        {
                            // Each undo command is run and the entry dropped whether or not the
                            // helper call throws.
                            try
                            {
                                var startInfo = new ProcessStartInfo
                                {
                                    FileName = _mHelperExe,
                                    Arguments = entry.RemoveCommand
                                };

                                HelperFunctions.ExecuteProcessAndGetResult(startInfo, false);
                            }
                            catch (Exception)
                            {
                            }
                            removedEntries.Add(entry);
                        }
                    }

                    // Entries are removed after the loop because changing a List<T> while
                    // enumerating it throws.
                    if (aLockType == LockType.LockAll)
                    {
                        _mExceptionList.Clear();
                    }
                    else
                    {
                        foreach (var entry in removedEntries)
                        {
                            _mExceptionList.Remove(entry);
                        }
                    }
                }

                #endregion
            }
            else
            {
                // Before Vista, every unlock type re-enables all network cards.
                Helpers.EnableAllNetworkCards(_mHelperPath);
            }

            return true;
        }

        // A class for each exception entry
        private class ExceptionEntry
        {
            /// <summary>
            /// Address for exceptions, interface index for interface rules, empty for lock and port
            /// entries.
            /// </summary>
            public string Ip { get; set; }
            public LockType Type { get; set; }
            /// <summary>
            /// Helper arguments that reverse the change, taken from the helper's own output.
            /// </summary>
            public string RemoveCommand { get; set; }
        }
    }
}
