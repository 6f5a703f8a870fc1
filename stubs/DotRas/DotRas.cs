// Stand-in for Windows' Remote Access Service (RAS) as the DotRas wrapper shows it to the program:
// a phone book read from and written to the real .pbk file, a dialer that checks its entry, credentials
// and server name, and connections kept by this process instead of by Windows.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;

namespace DotRas
{
    // The numbers a .pbk file holds as VpnStrategy=N.
    public enum RasVpnStrategy
    {
        PptpFirst = 2,
        L2tpFirst = 4,
        SstpFirst = 6
    }

    public enum RasConnectionState
    {
        PortOpened,
        ConnectDevice,
        AllDevicesConnected,
        Connected
    }

    public enum RasProjectionType
    {
        IP
    }

    public class RasException : Exception
    {
        public RasException(string message) : base(message)
        {
        }
    }

    public class RasEapOptions
    {
        /// <summary>
        /// The arguments are dropped here; DotRas keeps them as the options' properties.
        /// </summary>
        public RasEapOptions(bool nonInteractive, bool logOn, bool preview)
        {
        }
    }

    public class RasDialOptions
    {
        /// <summary>
        /// Every flag is dropped here, unlike DotRas, which keeps each as a property that the dial
        /// reads.
        /// </summary>
        public RasDialOptions(bool usePrefixSuffix, bool pausedStates, bool setModemSpeaker, bool setSoftwareCompression,
            bool disableConnectedUI, bool disableReconnectUI, bool disableReconnect, bool noUser, bool useCustomScripting,
            bool internetConnectionFirewall, bool saveDefaultCredentials)
        {
        }
    }

    public sealed class RasHandle : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class RasIPInfo
    {
        internal RasIPInfo(IPAddress address)
        {
            IPAddress = address;
        }

        public IPAddress IPAddress { get; private set; }
    }

    public class RasEntry
    {
        private readonly string phoneBookPath;

        internal RasEntry(string name, string phoneBookPath)
        {
            Name = name;
            this.phoneBookPath = phoneBookPath;
        }

        internal string Name { get; private set; }

        public RasVpnStrategy VpnStrategy { get; set; }

