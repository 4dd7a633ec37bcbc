/*
 * Exposes a document's zoom settings to the view and writes the zoom factor and zoomable flag back
 * to the DisplayInfo it wraps. The constructor loads both values from DisplayInfo.ViewInfo and
 * then listens to its own PropertyChanged to copy later changes back.
 */
namespace DispManager.ViewModel
{
  using System;
  using System.ComponentModel;
  using DispManager.Components.Storage;
  using DispInterf = DispManager.Displays.Interfaces;


  public class DocumentVM: ViewModelBase
  {
    #region ------------------- private data --------------------------------

    private DisplayInfo  _dispInfo;
    private Double  _zoom = 1.0;
    private bool  _zoomable;
    private double  _zoomTickFrequency = 1.0;
    private int   _zoomDecPlace;

    #endregion // private data

    #region ------------------- constructor ----------------------------------

    public DocumentVM (DisplayInfo dispInfo)
    {
      if (dispInfo == null)
      {
        throw new ArgumentNullException("dispInfo");
      }
      _dispInfo = dispInfo;
      // Init runs before UpdateData is attached, so loading the stored values does not write them
      // back into ViewInfo.
      Init();
      PropertyChanged += UpdateData;
    }

    #endregion // Constructor

    #region -------------------- private methods  ----------------------------

    private void Init()
    {
      // Zoom goes through its setter, which clamps it. A stored ZoomFactor of 0.5 gives Zoom 1.0,
      // while ViewInfo keeps 0.5 until Zoom is next changed.
      Zoom = _dispInfo.ViewInfo.ZoomFactor;
      Zoomable = _dispInfo.ViewInfo.Zoomable;
    }

    // *********************************************************************
    /// <summary>
    /// to update displayInfo
    /// </summary>
    //
    // *********************************************************************
    //
    private void UpdateData (object sender, PropertyChangedEventArgs e)
    {
      // Only Zoom and Zoomable are copied back; ZoomTickFrequency changes stay in this object.
      if (e.PropertyName == "Zoom")
      {
        _dispInfo.ViewInfo.ZoomFactor = Zoom;
        return;
      }
      if (e.PropertyName == "Zoomable")
      {
        _dispInfo.ViewInfo.Zoomable = Zoomable;
        return;
      }
    }
    #endregion // private methods

    #region -------------------- public properties ---------------------------
    
    // *********************************************************************
    //
    public Double Zoom
    {
      get { return _zoom; }
      set
      {
        // The equality check compares the raw value before clamping. With _zoom at 1.0, setting
        // 0.5 passes the check, stores 1.0 again and still raises PropertyChanged.
        if (value == _zoom)
          return;
        _zoom = (value >= 1.0) ? value : 1.0;
        RaisePropertyChanged ("Zoom");
      }
    }
    // *********************************************************************
    //
    public bool Zoomable
    {
      get { return _zoomable; }
      set
      {
        if (value == _zoomable)
          return;
        _zoomable = value;
        RaisePropertyChanged ("Zoomable");
      }
    }
    // *********************************************************************
    //
    public double ZoomTickFrequency 
    {
      get { return _zoomTickFrequency; }
      set
      {
        if (value == _zoomTickFrequency)
          return;
        _zoomTickFrequency = value;
        RaisePropertyChanged ("ZoomTickFrequency");
      }
    }
    // *********************************************************************
    //
    public int ZoomDecPlace
    {
      get { return _zoomDecPlace; }
      // Unlike the other properties, this setter raises no change notification.
      set { _zoomDecPlace = value; }
    }
    #endregion // public properties
  }
}
