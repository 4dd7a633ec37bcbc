// Stand-in of the DispDataService host: one session per joined client. A display is known by its
// address (ClientDispInfo.IpAdr:Port). AllocateDisplay gives one session the display and opens a TCP
// connection to it; Write sends the bytes there and answers with EndOfTransmission, and what the
// display sends back goes to the owner as RxData. Display data (PersistentWrite) and meta data
// (SetMetaData) are kept per display and handed to the other joined clients of that display.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace DispDataServiceStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
    public class GeneralDispData : IGeneralDispData
    {
        // Result codes the client expects (AllocDispResult, WriteResult).
        const int Success = 0, Busy = 1, NotAllocated = 1, ConnectionFailed = 2;

        class Display
        {
            public string IpAdr;
            public int Port;
            public List<GeneralDispData> Clients = new List<GeneralDispData>();
            public GeneralDispData Owner;
            public TcpClient Connection;
            public Dictionary<string, byte[]> DispData = new Dictionary<string, byte[]>();
            public Dictionary<string, byte[]> MetaData = new Dictionary<string, byte[]>();
            public int Sequence;
        }

        // Every display by address; also the lock for all shared state.
        static readonly Dictionary<string, Display> Displays = new Dictionary<string, Display>();

        string _clientId;
        Display _display;
        IGeneralDispDataCallback _callback;

        public void Join(string clientGuid, ClientDispInfo dispInfo)
        {
            _clientId = clientGuid;
            _callback = OperationContext.Current.GetCallbackChannel<IGeneralDispDataCallback>();
            string key = dispInfo.IpAdr + ":" + dispInfo.Port;
            lock (Displays)
            {
                if (!Displays.TryGetValue(key, out _display))
                {
                    Displays.Add(key, _display = new Display { IpAdr = dispInfo.IpAdr, Port = dispInfo.Port });
                }
                _display.Clients.Add(this);
            }
            OperationContext.Current.Channel.Faulted += (s, e) => Leave();
            Console.WriteLine("join {0}: {1} {2} at {3}", clientGuid, dispInfo.DispName, dispInfo.DispType, key);
        }

        public void Leave()
        {
            ReleaseDisplay();
            lock (Displays)
            {
                _display.Clients.Remove(this);
            }
            Console.WriteLine("leave {0}", _clientId);
        }

        public int AllocateDisplay()
        {
            lock (Displays)
            {
                if (_display.Owner != null && _display.Owner != this)
                {
                    return Busy;
                }
                if (_display.Connection == null)
                {
                    try
                    {
                        _display.Connection = new TcpClient(_display.IpAdr, _display.Port);
                    }
                    catch (SocketException e)
                    {
                        Console.WriteLine("display {0}:{1}: {2}", _display.IpAdr, _display.Port, e.Message);
                        return ConnectionFailed;
                    }
                    Display display = _display;
                    TcpClient connection = _display.Connection;
                    new Thread(() => ReadDisplay(display, connection)) { IsBackground = true }.Start();
                }
                _display.Owner = this;
                return Success;
            }
        }

        public bool ReleaseDisplay()
        {
            lock (Displays)
            {
                if (_display.Owner != this)
                {
                    return false;
                }
                _display.Owner = null;
                if (_display.Connection != null)
                {
                    _display.Connection.Close();
                    _display.Connection = null;
                }
                return true;
            }
        }

        public int Write(byte[] buffer)
        {
            TcpClient connection;
            lock (Displays)
            {
                if (_display.Owner != this)
                {
                    return NotAllocated;
                }
                connection = _display.Connection;
            }
            var result = new EotResult { Result = true, Error = "" };
            try
            {
                connection.GetStream().Write(buffer, 0, buffer.Length);
            }
            catch (Exception e)
            {
                result = new EotResult { Result = false, Error = "Connection to display lost: " + e.Message };
            }
            IGeneralDispDataCallback callback = _callback;
            Send(() => callback.EndOfTransmission(result));
            return Success;
        }

        public int PersistentWrite(byte[] buffer, string dataID)
        {
            int result = Write(buffer);
            if (result == Success)
            {
                Store(_display.DispData, dataID, buffer, (c, data, seq) => c.DispDataUpdated(_clientId, new[] { dataID }, new[] { data }));
            }
            return result;
        }

        public void SetMetaData(string dataID, byte[] buffer)
        {
            Store(_display.MetaData, dataID, buffer, (c, data, seq) => c.MetaDataUpdated(_clientId, seq, data));
        }

        public byte[] GetDispData(string dataID)
        {
            return Get(_display.DispData, dataID);
        }

        public RegData[] GetAllDispData()
        {
            return GetAll(_display.DispData);
        }

        public byte[] GetMetaData(string dataID)
        {
            return Get(_display.MetaData, dataID);
        }

        public RegData[] GetAllMetaData()
        {
            return GetAll(_display.MetaData);
        }

        public void CallbackReply(Message reply)
        {
        }

        /// <summary>
        /// Keeps the data and tells the other clients of the display, with a sequence number that
        /// grows with every change.
        /// </summary>
        void Store(Dictionary<string, byte[]> store, string dataID, byte[] buffer, Action<IGeneralDispDataCallback, RegData, int> notify)
        {
            var data = new RegData { DataId = dataID, Data = buffer };
            int seq;
            List<GeneralDispData> others;
            lock (Displays)
            {
                store[dataID] = buffer;
                seq = ++_display.Sequence;
                others = _display.Clients.FindAll(c => c != this);
            }
            foreach (GeneralDispData other in others)
            {
                IGeneralDispDataCallback callback = other._callback;
                Send(() => notify(callback, data, seq));
            }
        }

        static byte[] Get(Dictionary<string, byte[]> store, string dataID)
        {
            lock (Displays)
            {
                byte[] data;
                return store.TryGetValue(dataID, out data) ? data : null;
            }
        }

        static RegData[] GetAll(Dictionary<string, byte[]> store)
        {
            lock (Displays)
            {
                return store.Select(p => new RegData { DataId = p.Key, Data = p.Value }).ToArray();
            }
        }

        /// <summary>
        /// Hands what the display sends to the session that owns it, until the connection closes.
        /// </summary>
        static void ReadDisplay(Display display, TcpClient connection)
        {
            var buffer = new byte[4096];
            try
            {
                int count;
                while ((count = connection.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] data = buffer.Take(count).ToArray();
                    GeneralDispData owner;
                    lock (Displays)
                    {
                        owner = display.Owner;
                    }
                    if (owner != null)
                    {
                        IGeneralDispDataCallback callback = owner._callback;
                        Send(() => callback.RxData(data));
                    }
                }
            }
            catch (Exception)
            {
                // closed by ReleaseDisplay
            }
            lock (Displays)
            {
                if (display.Connection == connection)
                {
                    display.Connection = null;
                }
            }
        }

        /// <summary>
        /// Callbacks go out on a worker thread, never inside an operation; a client that has gone
        /// away is skipped.
        /// </summary>
        static void Send(Action callback)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Console.WriteLine("callback failed: " + e.Message);
                }
            });
        }
    }
}
