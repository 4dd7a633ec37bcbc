/*
 * Builds the fixed parameter table for the Ethernet module. At construction it registers the
 * system settings, one block of source settings per source index, one factor per field index and
 * the two accumulator settings, each under a dotted verbose name starting with "Eth". The base
 * class stores every parameter twice: once under a key built from the enum type, enum name and any
 * index, and once under the verbose name. Callers can therefore pick a parameter by enum value
 * through the Get methods or look it up by its verbose name. The static helpers convert booleans
 * to and from their "true"/"false" text form.
 */
using System;

namespace XC4.CmdInterface
{
    public class EthModuleParamHandler : XC4ParamHandler
    {
        #region Constants

        /// <summary>
        /// Text identifiers for the kinds of data source, grouped in a nested static class so they
        /// read as SourceType.SMA_UDP and so on; NONE is the empty string.
        /// </summary>
        public static class SourceType
        {
            public const string NONE = "";
            public const string SMA_UDP = "sma_udp";   
            public const string SMA_HTTP = "sma_http";
            public const string RSS_FEED = "rss";
            public const string PELMETO_XML_HTTP = "pelmetoxml_http";
            public const string FRONIUS_XML_HTTP = "froniusxml_http";
            public const string SIEMENS_USS_TCP = "sinvertpvm_tcp";
            public const string EDF_CSV_FTP = "csv_edf";
            public const string MAX_COMM_TCP = "passivetcp_maxcomm";
            public const string METEO_CONTROL_XML_HTTP = "xml_solar";
        }

        /**********************************/
        private const string GLOBAL_NAME_SPACE = "Eth";

        /// <summary>
        /// These are the second name segment after "Eth": system settings live under "Eth.System",
        /// while sources, field factors and accumulator settings all sit under "Eth.http_fetch".
        /// </summary>
        private const string SYSTEM_CONF = "System";
        private const string SOURCE_CONF = "http_fetch";

        /// <summary>
        /// Handed to the base constructor, so it joins both the verbose names and the enum-based
        /// lookup keys; changing it changes every key and name at once.
        /// </summary>
        private const string DELIMITER = ".";       // Namespace.Container

        // Value
        public const string VAL_FALSE = "false";
        /// <summary>
        /// DecodeBool and EncodeBool accept and produce only these two texts.
        /// </summary>
        public const string VAL_TRUE = "true";

        public const string IP_NOTHING = "0.0.0.0";

        /**** System ****/
        public const string IP_ADR = "IpAddr";
        public const string SUBNET_MASK = "SubnetMask";
        public const string TCP_PORT_TUNNEL = "TcpPortTunnel";
        public const string TCP_PORT_ETH_CONFIG = "TcpPortEthConfig";
        public const string GATEWAY = "DefaultGateway";
        public const string DHCP = "DhcpEnabled";
        public const string DNS1 = "DnsServer";
        public const string DNS2 = "DnsServer2";
        public const string SAVED_ENERGY = "savedenergy";
        
        /// <summary>
        /// The enum order must match the order of the AddDecIndexParam calls in InitSourceParams,
        /// because each call takes the next name from Enum.GetNames, which lists them by value and
        /// so in declaration order here. Reordering or inserting an entry in only one place pairs
        /// enum values with the wrong verbose names, and an extra call runs past the array.
        /// </summary>
        public enum SourceParams
        {
            Type,
            Host,
            Url,
            LocalPort,
            RemotePort,
            Interval,
            ReadSensor,
            Version,
            HostList,
            Port,
            UrlSuffix,
            User,
            Password, 
            PortNum
        }

        /// <summary>
        /// Name segments for the per-source entries; each becomes the last part of a verbose name
        /// such as "Eth.http_fetch.sources.0.host".
        /// </summary>
        private const string SOURCE = "sources";
        private const string SOURCE_TYPE     = "type";
        private const string SOURCE_HOST     = "host";
        private const string SOURCE_HOST_LIST = "hostlist";
        private const string SOURCE_PORT_LOCAL = "port_local";
        private const string SOURCE_PORT_REMOTE = "port_remote";
        private const string SOURCE_INTERVAL     = "interval";
        private const string SOURCE_URL      = "url";
        private const string SOURCE_READ_SENSOR = "readsensor";
        private const string SOURCE_VERSION = "version";
        private const string SOURCE_PORT = "port";
        private const string SOURCE_URL_SUFFIX = "url_suffix";
        private const string SOURCE_USER = "username";
        private const string SOURCE_PASSWORD = "password";
        private const string SOURCE_PORT_NUM = "portnum";

