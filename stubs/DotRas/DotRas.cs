// Stand-in for the DotRas library (Windows RAS dialing), which no package registry serves and whose
// Windows RAS API does not exist here. It holds only the members the project calls. Phonebooks live
// in this process; a dial opens a TCP connection to the entry's server on the PPTP port (1723) and
// reports Connected, an error or a time-out through DialCompleted. A connected entry is listed among
// the active connections, with its local address as IP projection, until it is hung up.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace DotRas
{
    public enum RasPhoneBookType { User, AllUsers }
    public enum RasDeviceType { Vpn }
    public enum RasVpnStrategy { Default, PptpOnly, L2tpOnly }
    public enum RasEncryptionType { None, Require }
    public enum RasPreSharedKey { Client }
    public enum RasProjectionType { IP }

    public class RasDevice
    {
        public string Name { get; private set; }

        /// <summary>
        /// Unlike DotRas, which looks the name up among the installed RAS devices, this stub makes
        /// a device of any name it is given and ignores deviceType.
        /// </summary>
        public static RasDevice GetDeviceByName(string name, RasDeviceType deviceType)
        {
            return new RasDevice { Name = name };
        }
    }

    public class RasEntryOptions
    {
        public bool ReconnectIfDropped { get; set; }
        public bool UsePreSharedKey { get; set; }
        public bool RequireEap { get; set; }
        public bool RequireDataEncryption { get; set; }
        public bool RequireSpap { get; set; }
        public bool RequireWin95MSChap { get; set; }
        public bool RequireMSEncryptedPassword { get; set; }
        public bool RequireMSChap2 { get; set; }
        public bool RequireMSChap { get; set; }
        public bool RequireChap { get; set; }
        public bool RequirePap { get; set; }
        public bool RequireEncryptedPassword { get; set; }
        public bool UseLogOnCredentials { get; set; }
    }

    public class RasEntry
    {
        internal RasPhoneBook Owner;
        internal string PreSharedKey;

        public RasEntry(string name)
        {
            Name = name;
            Options = new RasEntryOptions();
        }

        public string Name { get; private set; }
        public string PhoneNumber { get; set; }
        public RasVpnStrategy VpnStrategy { get; set; }
        public RasDevice Device { get; set; }
        public RasEncryptionType EncryptionType { get; set; }
        public RasEntryOptions Options { get; private set; }

        public static RasEntry CreateVpnEntry(string name, string serverAddress, RasVpnStrategy strategy, RasDevice device)
        {
            return new RasEntry(name) { PhoneNumber = serverAddress, VpnStrategy = strategy, Device = device };
        }

        /// <summary>
        /// An entry must belong to a phonebook before it can be written back.
        /// </summary>
        public bool Update()
        {
            if (Owner == null)
                throw new InvalidOperationException("The entry is not in a phonebook.");
            Owner.Entries.Store(this);
            return true;
        }

        /// <summary>
        /// The key argument is ignored and the value is only kept on this object, whereas DotRas
        /// hands the pre-shared key to Windows RAS for the phonebook entry.
        /// </summary>
        public bool UpdateCredentials(RasPreSharedKey key, string value)
        {
            if (Owner == null)
                throw new InvalidOperationException("The entry is not in a phonebook.");
            PreSharedKey = value;
            return true;
        }
    }

    public class RasEntryCollection
    {
        private readonly RasPhoneBook _owner;
        private readonly Dictionary<string, RasEntry> _entries = new Dictionary<string, RasEntry>(StringComparer.OrdinalIgnoreCase);

        internal RasEntryCollection(RasPhoneBook owner)
        {
            _owner = owner;
        }

        public RasEntry this[string name]
        {
            get { lock (_entries) return _entries[name]; }
        }

        public bool Contains(string name)
        {
            lock (_entries) return _entries.ContainsKey(name);
        }

        public void Add(RasEntry entry)
        {
            lock (_entries)
            {
                if (_entries.ContainsKey(entry.Name))
                    throw new ArgumentException("An entry of this name exists already.");
                entry.Owner = _owner;
                _entries[entry.Name] = entry;
            }
        }

        internal void Store(RasEntry entry)
        {
            lock (_entries) _entries[entry.Name] = entry;
        }
    }

    public class RasPhoneBook
    {
        private static readonly Dictionary<string, RasPhoneBook> Opened = new Dictionary<string, RasPhoneBook>();

        public string Path { get; private set; }
        public RasEntryCollection Entries { get; private set; }

        public static string GetPhoneBookPath(RasPhoneBookType phoneBookType)
        {
            var folder = Environment.GetFolderPath(phoneBookType == RasPhoneBookType.AllUsers
                ? Environment.SpecialFolder.CommonApplicationData
                : Environment.SpecialFolder.ApplicationData);
            return System.IO.Path.Combine(folder, "Microsoft", "Network", "Connections", "Pbk", "rasphone.pbk");
        }

        /// <summary>
        /// Every phonebook opened on the same path in this process shares its entries.
        /// </summary>
        public void Open(string path)
        {
            lock (Opened)
            {
                RasPhoneBook book;
                if (!Opened.TryGetValue(path, out book))
                {
                    book = this;
                    Entries = new RasEntryCollection(this);
                    Opened[path] = this;
                }
                Path = path;
                Entries = book.Entries;
            }
        }

        internal static RasEntry Find(string path, string entryName)
        {
            RasPhoneBook book;
            lock (Opened)
                if (path == null || !Opened.TryGetValue(path, out book))
                    throw new FileNotFoundException("The phonebook is not open.", path);
            if (!book.Entries.Contains(entryName))
                throw new ArgumentException("No entry named " + entryName);
            return book.Entries[entryName];
        }
    }

    public class RasHandle
    {
        public bool IsClosed { get; internal set; }
    }

    public class RasIPInfo
    {
        public IPAddress IPAddress { get; internal set; }
    }

    public class RasConnection
    {
        private static readonly List<RasConnection> Active = new List<RasConnection>();
        private TcpClient _link;

        public RasHandle Handle { get; private set; }
        public string EntryName { get; private set; }

        internal static RasConnection Open(string entryName, RasHandle handle, TcpClient link)
        {
            var connection = new RasConnection { EntryName = entryName, Handle = handle, _link = link };
            lock (Active) Active.Add(connection);
            return connection;
        }

        public static ReadOnlyCollection<RasConnection> GetActiveConnections()
        {
            lock (Active) return Active.ToList().AsReadOnly();
        }

        public static RasConnection GetActiveConnectionByHandle(RasHandle handle)
        {
            lock (Active) return Active.FirstOrDefault(c => c.Handle == handle);
        }

        /// <summary>
        /// Throws once the link is hung up.
        /// </summary>
        public void GetConnectionStatus()
        {
            // DotRas returns a RasConnectionStatus here; this stub returns nothing and only checks
            // whether the handle was closed.
            if (Handle.IsClosed)
                throw new InvalidOperationException("The connection is closed.");
        }

        public object GetProjectionInfo(RasProjectionType projectionType)
        {
            // projectionType is ignored, so any kind asked for gives a RasIPInfo, whereas DotRas
            // returns the information for the requested projection.
            if (Handle.IsClosed)
                return null;
            return new RasIPInfo { IPAddress = ((IPEndPoint)_link.Client.LocalEndPoint).Address };
        }

        public void HangUp()
        {
            lock (Active) Active.Remove(this);
            Handle.IsClosed = true;
            _link.Close();
        }
    }

    public class DialCompletedEventArgs : EventArgs
    {
        public DialCompletedEventArgs(RasHandle handle, Exception error, bool timedOut, bool connected)
        {
            Handle = handle;
            Error = error;
            TimedOut = timedOut;
            Connected = connected;
        }

        public RasHandle Handle { get; private set; }
        public Exception Error { get; private set; }
        public bool TimedOut { get; private set; }
        public bool Connected { get; private set; }
    }

    public class RasDialer
    {
        /// <summary>
        /// The TCP port of the PPTP control connection.
        /// </summary>
        public const int PptpPort = 1723;

        private const int DialTimeout = 15000;

        private TcpClient _link;
        private volatile bool _busy;

        public event EventHandler<DialCompletedEventArgs> DialCompleted;

        public string EntryName { get; set; }
        public string PhoneBookPath { get; set; }
        /// <summary>
        /// Dial never reads these credentials, so no user name or password reaches the server,
        /// unlike DotRas, which dials with them.
        /// </summary>
        public NetworkCredential Credentials { get; set; }

        public bool IsBusy
        {
            get { return _busy; }
        }

        /// <summary>
        /// Starts the dial and returns its handle at once; the outcome arrives through
        /// DialCompleted.
        /// </summary>
        public RasHandle DialAsync()
        {
            if (_busy)
                throw new InvalidOperationException("A dial is already in progress.");
            var entry = RasPhoneBook.Find(PhoneBookPath, EntryName);
            var handle = new RasHandle();
            var link = new TcpClient();
            _link = link;
            _busy = true;
            Task.Run(() => Dial(entry, handle, link));
            return handle;
        }

        private void Dial(RasEntry entry, RasHandle handle, TcpClient link)
        {
            DialCompletedEventArgs result;
            try
            {
                var attempt = link.ConnectAsync(entry.PhoneNumber, PptpPort);
                if (!attempt.Wait(DialTimeout))
                {
                    link.Close();
                    handle.IsClosed = true;
                    result = new DialCompletedEventArgs(handle, null, true, false);
                }
                else
                {
                    RasConnection.Open(entry.Name, handle, link);
                    result = new DialCompletedEventArgs(handle, null, false, true);
                }
            }
            catch (Exception e)
            {
                link.Close();
                handle.IsClosed = true;
                // A cancelled dial ends without an error.
                result = new DialCompletedEventArgs(handle, _link == null ? null : (e.InnerException ?? e), false, false);
            }
            _busy = false;
            DialCompleted?.Invoke(this, result);
        }

        public void DialAsyncCancel()
        {
            var link = _link;
            _link = null;
            if (link != null)
                link.Close();
        }
    }
}
