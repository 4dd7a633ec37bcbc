/*
 * Binds the string client to SX affix data, with exchanged data not persisted in the service.
 */
using DispManager.Communication.WcfGeneralDispDataClient.Specific;

namespace DispManager.Communication.TcpSubConnection
{
    class RawStringClient : SpecificStringClient<SpecificAffixSXData>
    {
        #region construction and destruction
        public RawStringClient()
			: base(false)
		{ }        
        #endregion
    }
}
