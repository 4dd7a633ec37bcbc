/*
 * Runs XC4CpuComProtocolEx sessions over TCP against XC4Peer, a loopback thread that records each
 * CRLF-ended line and answers it, and tests the parsers and error log on fixed strings. Run
 * connects a TcpCom, wraps it in a ComJobDispatcher, starts the protocol and waits for Finished,
 * so each session test checks the lines sent in order and the parameters, errors and result the
 * protocol collected. The other tests call XC4ParamReader, XC4ShowOutParamParser and
 * XC4DataExporter directly.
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
using XC4.CmdInterface;
using XC4.IO.AppData;
using XC4.IO.Evaluation;
using Xunit;

namespace DispManager.Tests.Shell
{
    public class XC4Tests
    {
        [Fact]
        public void ReceiveSessionReadsValuesAndErrorsBetweenPreambleAndPostamble()
        {
            using (var peer = new XC4Peer())
            {
                peer.Replies["Get Eth.System.IpAddr"] = "\r\n192.168.0.7\r\n";
                peer.Replies["Get Nothing"] = "ERROR(S):\r\nUnknown parameter\r\n";
                var protocol = Run(peer, TransferMode.Receive, "Get Eth.System.IpAddr", "Get Nothing");

                // A receive session sends the same four opening lines as a send session, then the
                // commands, "Echo on" and "Exit".
                Assert.Equal(new[] { "*****", "Echo off", "Admin off", "Prefix .", "Get Eth.System.IpAddr", "Get Nothing", "Echo on", "Exit" }, peer.Lines);
                XC4ReadParam param = Assert.Single(protocol.ParamList);
                Assert.Equal(new[] { "Get", "Eth.System.IpAddr", "192.168.0.7" }, new[] { param.ReadCmd, param.Name, param.Value });
                XC4Error err = Assert.Single(protocol.ErrList);
                Assert.Equal("Get Nothing", err.Cmd);
                // The "ERROR(S):" header line is not part of the message; the CRLF after the text
                // is.
                Assert.Equal("Unknown parameter\r\n", err.ErrMsg);
                // One error is enough to make the result TxAckErr although the other read
                // succeeded.
                Assert.Equal(TransferResult.TxAckErr, protocol.Result);
            }
        }

        [Fact]
        public void SendSessionSavesAndTerminates()
        {
            using (var peer = new XC4Peer())
            {
                var protocol = Run(peer, TransferMode.Send, "Set Sys.NumOfCells 4");

                // A send session adds "Save on" after the commands and ends with "Terminate"
                // instead of "Exit".
                Assert.Equal(new[] { "*****", "Echo off", "Admin off", "Prefix .", "Set Sys.NumOfCells 4", "Save on", "Echo on", "Terminate" }, peer.Lines);
                Assert.Empty(protocol.ErrList);
                Assert.Equal(TransferResult.Success, protocol.Result);
            }
        }

        [Fact]
        public void ReadAllReplySplitsIntoParameters()
        {
            var reader = new XC4ParamReader(new[] { "Get" });
            // Each reply line starting with a dot holds a name and a value, parted by spaces or by
            // "="; the dot is dropped from the name.
            Assert.True(reader.Parse("Get", "\r\n.Sys.IdNumber   17\r\n.Eth.System.DhcpEnabled=true\r\n"));
            XC4ReadParam[] all = XC4ParamReader.ParseReadAllResult(reader.Param);
            Assert.Equal(new[] { "Sys.IdNumber:17:Get", "Eth.System.DhcpEnabled:true:Get" }, all.Select(p => p.Name + ":" + p.Value + ":" + p.ReadCmd));
            // A command that does not start with one of the reader's read commands, here only
            // "Get", is not parsed.
            Assert.False(reader.Parse("Set Sys.IdNumber 3", ""));
        }

        [Fact]
        public void ShowOutReplyGivesLineNumberAndText()
        {
            var parser = new XC4ShowOutParamParser();
            // The quoted text comes back without its surrounding blanks.
            Assert.True(parser.Parse(new XC4Parameter("Out 12", "Out12 \"  Hello  \"")));
            Assert.Equal(12, parser.LineNb);
            Assert.Equal("Hello", parser.LineData);
            // Parsing fails for a command other than Out and for a reply with no quoted text.
            Assert.False(parser.Parse(new XC4Parameter("Rdr 1", "\"x\"")));
            Assert.False(parser.Parse(new XC4Parameter("Out 2", "no quotes")));
        }

        [Fact]
        public void ErrorLogIsWrittenAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-XC4CpuError.log");
            try
            {
                var errors = new List<XC4Error> { new XC4Error("Get A", "bad"), new XC4Error("Set B 1", "worse") };
                Assert.True(XC4DataExporter.StoreXC4Error(path, errors));
                // Each error is written as its command, its message and a blank line, each ended
                // by CRLF.
                Assert.Equal("Get A\r\nbad\r\n\r\nSet B 1\r\nworse\r\n\r\n", File.ReadAllText(path));
                // A path below an existing file cannot be written; StoreXC4Error reports that as
                // false rather than throwing.
                Assert.False(XC4DataExporter.StoreXC4Error(Path.Combine(path, "missing", "x.log"), errors));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Runs one session with a 5 s response timeout and waits up to 15 s for Finished; the
        /// channel is closed in every case and the protocol is returned for its results.
        /// </summary>
        private static XC4CpuComProtocolEx Run(XC4Peer peer, TransferMode mode, params string[] commands)
        {
            var channel = new TcpCom { HostName = "127.0.0.1", Port = peer.Port };
            Assert.True(channel.Connect(), channel.ConnectError);
            try
            {
                var protocol = new XC4CpuComProtocolEx { TransferMode = mode, ResponseToutms = 5000 };
                protocol.CmdList = commands.ToList();
                var done = new ManualResetEventSlim();
                protocol.Finished += (s, e) => done.Set();
                protocol.SetComChannels(new[] { new ComJobDispatcher(channel) });
                protocol.Start();
                Assert.True(done.Wait(15000), "session did not finish");
                return protocol;
            }
            finally
            {
                channel.Close();
            }
        }

        /// <summary>
        /// The XC4's command line on 127.0.0.1: answers each line with its reply and the end
        /// mark the protocol waits for, and records the lines.
        /// </summary>
        private sealed class XC4Peer : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly Dictionary<string, string> Replies = new Dictionary<string, string>();
            public readonly List<string> Lines = new List<string>();

            public XC4Peer()
            {
                _listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

            private void Serve()
            {
                try
                {
                    using (TcpClient client = _listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        // One read may hold part of a line or several lines; pending keeps
                        // whatever follows the last CRLF until more arrives.
                        var pending = new StringBuilder();
                        var buffer = new byte[1024];
                        int n;
                        while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            pending.Append(Encoding.ASCII.GetString(buffer, 0, n));
                            int end;
                            while ((end = pending.ToString().IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
                            {
                                string line = pending.ToString(0, end);
                                pending.Remove(0, end + 2);
                                lock (Lines) { Lines.Add(line); }
                                // Each complete line is answered as soon as it is split off,
                                // before the next one is looked at.
                                byte[] reply = Encoding.ASCII.GetBytes(Reply(line));
                                stream.Write(reply, 0, reply.Length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            private string Reply(string line)
            {
                // The "*****" line and "Echo on" are answered with "?:" only, with no end mark.
                if (line == "*****" || line == "Echo on")
                    return "?:";
                if (line == "Exit" || line == "Terminate")
                    return "\r\n";
                string reply;
                // Any other line gets its entry from Replies, or an empty reply, then the U+0004
                // end mark, so unknown lines still complete.
                return (Replies.TryGetValue(line, out reply) ? reply : "") + "\u0004";
            }

            public void Dispose()
            {
                _listener.Stop();
            }
        }
    }
}
