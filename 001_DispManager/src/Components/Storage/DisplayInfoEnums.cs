/*
 * Enumerations for display storage covering I/O mode, document type, colour mode and text mode,
 * where several members are aliases that share another member's value.
 */
namespace DispManager.Components.Storage
{
    public enum IOMode
    {
        TCP,
        Serial,
        Modem,
        Broadcast,
        SpecificDispDataService,
        DispDataService,
        BusMaster,
        Tcp = TCP,
        TcpIp = TCP
    }

    public enum DisplayDocType
    {
        SX502DefaultDoc,
        SX502DefBroadcastDoc,
        XCDispDoc,
        XCNumDispDoc,
        SX502ServiceDoc,
        MyXCDispDoc,
        /// <summary>
        /// This alias equals XCNumDispDoc (3), not 6, since MyXCDispDoc already holds 5.
        /// </summary>
        MyXCNumDispDoc = XCNumDispDoc
    }

    public enum DisplayColorMode
    {
        MultiColor,
        MonoRed,
        MonoGreen,
        MonoYellow,
        MonoWhite
    }

    public enum TextMode
    {
        onlineText,
        fixedText,
        noText,
        Online = onlineText,
        OnlineText = onlineText
    }
}
