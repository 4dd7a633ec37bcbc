/*
 * Builds the default DisplayInfo for the XCNumDispDoc display type. It sets the name, an empty
 * file name and fixed view settings, and adds two multi-colour sub-displays of 3 and 4 digits in
 * that order. It also sets TCP as the I/O mode with addressing enabled, and adds the base class's
 * default serial, TCP and modem settings.
 */
namespace DispManager.Components
{
    using DispManager.Components.DispCreation;
    using DispManager.Components.Storage;
    using System;

    internal class XCNumDispInfoCreator : DispInfoCreator
    {
        /// <summary>
        /// Accepts only XCNumDispDoc; any other type throws InvalidOperationException.
        /// </summary>
        protected override DisplayInfo CreateDispInfo(DisplayDocType dispDoc)
        {
            if (dispDoc != DisplayDocType.XCNumDispDoc)
            {
                throw new InvalidOperationException("dispDoc");
            }
            return CreateXCNumDispDoc();
        }

        private DisplayInfo CreateXCNumDispDoc()
        {
            DisplayInfo info = new DisplayInfo();
            info.DisplayDoc = DisplayDocType.XCNumDispDoc;
            info.Name = "XC NumDisplay";
            info.FullFileName = string.Empty;
            this.SetViewInfo(info);
            SDispInfo item = new SDispInfo {
                ColorMode = DisplayColorMode.MultiColor,
                DigitNo = 3
            };
            info.AddSDispinfo(item);
            item = new SDispInfo {
                ColorMode = DisplayColorMode.MultiColor,
                DigitNo = 4
            };
            info.AddSDispinfo(item);
            // The I/O mode and address fields are set here, before the base class adds its default
            // serial, TCP and modem entries.
            this.SetComInfo(info);
            base.SetDefSerialCom(info);
            info.AddTcpComInfo(base.DefTcpCom());
            base.SetDefModemComInfo(info);
            return info;
        }

        private void SetViewInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
            {
                throw new ArgumentNullException("dispInfo");
            }
            dispInfo.ViewInfo.TextMode = TextMode.noText;
            dispInfo.ViewInfo.PageDelay = 5;
            dispInfo.ViewInfo.Brightness = 0;
            dispInfo.ViewInfo.ZoomFactor = 1.0;
            dispInfo.ViewInfo.Zoomable = true;
        }

        private void SetComInfo(DisplayInfo dispInfo)
        {
            if (dispInfo == null)
            {
                throw new ArgumentNullException("dispInfo");
            }
            dispInfo.ComInfo.IOMode = IOMode.TCP;
            dispInfo.ComInfo.AdrDigits = 2;
            dispInfo.ComInfo.DeviceAdr = 1;
            dispInfo.ComInfo.AdrEnabled = true;
        }
    }
}
