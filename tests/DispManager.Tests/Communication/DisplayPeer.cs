/*
 * Two test doubles for the communication layer. DisplayPeer is a TCP server on the loopback
 * address that accepts one link at a time on a background thread. It records every byte it
 * receives as Latin-1 text, and it replies through the Answer callback. TestComClient registers
 * with a ComChannelManager under key 1. For a protocol it requests channels, starts the protocol,
 * waits up to ten seconds for Finished, releases the channels and returns the result. The peer's
 * received text is shared between its serving thread and the test thread under a lock, while
 * _client is replaced on every accept.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DispManager.Communication;
using DispManager.Components.Storage;
using Xunit;

namespace DispManager.Tests.Communication
{
    /// <summary>
    /// A display board on 127.0.0.1: keeps what it receives and answers through Answer, which gets
    /// the text received since its last reply and returns the reply or null.
    /// </summary>
    internal sealed class DisplayPeer : IDisposable
    {
        /// <summary>
        /// Code page 28591 maps each byte 0 to 255 to the character with the same code, so bytes
        /// turn into text and back without loss; the tests use it to build and compare frames.
        /// </summary>
        internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>
        /// Port 0 lets the operating system pick a free port; ComInfo reads the assigned one once
        /// the listener has started.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Holds everything received over all links and is never cleared. The serving thread
        /// appends to it while tests read it, so both sides lock on it.
        /// </summary>
        private readonly StringBuilder _received = new StringBuilder();
        /// <summary>
        /// Set by the serving thread on each accept; CloseLink and Dispose act on the most recently
        /// accepted link.
        /// </summary>
        private TcpClient _client;

        /// <summary>
        /// The argument holds all text received on the current link since the last non-null reply.
        /// The default answers nothing, and the delegate runs on the serving thread.
        /// </summary>
        public Func<string, string> Answer = s => null;

        public DisplayPeer()
        {
            // The listener starts before the thread and before the constructor returns, so ComInfo
            // has a valid port as soon as the peer exists.
            _listener.Start();
            // A background thread does not keep the test process alive if Dispose is never
            // reached.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public TcpComInfo ComInfo
        {
            // LocalEndpoint carries the port the OS assigned in place of the requested port 0.
            get { return new TcpComInfo { IpAdr = "127.0.0.1", Port = ((IPEndPoint)_listener.LocalEndpoint).Port }; }
        }

        public string Received
        {
            // Copying under the lock gives a consistent snapshot while the serving thread may
            // still be appending.
            get { lock (_received) { return _received.ToString(); } }
        }

        /// <summary>
        /// Drops the link: with reset, as a broken connection; otherwise closed regularly.
        /// </summary>
        public void CloseLink(bool reset)
        {
            Socket socket = _client.Client;
            if (reset)
            {
                // Lingering enabled with a timeout of 0 makes Close abort the connection with a
                // reset in place of the normal close handshake.
                socket.LingerState = new LingerOption(true, 0);
            }
            else
            {
                // Shutdown sends a regular close, so the client's read sees end of stream.
                socket.Shutdown(SocketShutdown.Both);
            }
            // Either way ServeLink's Read ends, by returning 0 or by throwing, and Serve goes back
            // to accept the next link, so the client under test can reconnect.
            socket.Close();
        }

        public void Dispose()
        {
            // Stopping the listener makes a blocked AcceptTcpClient throw, which ends Serve
            // through its outer catch, so no new link can be made after this.
            _listener.Stop();
            if (_client != null)
            {
                _client.Close();
            }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    _client = _listener.AcceptTcpClient();
                    try
                    {
                        // Serves one link until it closes, then loops to accept again; links are
                        // served one after another, never in parallel.
                        ServeLink(_client.GetStream());
                    }
                    catch (Exception)
                    {
                        // the link was dropped; wait for the next one
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ServeLink(NetworkStream stream)
        {
            // Reset for each link, so text left over from a dropped link is never passed to
            // Answer.
            string pending = "";
            byte[] buffer = new byte[4096];
            int count;
            // Read returns 0 when the client closes the link normally, which ends this link's
            // loop.
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                string text = Latin1.GetString(buffer, 0, count);
                lock (_received)
                {
                    _received.Append(text);
                }
                // Accumulating lets a request split over several reads be answered once complete.
                // For example, "AB" arriving as "A" then "B" calls Answer("A"), gets null, then
                // calls Answer("AB").
                pending += text;
                string reply = Answer(pending);
                if (reply != null)
                {
                    // Only a reply consumes the pending text; after a null answer it keeps
                    // growing.
                    pending = "";
                    byte[] data = Latin1.GetBytes(reply);
                    stream.Write(data, 0, data.Length);
                }
            }
        }
    }

    /// <summary>
    /// Stands for a display document's ViewComChannelClient below its dialogs: registers a channel
    /// key at the ComChannelManager and runs a protocol the way ViewComChannelClient.Transmit does.
    /// </summary>
    internal sealed class TestComClient : IComChannelClient
    {
        /// <summary>
        /// Used both as the key this client registers under and as the protocol's main channel key.
        /// </summary>
        public const int Key = 1;

        private readonly ComChannelManager _manager;
        /// <summary>
        /// Connection state per channel key, filled only by HandleConnectionStateChanged; locked
        /// because the manager's callbacks and the Connected getter may run on different threads.
        /// </summary>
        private readonly Dictionary<int, bool> _connected = new Dictionary<int, bool>();

        public TestComClient(ComChannelManager manager, IComChannelCreator creator)
        {
            _manager = manager;
            // Registering in the constructor means the client can request channels as soon as it
            // exists.
            _manager.RegisterClient(this, creator, Key);
        }

        /// <summary>
        /// Set by HandleRequestedComChannel, so a test can wait for channels the manager grants
        /// later rather than at request time.
        /// </summary>
        public ManualResetEvent Granted = new ManualResetEvent(false);

        public ComJobDispatcher[] GrantedComChannels;

        public bool Connected
        {
            // False until the manager has reported a state for Key.
            get { lock (_connected) { return _connected.ContainsKey(Key) && _connected[Key]; } }
        }

        public TransferResult Transmit(ComProtocolExBase protocol, int packetSize, Action started = null)
        {
            protocol.MainComChannelKey = Key;
            protocol.PacketSize = packetSize;
            // Asks for every key the protocol names; Assert.NotEmpty fails the test when the
            // manager grants nothing right away.
            ComJobDispatcher[] comChannels = _manager.RequestComChannel(this, protocol.ComChannelKeys);
            Assert.NotEmpty(comChannels);
            protocol.SetComChannels(comChannels);
            ManualResetEvent finished = new ManualResetEvent(false);
            // Subscribing before Start ensures a protocol that finishes at once still signals the
            // event.
            protocol.Finished += (s, e) => finished.Set();
            protocol.Start();
            if (started != null)
            {
                // Runs after Start while the protocol is still working, so a test can act
                // mid-transfer, for example by dropping the peer's link.
                started();
            }
            // Waits at most 10000 ms, that is ten seconds.
            Assert.True(finished.WaitOne(10000), "protocol not finished");
            // Releases what the protocol holds after finishing, which is read from
            // protocol.ComChannels rather than from the granted array.
            foreach (ComJobDispatcher comChannel in protocol.ComChannels)
            {
                _manager.ReleaseComChannel(comChannel);
            }
            return protocol.Result;
        }

        bool IComChannelClient.IsConnected(int comChannelKey)
        {
            // Ignores the key asked for and reports the state stored for Key.
            return Connected;
        }

        void IComChannelClient.HandleConnectionStateChanged(bool connected, int comChannelKey)
        {
            lock (_connected)
            {
                // A later report for the same key overwrites the earlier one.
                _connected[comChannelKey] = connected;
            }
        }

        void IComChannelClient.HandleRequestedComChannel(ComJobDispatcher[] comChannels, int[] comChannelKeys)
        {
            GrantedComChannels = comChannels;
            Granted.Set();
        }
    }
}
