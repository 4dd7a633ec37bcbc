/*
 * Groups the two per-tab data objects of the display properties dialog behind read-only
 * properties, so one instance holds the display tab and communication tab state together.
 */
namespace DispManager.Dialogs.Data.DisplayProperties
{
  using DispManager.Components.Storage;

  // ***********************************************************************
  //
  public class DisplayPropertiesData
  {
    #region -------------------- private data --------------------------------

    /// <summary>
    /// Both tab objects are created with this instance and never replaced, so callers always get
    /// the same objects back.
    /// </summary>
    private DisplayTabData  _dispTabData = new DisplayTabData();
    private CommunicationTabData  _ComTabData = new CommunicationTabData();

    #endregion // private data


    #region -------------------- public properties----------------------------

    // *********************************************************************
    //
    public DisplayTabData DispTabData
    {
      get { return _dispTabData;}
    }
    // *********************************************************************
    //
    public CommunicationTabData ComTabData
    {
      get { return _ComTabData; }
    }
    #endregion // public properties
  }
}
