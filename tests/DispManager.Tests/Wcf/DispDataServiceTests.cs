/*
 * Tests the WCF display-data client against a service stub started on a free loopback port, with a
 * TcpListener in the role of the display. A raw IComChannel sends bytes that reach the display
 * through the service and gets the display's reply back as RxData; SX502 specific clients exchange
 * text and display data through the service, the data arriving at the display wrapped in its
 * affixes. Init points any connection creator at both endpoints before use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using DispManager.Communication;
using DispManager.Communication.WcfGeneralDispDataClient;
using DispManager.Communication.WcfGeneralDispDataClient.Specific;
using DispManager.Components.Storage;
using Xunit;

namespace DispManager.Tests.Wcf
{
    /// <summary>
    /// The WCF client against the DispDataService stand-in (stubs/DispDataService), started on
    /// 127.0.0.1 by each test. Clients are not disconnected at the end: Mono's duplex channel
    /// waits out its whole close timeout (a minute) on Close.
    /// </summary>
    public class DispDataServiceTests : IDisposable
    {
        /// <summary>
        /// Plays the display: the service connects here when it forwards data.
        /// </summary>
        readonly TcpListener _display = new TcpListener(IPAddress.Loopback, 0);
        readonly ServiceHost _service;
        readonly int _servicePort;

        public DispDataServiceTests()
        {
            _display.Start();
            // A listener on port 0 is opened and closed only to learn a free port for the service
            // host.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            _servicePort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _service = DispDataServiceStub.Program.Start("127.0.0.1", _servicePort);
        }

        public void Dispose()
        {
            // Abort ends the host at once instead of waiting for open sessions to close.
            _service.Abort();
            _display.Stop();
        }

        T Init<T>(T creator) where T : DispDataServiceConnectionInit
        {
            creator.DispComInfo = new TcpComInfo { IpAdr = "127.0.0.1", Port = ((IPEndPoint)_display.LocalEndpoint).Port };
            creator.ServerComInfo = new TcpComInfo { IpAdr = "127.0.0.1", Port = _servicePort };
            creator.DispName = "Hall";
            // The same string DispTypeGenerator produces for a 120 x 16 SX502 service display, as
            // the last test checks.
            creator.DispType = "SX502ServiceDoc:4_120x16";
            return creator;
        }

        /// <summary>
        /// Reads exactly length bytes, looping because one Read may return fewer; the 10 s receive
        /// timeout turns a missing write into a failure instead of a hang.
        /// </summary>
        static string ReadFrom(TcpClient display, int length)
        {
            var buffer = new byte[length];
            int read = 0;
            display.ReceiveTimeout = 10000;
            while (read < length)
            {
                read += display.GetStream().Read(buffer, read, length - read);
            }
            return Encoding.ASCII.GetString(buffer);
        }

        [Fact]
        public void ChannelWritesThroughTheServiceAndReadsTheReply()
        {
            IComChannel channel = Init(new DispDataClientCreator()).GetComChannel();
            var eot = new BlockingCollection<ComChannelEotResultEventArgs>();
            var received = new ManualResetEventSlim();
            // Eot results arrive on another thread, so they are queued and taken with a timeout.
            channel.Eot += (s, e) => eot.Add(e);
            channel.RxData += (s, e) => received.Set();

            Assert.True(channel.Connect(), channel.ConnectError);
            channel.TransmitAsync(Encoding.ASCII.GetBytes("01Hello\r\n"), 0, 9);

            ComChannelEotResultEventArgs result;
            // The write's Eot is awaited first; AcceptTcpClient then blocks until the service's
            // display connection is there.
            Assert.True(eot.TryTake(out result, 10000));
            Assert.True(result.Result, result.Error);
            using (TcpClient display = _display.AcceptTcpClient())
            {
                Assert.Equal("01Hello\r\n", ReadFrom(display, 9));
                // The display's reply travels back through the service and raises RxData; Read
                // then returns those bytes.
                display.GetStream().Write(Encoding.ASCII.GetBytes("OK\r"), 0, 3);
                Assert.True(received.Wait(10000));
                Assert.Equal("OK\r", Encoding.ASCII.GetString(channel.Read()));
            }
        }

        [Fact]
        public void WriteWhileNotConnectedEndsInAnError()
        {
            IComChannel channel = Init(new DispDataClientCreator()).GetComChannel();
            var eot = new BlockingCollection<ComChannelEotResultEventArgs>();
            channel.Eot += (s, e) => eot.Add(e);

            // No Connect call precedes this write, so it fails, and the failure arrives through
            // Eot rather than as an exception.
            channel.TransmitAsync(new byte[] { 1, 2 }, 0, 2);

            ComChannelEotResultEventArgs result;
            Assert.True(eot.TryTake(out result, 10000));
            Assert.False(result.Result);
            Assert.Equal("Not connected!", result.Error);
        }

        [Fact]
        public void ServiceDisplayDataAndTextReachTheOtherClient()
        {
            var creator = Init(new SpecificDispDataClientCreator<SX502SpecificClient>());
            SX502SpecificClient first = Connect(creator.GetClient(""));
            SX502SpecificClient second = Connect(creator.GetClient(""));
            var textUpdated = new ManualResetEventSlim();
            var dataUpdated = new ManualResetEventSlim();
            second.TextUpdated += (s, e) => textUpdated.Set();
            second.DispDataUpdated += (s, e) => dataUpdated.Set();

            // Text set and transmitted by one client reaches the other through TextUpdated.
            first.Text = "Shift 2";
            Assert.True(first.TransmitText());
            Assert.True(textUpdated.Wait(10000));
            Assert.Equal("Shift 2", second.Text);

            var written = new ManualResetEventSlim();
            first.WriteDone += (s, e) => written.Set();
            // The affixes from the specification set in Connect wrap the data, so "Hello" reaches
            // the display as the 9 bytes "01Hello\r\n".
            first.SetDispData("Hello", 0);
            first.TransmitDispData();
            using (TcpClient display = _display.AcceptTcpClient())
            {
                Assert.Equal("01Hello\r\n", ReadFrom(display, 9));
            }
            Assert.True(written.Wait(10000));
            Assert.True(dataUpdated.Wait(10000));
            Assert.Equal("Hello", second.GetDispData(0));

            // A client joining later gets the data kept on the service.
            Assert.Equal("Hello", Connect(creator.GetClient("")).GetDispData(0));
        }

        static SX502SpecificClient Connect(SX502SpecificClient client)
        {
            // Every client gets the same one-entry specification before it connects: entry "Text"
            // with "01" in front and CRLF after.
            client.SetDispDataSpecification(new List<SpecificAffixSXData> { new SpecificAffixSXData("Text", "01", "\r\n") });
            string error;
            Assert.True(client.Connect(out error), error);
            return client;
        }

        [Fact]
        public void DispTypeOfAnSX502ServiceDisplayCarriesItsSize()
        {
            var info = new DisplayInfo { DisplayDoc = DisplayDocType.SX502ServiceDoc };
            info.AddSXDispInfo(new SXDispInfo { LedX = 120, LedY = 16 });

            // The generated type string equals the one Init gives every creator.
            Assert.Equal("SX502ServiceDoc:4_120x16", new DispTypeGenerator { DispInfo = info }.Generate());
        }
    }
}