        /// <summary>
        /// Same ordering rule as SourceParams: EtotalOffset must stay first and ObserveEnergy
        /// second to line up with the two AddParam calls in InitSrcAccuParams.
        /// </summary>
        public enum SrcAccuParams
        {
            EtotalOffset,
            ObserveEnergy
        }

        private const string ACCU = "accu";
        private const string OFFSETS = "offsets";
        private const string ETOTAL = "etotal";
        private const string OBSERVE_ENERGY = "observeenergy";

        /// <summary>
        /// Declaration order pairs with the seven AddParam calls in InitSystemParams.
        /// </summary>
        public enum SystemParams
        {
            IpAdr,
            Subnet,
            Gateway,
            Dhcp,
            Dns1,
            Dns2,
            SavedEnergy
        }

        /// <summary>
        /// Segments of the field-factor namespace, giving names like
        /// "Eth.http_fetch.reflection.fields.0.factor".
        /// </summary>
        private const string REFLECTION = "reflection";
        private const string FIELDS = "fields";
        private const string FACTOR = "factor";

        public enum GatewayParams
        {
            Factor
        }

        #endregion

        // access to ports
        public static EthServerPorts ServerPorts { get { return _serverPorts; } }

        // constructor
        public EthModuleParamHandler(int sourceCount, int fieldCount) : base(DELIMITER)
        {
            // Each Add goes through Dictionary.Add, so each Init method may run only once per
            // index or it throws ArgumentException. Sources and fields are numbered from 0 to
            // count minus 1, so the first source is under "Eth.http_fetch.sources.0", and a count
            // of zero or less registers none.
            InitSystemParams();

            // init source params
            for (int i = 0; i < sourceCount; i++)
                InitSourceParams(i);

            for (int i = 0; i<fieldCount; i++)
                InitGatewayParams(i);

            // init source accumulator
            InitSrcAccuParams();

            DictTrace(_dictParams);
        }
        // retrieval parameter by enum type
        public XC4Parameter GetSourceParam(SourceParams param, int index)
        {
            // Rebuilds the key the constructor stored: SourceParams.Host with index 2 gives the
            // type's full name, "XC4.CmdInterface.EthModuleParamHandler+SourceParams", followed by
            // ".2.Host". An index outside 0 to sourceCount minus 1 is not in the dictionary, so
            // the indexer throws KeyNotFoundException instead of returning null.
            return _dictParams[GetIndexParamKey(param.ToString(), typeof(SourceParams), "", index)];
        }

        public XC4Parameter GetSystemParams(SystemParams param)
        {
            // Unindexed key, e.g. SystemParams.Dns2 becomes the enum type's full name followed by
            // ".Dns2"; all seven SystemParams values are registered, so any defined value is
            // found.
            return _dictParams[GetParamKey(param.ToString(), typeof(SystemParams))];
        }

        public XC4Parameter GetGatewayParam(GatewayParams param, int index)
        {
            // Valid indices are 0 to fieldCount minus 1; others throw KeyNotFoundException.
            return _dictParams[GetIndexParamKey(param.ToString(), typeof(GatewayParams), "", index)];
        }

        public XC4Parameter GetSrcAccuParams(SrcAccuParams param)
        {
            // The key depends only on the enum, so both values are found even though their verbose
            // names sit in different namespaces.
            return _dictParams[GetParamKey(param.ToString(), typeof(SrcAccuParams))];
        }

