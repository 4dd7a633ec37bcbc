/*
 * Manages one display: setting DisplayInfo names the document, builds its view model and passes
 * the display name to the channel client. Init must run once, after DisplayInfo and FontDisposer
 * are set. It loads user fonts and shows any failures in a message box, has the subclass fill the
 * channel keys, then opens a channel for the configured IO mode. The send and receive helpers wrap
 * text, fix-text and font payloads in protocol objects and hand them to ComChannelClient. Finished
 * transmissions come back through HandleTransmissionCompleted to ProcessComResponse, and Close
 * saves DisplayInfo and releases every channel key.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using System.Windows;
using System.Linq;
using DispManager.Components.Storage;
using DispManager.Communication;
using DispManager.ViewModel;
using Pelmeto.SXTools.Fonts;
using Pelmeto.SXDisplay.SX502;

namespace DispManager.Displays
{
  public class DisplayDoc : DispManagerDoc
  {
    /// <summary>
    /// Set by Init before fonts load, so even an Init that fails later counts as run and cannot be
    /// repeated.
    /// </summary>
    protected bool _initialized;
    private DisplayInfo _displayInfo;
    private ViewComChannelClient _comChannelClient;
    /// <summary>
    /// Filled by a subclass's InitComChannelKeys; InitComChannel opens a channel only for the first
    /// entry.
    /// </summary>
    private List<int> _comChannelKeys = new List<int>();
    protected static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.DisplayDocRes", typeof(App).Assembly);
    /// <summary>
    /// Refers to the same ResourceManager instance as _res.
    /// </summary>
    protected static ResourceManager _resDisplayDoc = _res;
    public DisplayDoc()
      : base()
    {

    }
    ~DisplayDoc()
    {
    }
    public DisplayInfo DisplayInfo
    {
      get
      {
        return _displayInfo;
      }
      set
      {
        // The value must not be null, since its Name is read at once; DocName and DocumentVM are
        // set before DisplayInfoHook runs.
        _displayInfo = value;
        DocName = _displayInfo.Name;
        DocumentVM = CreateDocumentVM();
        // The client may not be assigned yet; the ComChannelClient setter copies the name when
        // DisplayInfo is already set, so either assignment order gives the client the display
        // name.
        if (ComChannelClient != null)
        {
          ComChannelClient.ClientName = _displayInfo.Name;
        }
        DisplayInfoHook(_displayInfo);
      }
    }
    public SX502FontDisposer FontDisposer
    {
      get;
      set;
    }
    public virtual ViewComChannelClient ComChannelClient
    {
      get
      {
        return _comChannelClient;
      }
      set
      {
        // Assigning the current client again does nothing, which keeps the event handlers from
        // being subscribed twice.
        if (value != _comChannelClient)
        {
          // ComChannelClient still returns the old client here, so the old client disconnects and
          // deregisters its keys and loses these handlers before the swap.
          CleanUpComChannelClient();
          _comChannelClient = value;
          if (DisplayInfo != null)
            _comChannelClient.ClientName = _displayInfo.Name;
          _comChannelClient.TransmissionCompleted += HandleTransmissionCompleted;
          _comChannelClient.ConnectionStateChanged += HandleConnectionStateChanged;
        }
      }
    }
    public virtual List<int> ComChannelKeys
    {
      get { return _comChannelKeys; }
      protected set
      {
        _comChannelKeys = value;
      }
    }
    /// <summary>
    /// Called when DisplayInfo is set, after DocName and DocumentVM.
    /// </summary>
    protected virtual void DisplayInfoHook(DisplayInfo dispInfo)
    {
    }
    /// <summary>
    /// The view model that DisplayInfo's setter makes the DataContext.
    /// </summary>
    protected virtual DocumentVM CreateDocumentVM()
    {
      return new DocumentVM(_displayInfo);
    }
    /// <summary>
    /// Told when the main window closes; true lets it close.
    /// </summary>
    public virtual bool MainWndClosing()
    {
      return true;
    }
    public virtual IOMode ComMode
    {
      get { return DisplayInfo.ComInfo.IOMode; }
    }
    /// <summary>
    /// Connects every channel key at once and lists the channels that failed.
    /// </summary>
    public virtual bool Connect(out List<string> failedComDescriptions)
    {
      // The keys are copied to an array and connected in one call; the descriptions of the
      // channels that failed come back in the out list.
      return ComChannelClient.Connect(ComChannelKeys.ToArray(), out failedComDescriptions);
    }
    public virtual void Init()
    {
      if (_initialized)
        throw new InvalidOperationException("Initialize twice");
      if (DisplayInfo == null)
        throw new ArgumentNullException("DisplayInfo");
      if (FontDisposer == null)
        throw new ArgumentNullException("FontDisposer");
      // Init's order: user fonts, then the error report, then the channel keys, then the channel
      // itself.
      _initialized = true;
      var errList = InitUserFonts();
      if (errList.Count > 0)
      {
        var stb = new StringBuilder();
        // Joins the failed paths with CRLF: failures "a.fnt" and "b.fnt" become "a.fnt\r\nb.fnt",
        // which is placed into the msgErrLoadFiles text.
        for (int i = 0; i < errList.Count; i++)
        {
          stb.Append(errList[i]);
          if (i + 1 < errList.Count)
            stb.Append("\r\n");
        }
        string msg = string.Format(_res.GetString("msgErrLoadFiles"), stb.ToString());
        MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Hand);
      }
      // Keys are set up even when no client is assigned, because InitComChannel and
      // CleanUpComChannelClient both depend on them.
      InitComChannelKeys();
      if (ComChannelClient != null)
        InitComChannel();
    }
    private List<String> InitUserFonts()
    {
      var errList = new List<string>();
      var userFonts = DisplayInfo.GetUserFonts();
      foreach (var userFont in userFonts)
      {
        // Each user font gives two files, half height and full height, and each is tried on its
        // own, so a bad file doesn't stop its partner from loading.
        string[] pathList = new string[] { userFont.PathUserFontHalfHeight, userFont.PathUserFontFullHeight };
        foreach(var path in pathList)
        {
          try
          {
            FontDisposer.AddUserFont(path);//throws if invalid font file
          }
          catch (Exception)
          {
            // Only the path is recorded; the exception itself is discarded.
            errList.Add(path);
          }
        }
      }
      return errList;
    }
    protected virtual void InitMainWindow()
    {
      // Resets the main window state: not connected, auto paging off, fix-text mode taken from
      // ViewInfo, and the first fix text selected.
      DocMainWindowVM.AutoPage = false;
      DocMainWindowVM.Connected = false;
      DocMainWindowVM.FixTextMode = _displayInfo.ViewInfo.TextMode == TextMode.fixedText;
      DocMainWindowVM.UpdateFixTextNames(0);
      DocMainWindowVM.SelectedFixTextIndex = 0;
    }

    protected virtual void InitComChannelKeys()
    {
      // Init calls this, so a subclass that does not override it cannot finish Init.
      throw new NotImplementedException("InitComChannelKeys has to be overridden");
    }
    protected virtual void InitComChannel()
    {
      // Serial, TcpIp and Modem each register one channel under key 0, and TcpIp uses only the
      // first TCP entry. Broadcast registers none, and any other mode throws.
      if (DisplayInfo.ComInfo.IOMode == IOMode.Serial)
      {
        var creator = new SerialComChannelCreator(DisplayInfo.SerialComInfo);
        ComChannelClient.InitComChannel(_comChannelKeys[0], creator);
      }
      else if (DisplayInfo.ComInfo.IOMode == IOMode.TcpIp)
      {
        var tcpComInfo = DisplayInfo.GetTcpComInfo()[0];
        var creator = new TcpComChannelCreator(tcpComInfo);
        ComChannelClient.InitComChannel(_comChannelKeys[0], creator);
      }
      else if (DisplayInfo.ComInfo.IOMode == IOMode.Modem)
      {
        var creator = new ModemComChannelCreator(DisplayInfo.ModemComInfo);
        ComChannelClient.InitComChannel(_comChannelKeys[0], creator);
      }
      else if (DisplayInfo.ComInfo.IOMode == IOMode.Broadcast)
      {
      }
      else
        throw new NotImplementedException("IOMode");
    }
    protected virtual void CleanUpComChannelClient()
    {
      if (ComChannelClient != null)
      {
        // Each key is disconnected and then deregistered; after that the handlers are unhooked so
        // the old client no longer calls this document.
        foreach (var key in _comChannelKeys)
        {
          ComChannelClient.Disconnect(key, false);
          ComChannelClient.DeregisterComChannel(key);
        }
        ComChannelClient.TransmissionCompleted -= HandleTransmissionCompleted;
        ComChannelClient.ConnectionStateChanged -= HandleConnectionStateChanged;
      }
    }
    protected virtual void HandleConnectionStateChanged(object sender, ConnectionStateEventArgs e)
    {
      // A connect event sets Connected only when every key reports connected, so with two keys and
      // one up it stays false. An empty key list gives true, and any disconnect event clears it
      // directly.
      if (e.Connected)
      {
        bool connected = true;
        foreach (var key in ComChannelKeys)
        {
          if (!ComChannelClient.IsConnected(key))
          {
            connected = false;
            break;
          }
        }
        DocMainWindowVM.Connected = connected;
      }
      else
      {
        DocMainWindowVM.Connected = false;
      }
    }
    protected virtual void HandleTransmissionCompleted(object sender, TransmissionCompletedEventArgs e)
    {
      ProcessComResponse(e.ComProtocol);
    }
    protected virtual void ProcessComResponse(IComProtocolEx comProtocol)
    {
    }
    protected string GetAddress(int offset)
    {
      if(!DisplayInfo.ComInfo.AdrEnabled)
        return string.Empty;
      // Builds a format such as "{0:D2}" (the doubled braces are escapes); with AdrDigits 2,
      // DeviceAdr 5 and offset 1 the result is "06". When addresses are disabled the result is an
      // empty string.
      var format = string.Format("{{0:D{0}}}", DisplayInfo.ComInfo.AdrDigits); //D2
      var ret = string.Format(format, DisplayInfo.ComInfo.DeviceAdr + offset);
      return ret;
    }
    protected virtual void SendData(string data, string adr, int comChannelKey)
    {
      if (data == null)
        throw new ArgumentNullException("data");
      if (adr == null)
        throw new ArgumentNullException("adr");
      var comProtocolEx = new OnlineTextComProtocolEx();
      comProtocolEx.MainComChannelKey = comChannelKey;
      comProtocolEx.Address = adr;
      comProtocolEx.Text = data;
      // SendData and SendDataEcho differ only in the protocol class and in the last Transmit
      // argument, false here and true there.
      ComChannelClient.Transmit(comProtocolEx, 0, false);
    }
    protected virtual void SendDataEcho(string data, string adr, int comChannelKey)
    {
      if (data == null)
        throw new ArgumentNullException("data");
      if (adr == null)
        throw new ArgumentNullException("adr");
      var comProtocolEx = new EchoTextComProtocolEx();
      comProtocolEx.MainComChannelKey = comChannelKey;
      comProtocolEx.Address = adr;
      comProtocolEx.Text = data;
      ComChannelClient.Transmit(comProtocolEx, 0, true);
    }
    protected virtual void SendFixText(List<string> textList, string adr, int comChannelKey)
    {
      if (textList == null)
        throw new ArgumentNullException("textList");
      if (adr == null)
        throw new ArgumentNullException("adr");
      var comProtocolEx = new FixTextComProtocolEx();
      comProtocolEx.MainComChannelKey = comChannelKey;
      comProtocolEx.Address = adr;
      comProtocolEx.TransferMode = TransferMode.Send;
      comProtocolEx.TextList = textList;
      // Both sends, fix text and font, pass 1024 as the second Transmit argument; the receive
      // helpers pass 0.
      ComChannelClient.Transmit(comProtocolEx, 1024, true);
    }
    protected virtual void ReceiveFixText(string adr, int comChannelKey)
    {
      if (adr == null)
        throw new ArgumentNullException("adr");
      var comProtocolEx = new FixTextComProtocolEx();
      comProtocolEx.MainComChannelKey = comChannelKey;
      comProtocolEx.Address = adr;
      comProtocolEx.TransferMode = TransferMode.Receive;
      ComChannelClient.Transmit(comProtocolEx, 0, true);
    }

    protected virtual void SendSXFont(SXCharacterSet sxcharSet, string adr, int comChannelKey)
    {
      if (sxcharSet == null)
        throw new ArgumentNullException("sxcharSet");
      if (adr == null)
        throw new ArgumentNullException("adr");
      // A character set without a font file is rejected before any protocol object is built.
      if (sxcharSet.FontFile == String.Empty)
        throw new InvalidOperationException("sxcharSet not initialized");

      var comProtocolEx = new SXFontComProtocolEx();
      comProtocolEx.MainComChannelKey = comChannelKey;
      comProtocolEx.Address = adr;
      comProtocolEx.TransferMode = TransferMode.Send;
      comProtocolEx.CharacterSet = sxcharSet;
      ComChannelClient.Transmit(comProtocolEx, 1024, true);
    }
    protected virtual void ReceiveSXFont(FontHeight sxUserFont, string adr, int comChannelKey)
    {
      if (adr == null)
        throw new ArgumentNullException("adr");
      var comProtocolEx = new SXFontComProtocolEx();
      comProtocolEx.MainComChannelKey = comChannelKey;
      comProtocolEx.Address = adr;
      // RxFontMode picks which user font height the display is asked to return.
      comProtocolEx.RxFontMode = sxUserFont;
      comProtocolEx.TransferMode = TransferMode.Receive;
      ComChannelClient.Transmit(comProtocolEx, 0, true);
    }

    protected override void  Close()
    {
      var storage = new DisplayInfoStorage();
      // DisplayInfo is written to its FullFileName before the channels are released and the base
      // class closes.
      storage.Store(DisplayInfo.FullFileName, DisplayInfo);
      CleanUpComChannelClient();
      base.Close();
    }
  }
}
