/*
 * Runs TcpSubDisplayHandler against DisplayPeer servers on the loopback address. Start creates the
 * handler with its reconnect wait and attempt limit, calls Init, and waits until ConnectDone has
 * reported success once per address. One test checks that every sub display gets each command. The
 * other drops a link, checks the reconnect, and then stops the server to get ReconnectAborted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DispManager.Components.Storage;
using DispManager.Displays.Components;
using DispManager.Displays.EventAruments;
using DispManager.Tests.Communication;
using Xunit;

namespace DispManager.Tests.Displays
{
    public class TcpSubDisplayHandlerTests
    {
        [Fact]
        public void CommandsReachEverySubDisplay()
        {
            using (var first = new DisplayPeer())
            using (var second = new DisplayPeer())
            {
                // No reconnect wait and one attempt.
                var handler = Start(new List<TcpComInfo> { first.ComInfo, second.ComInfo }, 0, 1);

                // The address "01" is put before the text and "\r\n" ends the frame, so "Hi\r\nYo"
                // arrives as "01HiYo\r\n".
                handler.SendSXText("Hi\r\nYo", "01");
                handler.SendData("$L5", "11");

                // The text loses its line breaks, as the display gets it; raw data is sent as is.
                Assert.True(WaitFor(() => first.Received == "01HiYo\r\n11$L5\r\n"), first.Received);
                Assert.True(WaitFor(() => second.Received == "01HiYo\r\n11$L5\r\n"), second.Received);
                handler.Close();
            }
        }

        [Fact]
        public void ALostSubDisplayIsReconnectedAndReportedWhenGone()
        {
            var peer = new DisplayPeer();
            var tcpSubComInfo = new List<TcpComInfo> { peer.ComInfo };
            // One second between attempts, at most two attempts.
            var handler = Start(tcpSubComInfo, 1, 2);
            TcpConnectionEventArgs aborted = null;
            handler.ReconnectAborted += (s, e) => aborted = e;

            // A regular close. The peer then accepts the next link, so reconnecting succeeds.
            peer.CloseLink(false);
            Assert.True(WaitFor(() => !handler.DispConnectionInfo[0].Connected));
            Assert.True(WaitFor(() => handler.DispConnectionInfo[0].Connected));
            handler.SendSXText("Again", "01");
            // Received covers every link; the first link carried nothing, so only the new frame
            // appears.
            Assert.True(WaitFor(() => peer.Received == "01Again\r\n"), peer.Received);

            // Stopping the listener makes every further reconnect fail, until the attempt limit
            // raises ReconnectAborted.
            peer.Dispose();
            Assert.True(WaitFor(() => aborted != null));
            Assert.Equal(tcpSubComInfo[0].Port, aborted.Port);
            Assert.False(aborted.Connected);
            handler.Close();
        }

        private static TcpSubDisplayHandler Start(List<TcpComInfo> tcpSubComInfo, int reconnectWaitSec, int maxAttempts)
        {
            var handler = new TcpSubDisplayHandler(tcpSubComInfo, reconnectWaitSec, maxAttempts);
            int connected = 0;
            // Counted with Interlocked so that connection callbacks running at the same time do
            // not lose counts.
            handler.ConnectDone += (s, e) => { if (e.Connected) Interlocked.Increment(ref connected); };
            handler.Init();
            Assert.True(WaitFor(() => connected == tcpSubComInfo.Count));
            return handler;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // 200 polls of 50 ms wait about ten seconds at most; the final check decides the
            // result.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }
    }
}
