/*
 * Drives ModuleIOHandler over a real TCP connection to DconPeer, a loopback thread that answers
 * carriage-return-ended ASCII commands for address 01 and ignores every other address. The first
 * test polls a module at 01, checks the counters and latched inputs it reports, then sends a
 * one-off counter clear; the second uses address 2, which never gets a reply, and waits for the
 * timeout event. Polling begins only with handler.Start, so events and timeouts are set up after
 * the Start helper and before that call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DispManager.Communication;
using DispManager.Communication.IcpCon;
using Xunit;

namespace DispManager.Tests.IO
{
    public class DconModuleIOHandlerTests
    {
        [Fact]
        public void DefaultSequenceReadsLatchedInputsAndCounters()
        {
            using (var peer = new DconPeer())
            {
                var reports = new List<IcpConModuleEventArgs>();
                var handler = Start(peer, new Module7051(1, 5));
                handler.IOResponseEvent += (s, e) => { lock (reports) { reports.Add(e); } };
                try
                {
                    handler.Start();
                    // Counter 4 equals 45 only once the peer has answered "#014" with 10 * 4 + 5;
                    // reports are added on the handler's thread, so the list is read under the
                    // lock.
                    Assert.True(ETDIOHandlerTests.WaitFor(() => { lock (reports) { return reports.Any(r => r.InputCounter[4] == 45); } }));
                    IcpConModuleEventArgs last;
                    // The last matching report is taken, as polling goes on and keeps adding
                    // reports.
                    lock (reports) { last = reports.Last(r => r.InputCounter[4] == 45); }
                    Assert.Equal(new[] { 5, 15, 25, 35, 45 }, last.InputCounter);
                    // "$01L1" answered 0x15: inputs 0, 2 and 4 are set
                    Assert.Equal(new[] { true, false, true, false, true }, Enumerable.Range(0, 5).Select(i => last.DigitalInput[i]));
                    // The peer records each command before it writes the answer, so a command the
                    // handler saw answered is already in Received.
                    Assert.Contains("$01C", peer.Received);
                    Assert.Contains("$01L0", peer.Received);

                    // a one-off command between two polls
                    Assert.True(handler.ClearDICounter(1, 2, 3000));
                    // The peer answers any C command for address 01 with "!01".
                    Assert.Contains("$01C2", peer.Received);
                }
                finally
                {
                    handler.Stop();
                    handler.ComChannel.Disconnect();
                }
            }
        }

        [Fact]
        public void SilentModuleEndsInTimeout()
        {
            using (var peer = new DconPeer())
            {
                var tout = new ManualResetEvent(false);
                int toutAdr = -1;
                var handler = Start(peer, new Module7051(2, 5));
                // A 100 ms response timeout keeps the wait short; the peer gives no reply at all
                // for address 02.
                handler.ResponseToutms = 100;
                handler.IOToutEvent += (s, e) => { toutAdr = e.Adr; tout.Set(); e.ToutContinueEvent.Set(); };
                try
                {
                    handler.Start();
                    Assert.True(tout.WaitOne(10000));
                    Assert.Equal(2, toutAdr);
                }
                finally
                {
                    handler.Stop();
                    handler.ComChannel.Disconnect();
                }
            }
        }

        /// <summary>
        /// Connects a TcpCom to the peer's port and builds a handler for the one module, without
        /// starting it.
        /// </summary>
        private static ModuleIOHandler Start(DconPeer peer, IcpConModule module)
        {
            var tcpCom = new TcpCom { HostName = "127.0.0.1", Port = peer.Port };
            Assert.True(tcpCom.Connect());
            return new ModuleIOHandler(tcpCom, "test") { IOModules = new[] { module } };
        }

        /// <summary>
        /// Plays an ICP-CON module with address 01 behind a serial-to-Ethernet gateway; other
        /// addresses stay silent. Inputs 0x15 latched high, counter n is 10 n + 5.
        /// </summary>
        private sealed class DconPeer : IDisposable
        {
            private readonly List<string> _received = new List<string>();
            /// <summary>
            /// Port 0 lets the system pick a free loopback port, read back through Port.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public DconPeer()
            {
                _listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

            public string[] Received { get { lock (_received) { return _received.ToArray(); } } }

            public void Dispose()
            {
                // Stopping the listener makes a pending AcceptTcpClient throw; Serve swallows that
                // and its thread ends.
                _listener.Stop();
            }

            private void Serve()
            {
                try
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var cmd = new StringBuilder();
                        int b;
                        // Bytes are read one at a time until end of stream; a carriage return ends
                        // a command and is not kept in it.
                        while ((b = stream.ReadByte()) >= 0)
                        {
                            if (b != '\r')
                            {
                                cmd.Append((char)b);
                                continue;
                            }
                            var text = cmd.ToString();
                            cmd.Clear();
                            lock (_received)
                            {
                                _received.Add(text);
                            }
                            var reply = Answer(text);
                            // A null answer leaves the module silent, which is how unknown
                            // addresses produce a timeout.
                            if (reply != null)
                            {
                                var data = Encoding.ASCII.GetBytes(reply + "\r");
                                stream.Write(data, 0, data.Length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            private static string Answer(string cmd)
            {
                // Commands shorter than three characters or for an address other than 01 get no
                // answer.
                if (cmd.Length < 3 || cmd.Substring(1, 2) != "01")
                {
                    return null;
                }
                string rest = cmd.Substring(3);
                if (cmd[0] == '#')
                {
                    // The hex digits after the address pick counter n: "#014" gives 10 * 4 + 5 =
                    // 45, sent as "!0100045".
                    return "!01" + (10 * Convert.ToInt32(rest, 16) + 5).ToString("D5");
                }
                switch (rest)
                {
                    case "L1": return "!001500";
                    case "L0": return "!000000";
                    // L1 and L0 have fixed replies; any other command gets "!01" if it starts with
                    // C and "?01" otherwise.
                    default: return rest.StartsWith("C") ? "!01" : "?01";
                }
            }
        }
    }
}
