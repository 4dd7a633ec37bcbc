/*
 * Declares a transfer contract with a direction, packet size, channel set, progress and byte
 * counters, a TransferResult outcome, and Start, Abort and a Finished event.
 */
using System;

namespace DispManager.Communication
{
    /// <summary>
    /// Interface for the internal display protocol (normally the communication part of the local display)
    /// </summary>
    public interface IComProtocolEx
    {
        event EventHandler<EventArgs> Finished;

        TransferMode TransferMode {
            set;
            get;
        }
        int[] ComChannelKeys {
            get;
        }
        ComJobDispatcher[] ComChannels {
            get;
        }
        ComJobDispatcher ActiveComChannel {
            get;
        }
        int PacketSize {
            get;
            set;
        }
        TransferResult Result {
            get;
        }
        bool ProgressAvailable {
            get;
        }
        bool DisconnectRequired {
            get;
        }
        int BytesToTransmit {
            get;
        }
        int BytesTransmitted {
            get;
        }
        int BytesReceived {
            get;
        }

        /// <summary>
        /// Channels are supplied only through this method, because the ComChannels property is
        /// read-only.
        /// </summary>
        void SetComChannels(ComJobDispatcher[] comChannels);

        void Start();
        void Abort();
    }

    /// <summary>
    /// Send is the first member and has value 0, so a fresh TransferMode field defaults to Send.
    /// </summary>
    public enum TransferMode
    {
        Send,
        Receive
    } 

    /// <summary>
    /// Success is the first member and has value 0, so it is what an unassigned TransferResult
    /// field holds.
    /// </summary>
    public enum TransferResult
    {
        Success,
        ToutErr,
        TransmissionErr,
        RxInvalidData,
        TxAckErr,
        IntAborted,
        ExtAborted
    }
}