        private void InitSourceParams(int index)
        {
            string[] enumNames = Enum.GetNames(typeof(SourceParams));
            string sourceNS = ToNameSpace(new[] { GLOBAL_NAME_SPACE, SOURCE_CONF, SOURCE });
            // pos walks the enum names in step with the calls below, so the n-th call is keyed by
            // the n-th SourceParams name.
            int pos = 0;
            // create a named name space delimited indexed parameter container for each enumeration entry
            AddDecIndexParam(sourceNS, SOURCE_TYPE, "", index, 1, enumNames[pos++], typeof(SourceParams));     // e.g.: "Eth.http_fetch.sources.1.type", enum SourceParams.Type
            AddDecIndexParam(sourceNS, SOURCE_HOST, "", index, 1, enumNames[pos++], typeof(SourceParams));     // e.g.: "Eth.http_fetch.sources.1.host", enum SourceParams.Host
            AddDecIndexParam(sourceNS, SOURCE_URL,  "", index, 1, enumNames[pos++], typeof(SourceParams));     // e.g.: "Eth.http_fetch.sources.1.url", enum SourceParams.Url
            AddDecIndexParam(sourceNS, SOURCE_PORT_LOCAL, "", index, 1, enumNames[pos++], typeof(SourceParams));     // e.g.: "Eth.http_fetch.sources.1.port_local", enum SourceParams.LocalPort
            AddDecIndexParam(sourceNS, SOURCE_PORT_REMOTE, "", index, 1, enumNames[pos++], typeof(SourceParams));    // e.g.: "Eth.http_fetch.sources.1.port_remote", enum SourceParams.RemotePort
            AddDecIndexParam(sourceNS, SOURCE_INTERVAL, "", index, 1, enumNames[pos++], typeof(SourceParams));    // e.g.: "Eth.http_fetch.sources.1.interval", enum SourceParams.Interval
            AddDecIndexParam(sourceNS, SOURCE_READ_SENSOR, "", index, 1, enumNames[pos++], typeof(SourceParams));  // e.g.: "Eth.http_fetch.sources.1.readsensor", enum SourceParams.ReadSensor
            AddDecIndexParam(sourceNS, SOURCE_VERSION, "", index, 1, enumNames[pos++], typeof(SourceParams));    //e.g.: "Eth.http_fetch.sources.1.version", enum SourceParams.Version
            AddDecIndexParam(sourceNS, SOURCE_HOST_LIST, "", index, 1, enumNames[pos++], typeof(SourceParams));   //e.g.: "Eth.http_fetch.sources.1.hostlist", enum SourceParams.HostList
            AddDecIndexParam(sourceNS, SOURCE_PORT, "", index, 1, enumNames[pos++], typeof(SourceParams));   //e.g.: "Eth.http_fetch.sources.1.port", enum SourceParams.Port
            AddDecIndexParam(sourceNS, SOURCE_URL_SUFFIX, "", index, 1, enumNames[pos++], typeof(SourceParams));   //e.g.: "Eth.http_fetch.sources.1.url_suffix", enum SourceParams.UrlSuffix
            AddDecIndexParam(sourceNS, SOURCE_USER, "", index, 1, enumNames[pos++], typeof(SourceParams));   //e.g.: "Eth.http_fetch.sources.1.username", enum SourceParams.User
            AddDecIndexParam(sourceNS, SOURCE_PASSWORD, "", index, 1, enumNames[pos++], typeof(SourceParams));   //e.g.: "Eth.http_fetch.sources.1.password", enum SourceParams.Password
            AddDecIndexParam(sourceNS, SOURCE_PORT_NUM, "", index, 1, enumNames[pos++], typeof(SourceParams));   //e.g.: "Eth.http_fetch.sources.1.portnum", enum SourceParams.PortNum
        }

