/*
 * Exercises ComChannelManager over TCP against a DisplayPeer. Most tests connect a TestComClient
 * to the peer with Connect, transmit a protocol object and check both the TransferResult and the
 * text the peer has received. Where the display has to reply, the test sets peer.Answer, a
 * function from the text received so far to a reply, which here gives null until a full request
 * line has arrived. Text that arrives after Transmit returns is checked by polling with WaitFor.
 * The last tests need no peer: they check how clients share a channel, how a port with other
 * settings is refused, and the Moxa reply parser.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using DispManager.Communication;
using DispManager.Communication.Scanner;
using DispManager.Components.Storage;
using Pelmeto.SXTools;
using Pelmeto.SXTools.Fonts;
using Xunit;

namespace DispManager.Tests.Communication
{
    public class ComChannelTests
    {
        [Fact]
        public void OnlineTextAndRawDataReachTheDisplay()
        {
            using (var peer = new DisplayPeer())
            using (var manager = new ComChannelManager())
            {
                var client = Connect(manager, peer);

                var online = new OnlineTextComProtocolEx { Address = "01", Text = "Hi\r\nYo" };
                // Transmit's second argument is 0 here. The only check on what arrives is the
                // WaitFor below, which sees both lines in the order they were sent.
                Assert.Equal(TransferResult.Success, client.Transmit(online, 0));
                var raw = new RawDataComProtocolEx { Address = "02", Text = "a\r\nb" };
                Assert.Equal(TransferResult.Success, client.Transmit(raw, 0));

                // Online text loses its line breaks, raw data keeps them.
                Assert.True(WaitFor(() => peer.Received == "01HiYo\r\n02a\r\nb\r\n"), peer.Received);
            }
        }

        [Fact]
        public void FixedTextsAreSentInPacketsAndReadBack()
        {
            using (var peer = new DisplayPeer())
            using (var manager = new ComChannelManager())
            {
                var client = Connect(manager, peer);
                var send = new FixTextComProtocolEx { Address = "05", TextList = new List<string> { "AB$C\r\nCD", "E" } };
                Assert.Equal(TransferResult.Success, client.Transmit(send, 4));
                // Counted on the wire text asserted next: "05$ST" is 5 bytes, "AB$CCD" brings it
                // to 11, "$4" to 13, "E" to 14, "$4" to 16 and "$Z" to 18. So BytesTransmitted
                // counts exactly the characters the peer gets, and the text's line break is not
                // among them.
                Assert.Equal(18, send.BytesTransmitted);
                Assert.True(WaitFor(() => peer.Received == "05$STAB$CCD$4E$4$Z"), peer.Received);

                // The peer answers only once the request ends in a line break. The reply is the
                // same text the display was sent, except for the "$RT" in place of "$ST".
                peer.Answer = s => s.EndsWith("\r\n") ? "05$RTAB$CCD$4E$4$Z" : null;
                var read = new FixTextComProtocolEx { Address = "05", TransferMode = TransferMode.Receive };
                Assert.Equal(TransferResult.Success, client.Transmit(read, 0));
                Assert.EndsWith("05$RT\r\n", peer.Received);
                // The list read back equals the list that was sent, line break included, although
                // the wire text carries no line break.
                Assert.Equal(new List<string> { "AB$C\r\nCD", "E" }, read.TextList);
            }
        }

        [Fact]
        public void EchoedTextIsComparedWithTheTextSent()
        {
            using (var peer = new DisplayPeer())
            using (var manager = new ComChannelManager())
            {
                var client = Connect(manager, peer);
                // An echoing peer sends back each complete line. Received shows the "$refl1" line
                // going out first and then the text line, both with the address in front.
                peer.Answer = s => s.EndsWith("\r\n") ? s : null;
                Assert.Equal(TransferResult.Success, client.Transmit(new EchoTextComProtocolEx { Address = "03", Text = "Hello" }, 0));
                Assert.Equal("03$refl1\r\n03Hello\r\n", peer.Received);

                // The peer now changes one word of its echo, and the mismatch is reported as
                // RxInvalidData rather than Success.
                peer.Answer = s => s.EndsWith("\r\n") ? s.Replace("Hello", "Hallo") : null;
                Assert.Equal(TransferResult.RxInvalidData, client.Transmit(new EchoTextComProtocolEx { Address = "03", Text = "Hello" }, 0));
            }
        }

        [Fact]
        public void UserFontIsSentAndReadBack()
        {
            var font = new SXCharacterSet();
            font.Create(5, 8, 0x41, 0x5a, FontSpacing.Mono);
            bool[][] a = font.GetCharacter(0x41);
            a[2][1] = true;
            font.SetCharacter(a, 0x41);

            // The text the peer must receive: the font in SX CPU format, turned into ASCII by
            // BinAsciiConverter, read as Latin1 and preceded by "$S3". Setting pixel [2][1] of 'A'
            // makes that text differ from an empty font's.
            string sent = "$S3" + DisplayPeer.Latin1.GetString(BinAsciiConverter.ToAscii(new SXCpuCharacterSetConverter(font).ToSXCpuFormat()));

            using (var peer = new DisplayPeer())
            using (var manager = new ComChannelManager())
            {
                var client = Connect(manager, peer);
                Assert.Equal(TransferResult.Success, client.Transmit(new SXFontComProtocolEx { TransferMode = TransferMode.Send, CharacterSet = font }, 1024));
                Assert.True(WaitFor(() => peer.Received == sent));

                // The display keeps the font and returns it in one piece on "$R3".
                peer.Answer = s => s.EndsWith("$R3\r\n") ? sent.Substring(3) : null;
                var read = new SXFontComProtocolEx { RxFontMode = FontHeight.Half };
                Assert.Equal(TransferResult.Success, client.Transmit(read, 0));
                // [2][1] must come back set and [1][1] clear, so a font read back with every pixel
                // set or every pixel clear fails the test.
                Assert.True(read.CharacterSet.GetCharacter(0x41)[2][1]);
                Assert.False(read.CharacterSet.GetCharacter(0x41)[1][1]);
            }
        }

        [Fact]
        public void SilentDisplayTimesOutAndClosedChannelFails()
        {
            using (var peer = new DisplayPeer())
            using (var manager = new ComChannelManager())
            {
                var client = Connect(manager, peer);
                // The peer has no Answer here, so the read gets no reply and ends after the 200 ms
                // ResponseToutms with ToutErr.
                var read = new FixTextComProtocolEx { TransferMode = TransferMode.Receive, ResponseToutms = 200 };
                Assert.Equal(TransferResult.ToutErr, client.Transmit(read, 0));

                manager.Disconnect(client, TestComClient.Key);
                // Once the channel is disconnected, sending fails at once with TransmissionErr and
                // does not time out.
                Assert.Equal(TransferResult.TransmissionErr, client.Transmit(new OnlineTextComProtocolEx { Text = "x" }, 0));
            }
        }

        [Fact]
        public void AbortEndsTheTransferBeforeTheNextJob()
        {
            using (var peer = new DisplayPeer())
            using (var manager = new ComChannelManager())
            using (var echoOnReceived = new ManualResetEvent(false))
            using (var gate = new ManualResetEvent(false))
            {
                var client = Connect(manager, peer);
                // The peer signals that a request arrived and then holds its reply until the gate
                // opens. The action below calls Abort while the reply is still held and opens the
                // gate only afterwards, so the abort always comes before the echo.
                peer.Answer = s => { echoOnReceived.Set(); gate.WaitOne(); return s; };
                var echo = new EchoTextComProtocolEx { Text = "Hello" };
                // As the Abort button of the transfer dialog does while the display is answering.
                TransferResult result = client.Transmit(echo, 0, () =>
                {
                    Assert.True(echoOnReceived.WaitOne(10000));
                    echo.Abort();
                    gate.Set();
                });
                Assert.Equal(TransferResult.ExtAborted, result);
                // Only the "$refl1" request reached the peer, so after an abort the text line that
                // would follow it is never sent.
                Assert.Equal("$refl1\r\n", peer.Received);
            }
        }

        [Fact]
        public void RemoteCloseIsReportedAndTheChannelReconnects()
        {
            using (var peer = new DisplayPeer())
            using (var manager = new ComChannelManager())
            {
                var client = Connect(manager, peer);
                var closed = new List<CommunicationClosedEventArgs>();
                // The event handler adds to the list and the test thread reads it, so both do so
                // under a lock on the list.
                manager.ClosedByRemoteStation += (s, e) => { lock (closed) { closed.Add(e); } };

                // A broken link is what AutoConnectHandler reconnects.
                peer.CloseLink(true);
                Assert.True(WaitFor(() => { lock (closed) { return closed.Count == 1; } }));
                // CloseLink(true) is reported with Gracefully false and CloseLink(false) with
                // Gracefully true. The client shows as disconnected until the channel is connected
                // again.
                Assert.False(closed[0].Gracefully);
                Assert.False(client.Connected);

                // The channel from the event args is connected again through the manager, and the
                // same client can then send at once without being created anew.
                Assert.True(manager.Connect(closed[0].ComChannel));
                Assert.True(client.Connected);
                Assert.Equal(TransferResult.Success, client.Transmit(new OnlineTextComProtocolEx { Text = "again" }, 0));
                Assert.True(WaitFor(() => peer.Received == "again\r\n"), peer.Received);

                peer.CloseLink(false);
                Assert.True(WaitFor(() => { lock (closed) { return closed.Count == 2; } }));
                Assert.True(closed[1].Gracefully);
            }
        }

        [Fact]
        public void DisplaysWithEqualSettingsShareOneChannelInTurn()
        {
            using (var peer = new DisplayPeer())
            using (var manager = new ComChannelManager())
            {
                var first = Connect(manager, peer);
                // The second client is never passed to Connect, yet it counts as connected because
                // it was built with the same TCP settings as the first.
                var second = new TestComClient(manager, new TcpComChannelCreator(peer.ComInfo));
                Assert.True(manager.IsConnected(second, TestComClient.Key));

                ComJobDispatcher[] held = manager.RequestComChannel(first, new[] { TestComClient.Key });
                Assert.Single(held);
                // While the first client holds the channel, the second client's request returns
                // empty and is not refused.
                Assert.Empty(manager.RequestComChannel(second, new[] { TestComClient.Key }));
                manager.ReleaseComChannel(held[0]);
                // Releasing the channel grants it to the waiting client through its Granted event
                // within 10 s, and it gets the very dispatcher the first client held.
                Assert.True(second.Granted.WaitOne(10000));
                Assert.Same(held[0], second.GrantedComChannels[0]);
            }
        }

        [Fact]
        public void SerialPortWithOtherSettingsIsBusy()
        {
            using (var manager = new ComChannelManager())
            {
                var serial = new SerialComInfo { Port = "COM7", BaudRate = 9600, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One, Handshake = Handshake.None };
                new TestComClient(manager, new SerialComChannelCreator(serial));
                // Two clients with identical serial settings on COM7 are both accepted.
                new TestComClient(manager, new SerialComChannelCreator(serial));

                var faster = new SerialComInfo { Port = "COM7", BaudRate = 19200, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One, Handshake = Handshake.None };
                // A third client on COM7 with a different baud rate throws
                // InvalidOperationException. So does a modem channel with the same values on the
                // same port.
                Assert.Throws<InvalidOperationException>(() => new TestComClient(manager, new SerialComChannelCreator(faster)));
                var modem = new ModemComInfo { Port = "COM7", BaudRate = 9600, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One, Handshake = Handshake.None };
                Assert.Throws<InvalidOperationException>(() => new TestComClient(manager, new ModemComChannelCreator(modem)));
            }
        }

        [Fact]
        public void MoxaReplyGivesAddresses()
        {
            var reply = new byte[] { 0x81, 0, 0, 0x18, 0, 0, 0, 0, 0x00, 0x41, 0x00, 0x80, 0x09, 0x41,
                0x00, 0x90, 0xe8, 0x01, 0x02, 0xab, 192, 168, 1, 5 };
            var parser = new MoxaResponseParser();
            Assert.True(parser.Parse(reply));
            var response = (MoxaResponseEventArgs)parser.Response;
            Assert.Equal("192.168.1.5", response.IpAdr);
            Assert.Equal("00:90:e8:01:02:ab", response.MacAdr);

            reply[9] = 0x42;
            // The same parser instance, given the reply with byte 9 changed, rejects it. Its
            // Response is then not null and has an empty IpAdr.
            Assert.False(parser.Parse(reply));
            Assert.Equal("", parser.Response.IpAdr);
        }

        private static TestComClient Connect(ComChannelManager manager, DisplayPeer peer)
        {
            // Asserts the connect step itself, so a test that fails here fails on the connection
            // and not on a later transfer.
            var client = new TestComClient(manager, new TcpComChannelCreator(peer.ComInfo));
            Assert.True(manager.Connect(client, TestComClient.Key));
            return client;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 200 times, 50 ms apart, so a condition gets about 10 s. The final call
            // reports the state after the last sleep, and false means it never came true; callers
            // assert the result, passing peer.Received as the message where it helps.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }
    }
}
