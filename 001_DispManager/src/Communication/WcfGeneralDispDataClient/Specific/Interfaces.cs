/*
 * ISpecificData names its data by ID and converts it to and from a byte buffer; SpecificError
 * lists connect and write failure kinds.
 */
namespace DispManager.Communication.WcfGeneralDispDataClient.Specific
{
    internal interface ISpecificData
    {
        string ID { get; }
        byte[] Serialize();
        void Deserialize(byte[] buffer);
    }

    public enum SpecificError
    {
        ConnectErr,
        WriteErrNotConnected,
        WriteErrBusy,
        WriteErrConnectionFailed,
        WriteErrEotTout,
        WriteErrEotFailed
    }
}
