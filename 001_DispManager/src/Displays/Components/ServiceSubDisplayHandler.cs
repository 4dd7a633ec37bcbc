using System;
using System.Collections.Generic;
using DispManager.Components.Data;
using DispManager.Communication.TcpSubConnection;
using DispManager.Communication.WcfGeneralDispDataClient;
using DispManager.Communication.WcfGeneralDispDataClient.Specific;
using DispManager.Components.Storage;
using DispManager.Displays.Interfaces;

namespace DispManager.Displays.Components
{

/// <summary>
/// Handle MasterDispInfo.TcpSubDispInfo -> List of TcpComInfo -> _tcpSubDispInfo
/// </summary>

/// <summary>
/// Verwaltet alle SubDisplays einer Hauptanzeige
/// das braucht ein <see cref="ServiceDisplay"/> falls eine Sub-Anzeigen Konfiguration angegeben ist
/// </summary>
internal class ServiceSubDisplayHandler : ITcpSubDisplays
{
public ServiceSubDisplayHandler()
{}

public DisplayInfo MasterDispInfo { get; set; }

public void SetDispDataSpecification(List<SpecificAffixSXData> specification)
{
if (specification == null) throw new ArgumentNullException("specification");
_dispDataSpecification = specification;
}

public void SetDispData(string data, string id)
{
if (id == null) throw new ArgumentNullException("id");
if (data == null) throw new ArgumentNullException("data");
foreach (RawStringClient client in _subClients)
{
client.SetDispData(data,id);
}
}

public void TransmitDispData()
{
foreach (RawStringClient client in _subClients)
{
client.TransmitDispData();
}
}

public void TransmitDispData(string[] idList)
{
if (idList == null) throw new ArgumentNullException("idList");
foreach (RawStringClient client in _subClients)
{
client.TransmitDispData(idList);
}
}

public List<TcpComInfo> TcpSubDispInfo
{
get { return _tcpSubDispInfo; }
set
{
if (value == null) throw new ArgumentNullException();
// The sub-client names and display types are built from MasterDispInfo, so it must be set before
// any configuration is assigned; the check runs before the old clients are removed, so a failed
// set leaves them running.
if (MasterDispInfo == null) throw new System.InvalidOperationException("MasterDispInfo == null");
// Old clients are disposed and unsubscribed before the new list is stored, so no client from an
// earlier configuration keeps raising events into this handler.
this.CleanUpAllClients();
_tcpSubDispInfo = value;
this.InitSubClients();
}
}

public void Close()
{
CleanUpAllClients();
}

public List<TcpConnectionInfo> DispConnectionInfo
{
get
{ 
return GetSubDispConnectionInfo();
}
set
{
if (value == null) throw new ArgumentNullException();
UpdateTcpSubDispInfo(value);
}
}

/// <summary>
/// Numbering starts at 1, so with a master named "A" the sub-clients are named "A-Sub1", "A-Sub2"
/// and so on, in list order.
/// </summary>
private void InitSubClients()
{
int index = 0;
foreach (TcpComInfo tci in _tcpSubDispInfo)
{
index++;
RawStringClient client = CreateClient(tci, index);
// Handlers are attached before ConnectAsync so that a connect result or error raised right away
// still reaches this handler.
client.Closed += HandleClientClosed;
client.Connected += HandleClientConnected;
client.ErrorEvent += HandleClientErrorEvent;
client.WriteDone += HandleClientWriteDone;
_subClients.Add(client);
client.ConnectAsync();
}
}

private RawStringClient CreateClient(TcpComInfo tcpComInfo,int index)
{
WcfDispDataHostSettings settings = new WcfDispDataHostSettings();
DispTypeGenerator disptypgen = new DispTypeGenerator();
disptypgen.DispInfo = MasterDispInfo;

SpecificDispDataClientCreator<RawStringClient> cre = new SpecificDispDataClientCreator<RawStringClient>();
// Every sub-client gets the same server endpoint from the WCF host settings; only DispComInfo
// differs per sub-display.
cre.ServerComInfo = new TcpComInfo { IpAdr = settings.HostName, Port = settings.Port };
cre.DispComInfo = tcpComInfo;
cre.DispName = MasterDispInfo.Name + "-Sub" + index;
cre.DispType = disptypgen.Generate();
var client = cre.GetClient("");
// The client gets the specification list held at creation time; a later SetDispDataSpecification
// reaches only clients created after it.
client.SetDispDataSpecification(_dispDataSpecification);
return client;
}

private void CleanUpClient(RawStringClient client)
{
client.Dispose();
client.Closed -= HandleClientClosed;
client.Connected -= HandleClientConnected;
client.ErrorEvent -= HandleClientErrorEvent;
client.WriteDone -= HandleClientWriteDone;
}

private void CleanUpAllClients()
{
foreach (RawStringClient client in _subClients)
{
this.CleanUpClient(client);
}
_subClients.Clear();
}

/// <summary>
/// Only address and port are copied; the Connected flag of the given entries is ignored, because
/// connection state comes from the new clients.
/// </summary>
private void UpdateTcpSubDispInfo(List<TcpConnectionInfo> connectionInfos)
{
List<TcpComInfo> newInfo = new List<TcpComInfo>();
foreach (TcpConnectionInfo item in connectionInfos)
{
TcpComInfo tcpci = new TcpComInfo();
tcpci.IpAdr = item.IpAdr;
tcpci.Port = item.Port;
newInfo.Add(tcpci);
}
// Going through the property setter restarts all clients, so setting DispConnectionInfo reconnects
// every sub-display, even when the list has not changed.
this.TcpSubDispInfo = newInfo;
}

private List<TcpConnectionInfo> GetSubDispConnectionInfo()
{
List<TcpConnectionInfo> tl = new List<TcpConnectionInfo>();
foreach (RawStringClient item in _subClients)
{
TcpConnectionInfo tci = new TcpConnectionInfo();
tci.IpAdr = item.ClientInfo.IpAdr;
tci.Port = item.ClientInfo.Port;
tci.Connected = item.IsConnected;
tl.Add(tci);
}
return tl;
}

#region client events

/// <remarks>
/// Bei der Verbindung eines Display-Clients darf eigentlich kein Fehler auftreten wenn der 
/// Client wie vorgesehen erstellt wurde.
/// Auch ist bisher nicht klar ob beim <see cref="WriteDoneEventArgs.DataId"/> 
/// überhaupt ein Rückgabewert erforderlich ist. Bisher ist Dispatch auch leer.
/// </remarks>
protected virtual void HandleClientClosed(object sender, EventArgs e)
{
// Client events can arrive on network threads; message boxes may only be shown on the dispatcher
// thread, so other threads queue the call with BeginInvoke and return at once.
if (System.Windows.Application.Current.Dispatcher.CheckAccess())
{
// This thread owns the dispatcher, and is therefore allowed to modify the UI.
RawStringClient client = sender as RawStringClient;
this.DispatchClientClosed(client);
}
else
{
// This thread does not own the dispatcher, and therefore cannot modify the UI.
RawStringClient client = sender as RawStringClient;
Action<RawStringClient> act = DispatchClientClosed;
System.Windows.Application.Current.Dispatcher.BeginInvoke(act, client);
}
}

protected virtual void HandleClientConnected(object sender, EventArgs e)
{
if (System.Windows.Application.Current.Dispatcher.CheckAccess())
{
// This thread owns the dispatcher, and is therefore allowed to modify the UI.
RawStringClient client = sender as RawStringClient;
this.DispatchClientConnected(client);
}
else
{
// This thread does not own the dispatcher, and therefore cannot modify the UI.
RawStringClient client = sender as RawStringClient;
Action<RawStringClient> act = DispatchClientConnected;
System.Windows.Application.Current.Dispatcher.BeginInvoke(act, client);
}
}

private void HandleClientErrorEvent(object sender, ErrorEventArgs e)
{
if (System.Windows.Application.Current.Dispatcher.CheckAccess())
{
// This thread owns the dispatcher, and is therefore allowed to modify the UI.
RawStringClient client = sender as RawStringClient;
this.DispatchClientErrorEvent(client, e.Error, e.Message);
}
else
{
// This thread does not own the dispatcher, and therefore cannot modify the UI.
RawStringClient client = sender as RawStringClient;
Action<RawStringClient, SpecificError, string> act = DispatchClientErrorEvent;
System.Windows.Application.Current.Dispatcher.BeginInvoke(act, client, e.Error, e.Message);
}
}

private void HandleClientWriteDone(object sender, WriteDoneEventArgs e)
{
if (System.Windows.Application.Current.Dispatcher.CheckAccess())
{
// This thread owns the dispatcher, and is therefore allowed to modify the UI.
RawStringClient client = sender as RawStringClient;
this.DispatchClientWriteDone(client, e.DataId);
}
else
{
// This thread does not own the dispatcher, and therefore cannot modify the UI.
RawStringClient client = sender as RawStringClient;
Action<RawStringClient, string[]> act = DispatchClientWriteDone;
System.Windows.Application.Current.Dispatcher.BeginInvoke(act, client, e.DataId);
}
}

protected virtual void DispatchClientClosed(RawStringClient client)
{
string s = "Sub-Connection\r\n" + client.Description + "\r\n";
s += _res.GetString("msgErrClientClosed");
// Each closed connection opens its own modal box, so several failing sub-displays give several
// boxes in a row.
string caption = App.Resx.GetString("appName") + " " + MasterDispInfo.Name;
System.Windows.MessageBox.Show(
System.Windows.Application.Current.MainWindow
, s
, caption
, System.Windows.MessageBoxButton.OK
, System.Windows.MessageBoxImage.Hand);
}

protected virtual void DispatchClientConnected(RawStringClient client)
{ }

protected virtual void DispatchClientErrorEvent(RawStringClient client, SpecificError err, string errMsg)
{
string s = "Sub-Connection\r\n" + client.Description + "\r\n";

switch (err)
{
case SpecificError.ConnectErr:
s += _res.GetString("msgConnectErr");
s = s + "\r\n" + errMsg;
break;
case SpecificError.WriteErrBusy:
s += _res.GetString("msgWriteErrBusy");
break;
case SpecificError.WriteErrConnectionFailed:
s += _res.GetString("msgWriteErrConnectionFailed");
break;
case SpecificError.WriteErrEotFailed:
s += _res.GetString("msgWriteErrEotFailed");
break;
case SpecificError.WriteErrEotTout:
s += _res.GetString("msgWriteErrEotTout");
break;
case SpecificError.WriteErrNotConnected:
s += _res.GetString("msgWriteErrNotConnected");
break;
default:
// An error kind not listed here throws on the dispatcher thread instead of showing a message; any
// new SpecificError value needs a case here.
throw new NotImplementedException("SpecificError");
}
string caption = App.Resx.GetString("appName") + " " + MasterDispInfo.Name;
System.Windows.MessageBox.Show(
System.Windows.Application.Current.MainWindow
, s
, caption
, System.Windows.MessageBoxButton.OK
, System.Windows.MessageBoxImage.Hand);
}

protected virtual void DispatchClientWriteDone(RawStringClient client, string[] dataId)
{}

#endregion //client events

protected static System.Resources.ResourceManager _res =
new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.ServiceSubDisplayHandlerRes", typeof(DispManager.App).Assembly);

private List<TcpComInfo> _tcpSubDispInfo = new List<TcpComInfo>();
private List<DispManager.Communication.TcpSubConnection.RawStringClient> _subClients = new List<DispManager.Communication.TcpSubConnection.RawStringClient>();
private List<SpecificAffixSXData> _dispDataSpecification = new List<SpecificAffixSXData>();

} //class
} //namespace
