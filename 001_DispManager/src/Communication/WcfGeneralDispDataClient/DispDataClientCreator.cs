/*
 * Builds display-data channels. The constructor fixes the client-name extension to "ComChannel"
 * and the size limit to 64 KB, and GetComChannel applies the inherited Init settings to a fresh
 * DispDataClientCom.
 */
using System;
using System.Collections.Generic;
using DispManager.Communication.WcfGeneralDispDataClient;
using DispManager.Components.Storage;
using DispDataService.DataContract;


namespace DispManager.Communication.WcfGeneralDispDataClient
{
    /// <summary>
    /// Creates an instance of the DispData client
    /// </summary>
    internal class DispDataClientCreator : DispDataServiceConnectionInit, IComChannelCreator
    {
        #region ctor
        public DispDataClientCreator()
            :base()
        {
            ClientNameExtension = "ComChannel";
            MaxReceivedMessageSize = 64 * 1024;
        } 
        #endregion

        #region IComChannelCreator.Members

        public ComChannelExist IsComChannelExistentEx(List<IComChannel> comChannels, out IComChannel comChannel)
        {
            if (comChannels == null)
            {
                throw new ArgumentNullException("comChannels");
            }

            // Never reuses a channel: after the null check the list is ignored, and a new channel
            // is requested.
            comChannel = null;
            return ComChannelExist.NewComChannel;
        }

        public IComChannel GetComChannel()
        {
            var com = new DispDataClientCom();
            // Throws if DispComInfo, ServerComInfo, DispName or DispType have not been set on this
            // creator.
            this.Init(com);
            return com;
        }
        #endregion
    }

}
