/*
 * Drives ETDIOHandler against Et7050Peer, an in-process Modbus TCP server on the loopback address
 * that plays an ET-7050 and records every request frame. Start connects a handler to the peer's
 * port and blocks until the handler reports a successful start. WaitFor then polls shared state,
 * because the handler works on its own threads. The tests cover the init list with counter and
 * latch polling, an external set-output command answered normally and with an exception, and
 * reconnection after the peer drops the first connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DispManager.Communication.IcpCon.ET;
using DispManager.Communication.IcpCon.ET.Command;
using Xunit;

namespace DispManager.Tests.IO
{
    public class ETDIOHandlerTests
    {
        [Fact]
        public void StartRunsInitListThenPollsCountersAndLatches()
        {
            // an unchanged count keeps a change that an earlier reply flagged
            var module = new ETModule7050(12, 6);
            // These calls act on a stand-alone module, not the handler's. The change flagged by
            // SetCounterValues must survive the two count setters that follow.
            module.SetCounterValues(new uint[] { 1 }, 0);
            module.SetWDTEventCount(0);
            module.SetBootCount(0);
            Assert.True(module.DataChanged);

            using (var peer = new Et7050Peer())
            {
                // Each counter takes two input registers from 0x10, so 0x10/0x11 give 1 << 16 | 7
                // = 0x10007, 0x12/0x13 give 0x80000000 and 0x14/0x15 give 300.
                peer.InputRegs[0x10] = 7; peer.InputRegs[0x11] = 1;   // counter 0, low word first
                peer.InputRegs[0x13] = 0x8000;                        // counter 1 at 2^31
                peer.InputRegs[0x14] = 300;                           // counter 2
                peer.Inputs[0x23] = true;                             // high latch of DI 3
                var handler = Start(peer);
                try
                {
                    Assert.True(WaitFor(() => handler.DIOModule.GetDIHighLatchState()[3]));
                    // Take(3) limits the check to the three counters the peer set, and 0x10007
                    // shows the lower register holds the low word.
                    Assert.Equal(new uint[] { 0x10007, 0x80000000, 300 }, handler.DIOModule.GetCounterValues().Take(3));
                    Assert.True(handler.DIOModule.GetCounterEnableState().All(b => b));
                    Assert.True(handler.DIOModule.GetEnableDILatch());
                    // the latch is cleared after it was read
                    Assert.True(WaitFor(() => !peer.Inputs[0x23]));
                    // init ids 0..3, then the poll list goes on from 4
                    Assert.Equal(new ushort[] { 0, 1, 2, 3, 4, 5, 6 }, peer.Sent.Take(7).Select(f => (ushort)(f[0] << 8 | f[1])));
                }
                finally
                {
                    handler.Stop();
                }
            }
        }

        [Fact]
        public void ExtCmdSendsSetDOFrameAndFailsOnExceptionResponse()
        {
            using (var peer = new Et7050Peer())
            {
                var handler = Start(peer);
                try
                {
                    // Waiting for the enabled latch, the running flag and more than five sent
                    // frames lets the init list finish before the external command goes out.
                    Assert.True(WaitFor(() => handler.DIOModule.GetEnableDILatch() && handler.IsRunning && peer.Sent.Length > 5));
                    Assert.True(handler.ExtCmd(new SetDOCmd(100) { OutputIndex = 2, OutputState = true }, 5000));
                    // The expected frame is the 7-byte header (transaction id 100 from
                    // SetDOCmd(100), protocol 0, length 6, unit 1), then function 5 writing coil 2
                    // with 0xFF00 for on.
                    Assert.Contains(peer.Sent, f => f.SequenceEqual(new byte[] { 0, 100, 0, 0, 0, 6, 1, 5, 0, 2, 0xFF, 0 }));
                    Assert.True(peer.Coils[2]);

                    var watch = Stopwatch.StartNew();
                    // Output 0x300 lies past the peer's 0x200 coils, so the peer answers with
                    // exception 2 and ExtCmd must return false well before its 5000 ms time-out.
                    Assert.False(handler.ExtCmd(new SetDOCmd(101) { OutputIndex = 0x300, OutputState = true }, 5000));
                    Assert.True(watch.ElapsedMilliseconds < 2000, "answered by the exception response, not by the time-out");
                }
                finally
                {
                    handler.Stop();
                }
            }
        }

        [Fact]
        public void ReconnectsAfterTheConnectionBroke()
        {
            using (var peer = new Et7050Peer { DropFirstConnection = true })
            {
                peer.InputRegs[0x10] = 5;
                // The 300 ms time-out and 100 ms reconnect wait let the dropped first connection
                // be noticed and replaced within WaitFor's ten seconds.
                var handler = Start(peer, 300);
                try
                {
                    Assert.True(WaitFor(() => handler.DIOModule.GetCounterValues()[0] == 5));
                    Assert.Equal(2, peer.Connections);
                }
                finally
                {
                    handler.Stop();
                }
            }
        }

        private static ETDIOHandler Start(Et7050Peer peer, int toutMS = 3000)
        {
            var handler = new ETDIOHandler("ET-7050") { Host = "127.0.0.1", Port = peer.Port, ToutMS = toutMS, ReconnectWaitTimeMS = 100 };
            var done = new ManualResetEvent(false);
            var started = false;
            // The handler is subscribed before StartAsync, so a quick start cannot raise the event
            // unseen; e.Started is kept for the assertion below.
            handler.StartDIOHandlerDoneEvent += (s, e) => { started = e.Started; done.Set(); };
            handler.StartAsync();
            Assert.True(done.WaitOne(5000));
            Assert.True(started);
            return handler;
        }

        internal static bool WaitFor(Func<bool> condition, int ms = 10000)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 20 ms and returns false after ms milliseconds, so a condition that never
            // holds fails its assertion instead of hanging the test.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Plays an ET-7050 on 127.0.0.1: coils (FC 1, 5, 15), discrete inputs (FC 2) and input
        /// registers (FC 4); coil 0x20 clears the high latches (inputs 0x20..0x2B). Out of range
        /// gets exception 2, other functions exception 1.
        /// </summary>
        private sealed class Et7050Peer : IDisposable
        {
            public readonly bool[] Coils = new bool[0x200];
            public readonly bool[] Inputs = new bool[0x60];
            public readonly ushort[] InputRegs = new ushort[0x40];
            public bool DropFirstConnection;
            public int Connections;
            private readonly List<byte[]> _frames = new List<byte[]>();
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public Et7050Peer()
            {
                _listener.Start();
                // Serve runs on a background thread, so it cannot keep the test process alive. It
                // handles one client at a time until stopping the listener makes the accept throw.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

            public byte[][] Sent { get { lock (_frames) { return _frames.ToArray(); } } }

            public void Dispose()
            {
                _listener.Stop();
            }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        using (var client = _listener.AcceptTcpClient())
                        {
                            Connections++;
                            ServeConnection(client.GetStream());
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            private void ServeConnection(NetworkStream stream)
            {
                try
                {
                    while (true)
                    {
                        // The header holds transaction id, protocol id, length and unit id. The
                        // length counts the already read unit id plus the PDU, hence the minus
                        // one.
                        var header = Read(stream, 7);
                        var frame = header.Concat(Read(stream, (header[4] << 8 | header[5]) - 1)).ToArray();
                        lock (_frames)
                        {
                            _frames.Add(frame);
                        }
                        // The frame is recorded before the drop, so it still shows in Sent.
                        // Returning disposes the client, which closes the socket without a reply.
                        if (DropFirstConnection && Connections == 1)
                        {
                            return;
                        }
                        var pdu = Answer(frame.Skip(7).ToArray());
                        // The reply copies the transaction and protocol ids, puts PDU length plus
                        // one into the low length byte with a zero high byte, and repeats the unit
                        // id.
                        var reply = frame.Take(4).Concat(new[] { (byte)0, (byte)(pdu.Length + 1), frame[6] }).Concat(pdu).ToArray();
                        // the reply comes in two parts, as a slow line may deliver it
                        stream.Write(reply, 0, 5);
                        // Splitting after byte 5 cuts through the length field, so the handler
                        // must assemble a reply from several reads.
                        stream.Flush();
                        Thread.Sleep(5);
                        stream.Write(reply, 5, reply.Length - 5);
                    }
                }
                catch (IOException)
                {
                }
            }

            private byte[] Answer(byte[] pdu)
            {
                byte fc = pdu[0];
                // Bytes 1 to 4 are address and quantity. For function 5 the second word is the
                // coil value, so the range check counts one coil.
                int adr = pdu[1] << 8 | pdu[2], val = pdu[3] << 8 | pdu[4];
                int size = fc == 2 ? Inputs.Length : fc == 4 ? InputRegs.Length : Coils.Length;
                if (fc != 1 && fc != 2 && fc != 4 && fc != 5 && fc != 15)
                {
                    return new[] { (byte)(fc | 0x80), (byte)1 };
                }
                if (adr + (fc == 5 ? 1 : val) > size)
                {
                    return new[] { (byte)(fc | 0x80), (byte)2 };
                }
                switch (fc)
                {
                    case 1:
                    case 2:
                        var bits = fc == 1 ? Coils : Inputs;
                        // Bits are packed least significant first: 12 inputs need (12 + 7) / 8 = 2
                        // bytes, and input 3 of the range lands in bit 3 of byte 0.
                        var packed = new byte[(val + 7) / 8];
                        for (int i = 0; i < val; i++)
                        {
                            packed[i / 8] |= (byte)(bits[adr + i] ? 1 << (i % 8) : 0);
                        }
                        return new[] { fc, (byte)packed.Length }.Concat(packed).ToArray();
                    case 4:
                        return new[] { fc, (byte)(val * 2) }.Concat(InputRegs.Skip(adr).Take(val).SelectMany(r => new[] { (byte)(r >> 8), (byte)r })).ToArray();
                    case 5:
                        // Writing coil 0x20 clears the twelve high latches 0x20..0x2B, whatever
                        // value is written.
                        if (adr == 0x20)
                        {
                            Array.Clear(Inputs, 0x20, 12);
                        }
                        Coils[adr] = val == 0xFF00;
                        break;
                    default:
                        // Function 15 data starts at byte 6, after the byte count in byte 5, least
                        // significant bit first.
                        for (int i = 0; i < val; i++)
                        {
                            Coils[adr + i] = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
                        }
                        break;
                }
                // Functions 5 and 15 answer with the first five PDU bytes: function code, address,
                // and value or quantity.
                return pdu.Take(5).ToArray();
            }

            private static byte[] Read(NetworkStream stream, int count)
            {
                var data = new byte[count];
                // NetworkStream.Read may return fewer bytes than asked, so the loop runs until
                // count is reached. Zero means the client closed, which ends ServeConnection
                // through the IOException.
                for (int read = 0, n; read < count; read += n)
                {
                    n = stream.Read(data, read, count - read);
                    if (n == 0)
                    {
                        throw new IOException("closed");
                    }
                }
                return data;
            }
        }
    }
}