        private void InitSystemParams()
        {
            string[] enumNames = Enum.GetNames(typeof(SystemParams));
            // Produces "Eth.System"; each AddParam call appends its setting name to it.
            var systemNs = ToNameSpace(new[] { GLOBAL_NAME_SPACE, SYSTEM_CONF });
            int pos = 0;
            // create a named name space delimited parameter container for each enumeration entry
            AddParam(systemNs, IP_ADR, enumNames[pos++], typeof(SystemParams));     // e.g.: "Eth.System.IpAddr", enum SystemParams.IpAdr
            AddParam(systemNs, SUBNET_MASK, enumNames[pos++], typeof(SystemParams));     // e.g.: "Eth.System.SubnetMask", enum SystemParams.Subnet
            AddParam(systemNs, GATEWAY, enumNames[pos++], typeof(SystemParams));     // e.g.: "Eth.System.DefaultGateway", enum SystemParams.Gateway
            AddParam(systemNs, DHCP,  enumNames[pos++], typeof(SystemParams));     // e.g.: "Eth.System.DhcpEnabled", enum SystemParams.Dhcp
            AddParam(systemNs, DNS1, enumNames[pos++], typeof(SystemParams));     // e.g.: "Eth.System.DnsServer", enum SystemParams.Dns1
            AddParam(systemNs, DNS2, enumNames[pos++], typeof(SystemParams));     // e.g.: "Eth.System.DnsServer2", enum SystemParams.Dns2
            AddParam(systemNs, SAVED_ENERGY, enumNames[pos++], typeof(SystemParams));     // e.g.: "Eth.System.savedenergy", enum SystemParams.SavedEnergy
        }

        private void InitGatewayParams(int index)
        {
            string[] enumNames = Enum.GetNames(typeof(GatewayParams));
            // Four segments give "Eth.http_fetch.reflection.fields", to which the index and
            // "factor" are appended.
            string gatewayNs = ToNameSpace(new[] { GLOBAL_NAME_SPACE, SOURCE_CONF, REFLECTION, FIELDS });
            int pos = 0;
            // create a named name space delimited indexed parameter container for each enumeration entry
            AddDecIndexParam(gatewayNs, FACTOR, "", index, 1, enumNames[pos++], typeof(GatewayParams));     // e.g.: "Eth.http_fetch.reflection.fields.1.factor", enum GatewayParams.Factor
        }

        private void InitSrcAccuParams()
        {
            string[] enumNames = Enum.GetNames(typeof(SrcAccuParams));
            string srcAccuNs = ToNameSpace(new[] { GLOBAL_NAME_SPACE, SOURCE_CONF, ACCU, OFFSETS });
            int pos = 0;
            // create a named name space delimited parameter container for each enumeration entry
            AddParam(srcAccuNs, ETOTAL, enumNames[pos++], typeof(SrcAccuParams));     // e.g.: "Eth.http_fetch.accu.offsets.etotal", enum SrcAccuParams.EtotalOffset

            // The namespace is rebuilt one level shorter, so ObserveEnergy sits directly under
            // "Eth.http_fetch.accu" while EtotalOffset is under its "offsets" child; pos keeps
            // counting across both calls.
            srcAccuNs = ToNameSpace(new[] { GLOBAL_NAME_SPACE, SOURCE_CONF, ACCU });
            AddParam(srcAccuNs, OBSERVE_ENERGY, enumNames[pos++], typeof(SrcAccuParams));     // e.g.: "Eth.http_fetch.accu.observeenergy", enum SrcAccuParams.ObserveEnergy
        }

        /// <summary>
        /// Compares case-insensitively against "true" and "false": "TRUE" sets decodedVal true and
        /// returns true, "False" sets it false and returns true, and anything else, such as "1" or
        /// "", returns false with decodedVal left false. boolVal must not be null, since ToLower is
        /// called on it.
        /// </summary>
        public static bool DecodeBool(string boolVal, out bool decodedVal)
        {
            decodedVal = false;
            bool ret = true;

            if (boolVal.ToLower() == VAL_TRUE.ToLower())
                decodedVal = true;
            else if(boolVal.ToLower() == VAL_FALSE.ToLower())
                decodedVal = false;
            else
                ret = false;

            return ret;
        }

        public static string EncodeBool(bool boolVal)
        {
            // Emits only the lowercase forms, which DecodeBool accepts back.
            return (boolVal == false) ? VAL_FALSE : VAL_TRUE;
        }

        /// <summary>
        /// One static instance shared by every handler and exposed through ServerPorts.
        /// </summary>
        private static EthServerPorts _serverPorts = new EthServerPorts();
    }
}
