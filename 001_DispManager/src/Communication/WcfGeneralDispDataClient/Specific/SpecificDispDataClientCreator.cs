/*
 * Creates a client of type T and applies the application settings to it. The receive size limit is
 * set in the constructor. The write timer, write timeout and connect retry values are applied
 * after the inherited Init has run with the given client name extension.
 */
using DispManager.Properties;

namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
    class SpecificDispDataClientCreator<T> : DispDataServiceConnectionInit where T : SpecificDispDataClient, new()
    {
        public SpecificDispDataClientCreator()
        {
            MaxReceivedMessageSize = Settings.Default.wcfSpecificMaxReceivedMessageSize;
        }

        public T GetClient(string clientNameExtension)
        {
            ClientNameExtension = clientNameExtension;

            // Create
            T client = new T();

            Init(client);

            client.WriteTimerDue = Settings.Default.wcfSpecificWrTimerDue;
            client.WriteTimeOut = Settings.Default.wcfSpecificWrTout;
            client.WriteTimerMaxCount = Settings.Default.wcfSpecificWrTimerMaxCount;
            client.ConnectMaxCount = Settings.Default.wcfSpecificConnectMaxCount;

            return client;
        }
    }
}