        // Writes the entry's VpnStrategy back into its section of the phone book file.
        public void Update()
        {
            string[] lines = File.ReadAllLines(phoneBookPath);
            string section = null;
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].StartsWith("["))
                    section = lines[i].Trim('[', ']');
                else if (section == Name && lines[i].StartsWith("VpnStrategy="))
                    lines[i] = "VpnStrategy=" + (int)VpnStrategy;
            }
            File.WriteAllLines(phoneBookPath, lines);
        }
    }

    public class RasEntryCollection
    {
        private readonly Dictionary<string, RasEntry> entries = new Dictionary<string, RasEntry>();

        internal void Add(RasEntry entry)
        {
            entries[entry.Name] = entry;
        }

        public bool Contains(string name)
        {
            return entries.ContainsKey(name);
        }

        public RasEntry this[string name]
        {
            get { return entries[name]; }
        }
    }

    public class RasPhoneBook
    {
        public RasPhoneBook()
        {
            Entries = new RasEntryCollection();
        }

        public RasEntryCollection Entries { get; private set; }

        // Reads the [sections] of a .pbk file and the VpnStrategy=N line of each.
        public void Open(string phoneBookPath)
        {
            RasEntry entry = null;
            foreach (string line in File.ReadAllLines(phoneBookPath))
            {
                if (line.StartsWith("["))
                {
                    entry = new RasEntry(line.Trim('[', ']'), phoneBookPath);
                    Entries.Add(entry);
                }
                else if (entry != null && line.StartsWith("VpnStrategy="))
                {
                    entry.VpnStrategy = (RasVpnStrategy)int.Parse(line.Substring("VpnStrategy=".Length));
                }
            }
        }
    }

    public class RasConnection
    {
        private static readonly List<RasConnection> active = new List<RasConnection>();
        private readonly IPAddress address;

        internal RasConnection(string entryName, RasHandle handle, IPAddress address)
        {
            EntryName = entryName;
            Handle = handle;
            this.address = address;
        }

        public string EntryName { get; private set; }

        public RasHandle Handle { get; private set; }

        internal static void Add(RasConnection connection)
        {
            lock (active)
                active.Add(connection);
        }

        public static ReadOnlyCollection<RasConnection> GetActiveConnections()
        {
            lock (active)
                return new List<RasConnection>(active).AsReadOnly();
        }

        public static RasConnection GetActiveConnectionByHandle(RasHandle handle)
        {
            lock (active)
                return active.Find(connection => connection.Handle == handle);
        }

        /// <summary>
        /// The projection type is ignored, and IPAddress is the server's resolved address; in
        /// DotRas the IP projection's IPAddress is the local end's address and the server's is
        /// ServerIPAddress.
        /// </summary>
        public object GetProjectionInfo(RasProjectionType projectionType)
        {
            return new RasIPInfo(address);
        }

        public void HangUp()
        {
            lock (active)
                active.Remove(this);
        }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(RasConnectionState state)
        {
            State = state;
        }

        public RasConnectionState State { get; private set; }
    }

    public class DialCompletedEventArgs : AsyncCompletedEventArgs
    {
        public DialCompletedEventArgs(Exception error, bool cancelled, bool timedOut, bool connected)
            : base(error, cancelled, null)
        {
            TimedOut = timedOut;
            Connected = connected;
        }

        public bool TimedOut { get; private set; }

        public bool Connected { get; private set; }
    }

    public class RasDialer : Component
    {
        private readonly object dialLock = new object();
        private bool cancelled;

        public RasDialer()
        {
        }

        public RasDialer(IContainer container)
        {
            container.Add(this);
        }

        public NetworkCredential Credentials { get; set; }
        public RasEapOptions EapOptions { get; set; }
        public int HangUpPollingInterval { get; set; }
        public RasDialOptions Options { get; set; }
        public ISynchronizeInvoke SynchronizingObject { get; set; }
        public string EntryName { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneBookPath { get; set; }
        public bool IsBusy { get; private set; }

        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<DialCompletedEventArgs> DialCompleted;

        // Dials on another thread; the outcome comes in DialCompleted.
        public RasHandle DialAsync()
        {
            lock (dialLock)
            {
                if (IsBusy)
                    throw new InvalidOperationException("A dial is already in progress.");
                IsBusy = true;
                cancelled = false;
            }
            RasHandle handle = new RasHandle();
            ThreadPool.QueueUserWorkItem(state => Dial(handle));
            return handle;
        }

        /// <summary>
        /// Only sets a flag that is checked after every state has been raised, so a cancel never
        /// interrupts the dial; DotRas cancels the dial in progress.
        /// </summary>
        public void DialAsyncCancel()
        {
            lock (dialLock)
                cancelled = true;
        }

        private void Dial(RasHandle handle)
        {
            DialCompletedEventArgs outcome;
            try
            {
                RasPhoneBook book = new RasPhoneBook();
                book.Open(PhoneBookPath);
                if (!book.Entries.Contains(EntryName))
                    throw new RasException("The phone book entry '" + EntryName + "' does not exist.");
                if (Credentials == null)
                    throw new RasException("No credentials were given.");
                if (string.IsNullOrEmpty(PhoneNumber))
                    throw new RasException("No server name was given.");
                IPAddress address = Dns.GetHostAddresses(PhoneNumber)[0];
                // Every state is raised at once, one after another, whatever the network does;
                // DotRas reports a state only as RAS reaches it.
                foreach (RasConnectionState state in Enum.GetValues(typeof(RasConnectionState)))
                    Raise(StateChanged, new StateChangedEventArgs(state));
                lock (dialLock)
                {
                    if (!cancelled)
                        RasConnection.Add(new RasConnection(EntryName, handle, address));
                    outcome = new DialCompletedEventArgs(null, cancelled, false, !cancelled);
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                outcome = new DialCompletedEventArgs(ex as RasException ?? new RasException(ex.Message), false, false, false);
                IsBusy = false;
            }
            Raise(DialCompleted, outcome);
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler == null)
                return;
            if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                SynchronizingObject.BeginInvoke(handler, new object[] { this, e });
            else
                handler(this, e);
        }
    }
}
