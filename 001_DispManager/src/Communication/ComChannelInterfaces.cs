/*
 * Declares the contracts the channel manager works through: a channel that connects, transmits
 * asynchronously and raises events, a client that is told about connection changes and granted
 * channels, and a creator that either matches an existing channel or builds a new one. The enums
 * carry the creator's match result and job outcomes.
 */
namespace DispManager.Communication
{
    using System;
    using System.Collections.Generic;

    public enum ComChannelExist
    {
        NewComChannel,
        EqualComChannel,
        ComChannelBusy,
    }


    public enum ComJobError
    {
        OK,
        TransmissionErr,
        ToutErr,
        AbortedErr
    }

    internal enum ComChannelType
    {
        Serial,
        Tcp,
        Modem
    }

    public interface IComChannel
    {
        event EventHandler<ComChannelEotResultEventArgs> Eot;
        event EventHandler<EventArgs> RxData;
        event EventHandler<ComChannelClosedEventArgs> ClosedByRemoteStation;

        bool IsConnected { get; }
        bool IsBusy { get; }
        string Description { get; }
        string ConnectError { get; }

        bool Connect();
        void Disconnect();
        void TransmitAsync(byte[] buffer, int offset, int count);
        byte[] Read();
        void ClearReadBuffer();
    }

    public interface IComChannelClient
    {
        bool IsConnected(int comChannelKey);

        void HandleConnectionStateChanged(bool connected, int comChannelKey);
        /// <summary>
        /// Called on a thread-pool thread when a queued request is granted; comChannels[i] is the
        /// dispatcher for comChannelKeys[i].
        /// </summary>
        void HandleRequestedComChannel(ComJobDispatcher[] comChannels, int[] comChannelKeys);
    }

    public interface IComChannelCreator
    {
        /// <summary>
        /// For EqualComChannel the out parameter must hold the matching channel from the list,
        /// because the manager uses it to look up the shared dispatcher.
        /// </summary>
        ComChannelExist IsComChannelExistentEx(List<IComChannel> comChannels, out IComChannel comChannel);
        IComChannel GetComChannel();
    }

}
