using System;
using System.Collections.Generic;
using DispManager.Components.Storage;
using DispManager.Displays.Components;

namespace DispManager.Displays.Interfaces
{
    /// <summary>
    /// Interface implemented by a class (display type)that will send/receive data to/from external displays 
    /// </summary>
    internal interface IComDocument
    {
        void Send();
        void Receive();
        /// <summary>
        /// Starts connecting; the result arrives as the document's connection state.
        /// </summary>
        void Connect();
        /// <summary>
        /// Connects and waits; lists the channels that failed.
        /// </summary>
        bool Connect(out List<string> failedComDescriptions);
        /// <summary>
        /// Passing false keeps the com channel open while the connection is dropped.
        /// </summary>
        void Disconnect(bool closeComChannel = true);
        void InitConnection();

        /// <summary>
        /// Check CanSend and CanReceive before calling Send or Receive.
        /// </summary>
        Boolean Connected { get; }
        Boolean CanSend { get; }
        Boolean CanReceive { get; }
        IOMode ComMode { get; }
    }
}
