/*
 * Splits a list of items into fixed-size pages and can drop items whose activation time has aged
 * past a time span. Setting DataList refills the current page. The paging timer moves to the next
 * page and wraps to page 1 once the start index passes the list end. The auto-delete timer removes
 * at most one expired item per tick and then refills the page. Both are DispatcherTimers, so their
 * ticks run on the dispatcher thread of the thread that created the handler. PageUpdate is raised
 * after every refill, and AutoDeleted after each removal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace DispManager.Displays.Components
{
[Serializable]
public abstract class XCPagingHandlerItem
{
public XCPagingHandlerItem()
{
ActivationTime = DefTime;
}

/// <summary>
/// Marks an item as not yet activated: auto-delete skips items with this time, and UpdatePage
/// stamps them with the current time when AutoItemActivation is on.
/// </summary>
public static DateTime DefTime = new DateTime(1972, 12, 24);
public DateTime ActivationTime { get; set; }
}

/// <summary>
/// handles paging within <see cref="MultiLineDrsStr"/>
/// </summary>
internal class XCPagingHandler<T> :IDisposable where T : XCPagingHandlerItem 
{
public XCPagingHandler()
{
ItemTimeSpan = TimeSpan.FromSeconds(10.0);
AutoItemActivation = false;
PageLines = 3;
PagingIntervalSec = 30;

_pagingTimer.Tick += PagingTimerTick;
_autoDelTimer.Interval = TimeSpan.FromMilliseconds(300);
_autoDelTimer.Tick += AutoDelTimerTick;
}

public List<T> DataList
{
get
{
return _dataList;
}
set
{
if (value == null) throw new ArgumentNullException();
_dataList = value;
UpdatePageData();
} //set
} //DataList

public int PagingIntervalSec
{
get { return _pagingIntervalSec; }
set
{
_pagingIntervalSec = value;
_pagingTimer.Interval = TimeSpan.FromSeconds(_pagingIntervalSec);
}
}

public int PageLines
{
get { return _pageLines; }
set
{
if (value < 1) throw new ArgumentException("value <1");
_pageLines = value;
// The new array is empty and the current page number is kept, so the page stays blank until the
// next refill.
_pageData = new T[_pageLines];
}
}

public bool IsPagingEnabled
{
get
{
return _pagingTimer.IsEnabled;
}
}

public bool IsAutoDelEnabled
{
get
{
return _autoDelTimer.IsEnabled;
}
}

public bool PagesAvailable
{
// With 3 page lines and exactly 3 items this is false, so a paging tick does nothing.
get { return (DataList.Count > PageLines); }
}

public T[] PageData
{
get { return _pageData; }
private set
{
if (value == null) throw new ArgumentNullException();
_pageData = value;
}
}

public TimeSpan ItemTimeSpan { get; set; }

public bool AutoItemActivation { get; set; }

public void Dispose()
{
Dispose(true);
}

/// <summary>
/// After disposal both timer fields are null, so StartPaging, StopPaging, StartAutoDel and
/// StopAutoDel must not be called.
/// </summary>
protected virtual void Dispose(bool disposing)
{
if (!_disposed)
{
if (disposing)
{
//dispose managed resources
_pagingTimer.Stop();
_pagingTimer.Tick -= PagingTimerTick;
this._pagingTimer = null;
_autoDelTimer.Stop();
_autoDelTimer.Tick -= AutoDelTimerTick;
this._autoDelTimer = null;
}
_disposed = true;
} //if (!_disposed)
}

public void StartPaging()
{
this._pagingTimer.Start();
}

public void StopPaging()
{
this._pagingTimer.Stop();
}

public void StartAutoDel()
{
this._autoDelTimer.Start();
}

public void StopAutoDel()
{
this._autoDelTimer.Stop();
}

private void PagingTimerTick(object sender, EventArgs e)
{
if (!this.PagesAvailable) return;
// With 3 lines and 7 items, pages 1 to 3 start at 0, 3 and 6. Page 4 would start at 9, which is
// past 7, so UpdatePage returns false and the code falls back to page 1.
this._currentPage++;
if (this.UpdatePage())
{
OnPageUpdate();
return;
}
this._currentPage = 1;
this.UpdatePage();
OnPageUpdate();
}

private void AutoDelTimerTick(object sender, EventArgs e)
{
bool delete = false;
for (int i = 0; i < this.DataList.Count;i++ )
{
if (this.DataList[i].ActivationTime == XCPagingHandlerItem.DefTime) continue;
if ((DateTime.Now - this.DataList[i].ActivationTime) >= this.ItemTimeSpan )
{
//remove item
this._dataList.RemoveAt(i);
delete = true;
// RemoveAt shifts the later indices, so the loop stops after one removal, and any other expired
// items go on later 300 ms ticks.
break;
}
}
if (delete)
{
this.UpdatePageData();
OnAutoDeleted();
}
}

private void UpdatePageData()
{
if (this.UpdatePage())
{
OnPageUpdate();
return;
}
// Used after the list changes: if deletions or a shorter list leave the current page past the end,
// paging falls back to page 1.
this._currentPage = 1;
this.UpdatePage();
OnPageUpdate();
}

private bool UpdatePage()
{
int startindex = (this._currentPage - 1) * this.PageLines;
if (startindex < this.DataList.Count)
{
int pindex = 0;
for (int index = startindex; index < startindex + this.PageLines; index++)
{
if (index < this.DataList.Count)
{
this._pageData[pindex] = this.DataList[index];
// Only items placed on a page are stamped, so an item's deletion countdown starts when it is first
// shown.
if (this.AutoItemActivation && this.DataList[index].ActivationTime == XCPagingHandlerItem.DefTime )
{
this.DataList[index].ActivationTime = DateTime.Now;
}
}
else
{
// A short last page is padded with default(T), which is null for reference types.
this._pageData[pindex] = default(T);
}
pindex++;
}
return true;
}
else
{
for (int index = 0; index < this.PageLines; index++)
{
this._pageData[index] = default(T);
}
return false;
}
}

/// <summary>
/// occurs when a new page is going to be displayed
/// </summary>
public event EventHandler<EventArgs> PageUpdate;
protected virtual void OnPageUpdate()
{
EventHandler<EventArgs> handler = PageUpdate;
if (handler != null)
{
handler(this, EventArgs.Empty);
}
}

/// <summary>
/// occurs when an element has been deleted
/// </summary>
public event EventHandler<EventArgs> AutoDeleted;
protected virtual void OnAutoDeleted()
{ 
EventHandler<EventArgs> handler = AutoDeleted;
if (handler != null)
{
handler(this, EventArgs.Empty);
}
}

private bool _disposed;
private DispatcherTimer _pagingTimer = new DispatcherTimer();
private DispatcherTimer _autoDelTimer = new DispatcherTimer();
private int _pagingIntervalSec;
private int _currentPage = 1;
private int _pageLines;
private List<T> _dataList = new List<T>();
private T[] _pageData = new T[0];
}
}
