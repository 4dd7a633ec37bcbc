/*
 * Keeps one array of ShiftData per weekday and saves or loads the whole week as one binary file in
 * the program's data folder. The dictionary starts with all seven days mapped to null, so
 * GetShiftData returns null for a day until SetShiftData or a successful Load fills it.
 */
using System;
using System.Collections.Generic;
using DispManager.Components.ShiftPlanning;

namespace DispManager.Components.Storage
{
  class ShiftPlanStorage
  {
    #region Private members

    private BinaryAppDataStorage<Dictionary<DayOfWeek, ShiftData[]>> _storage;
    Dictionary<DayOfWeek, ShiftData[]> _days = new Dictionary<DayOfWeek, ShiftData[]>();
    #endregion

    #region Public constructors

    public ShiftPlanStorage(string fileName, string fileExtension)
    {
      // init shift settings. create data for all week-days
      foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
        _days.Add(day, null);

      // create storage
      _storage = new BinaryAppDataStorage<Dictionary<DayOfWeek, ShiftData[]>>(fileName, fileExtension);
    }
    #endregion

    #region Public properties

    public string ErrorMessage
    {
      get
      {
        return _storage.ErrorMessage;
      }
    }
    #endregion

    #region Public methodes

    public ShiftData[] GetShiftData(DayOfWeek day)
    {
      return _days[day];
    }

    public void SetShiftData(DayOfWeek day, ShiftData[] data)
    {
      if (data == null)
        throw new ArgumentNullException("data");

      // Every array set here must have exactly ShiftPlan.MaxShiftCount entries; the entries
      // themselves are not checked.
      if (data.Length != ShiftPlan.MaxShiftCount)
        throw new ArgumentException("data.Length != MaxShiftCount");

      _days[day] = data;
    }

    /// <summary>
    /// Returns false and sets ErrorMessage when writing fails. Days that still hold null are
    /// written as null.
    /// </summary>
    public bool Store()
    {
      return _storage.Store(_days);
    }

    /// <summary>
    /// A successful load replaces the whole dictionary. A failed load keeps it as it was.
    /// </summary>
    public bool Load()
    {
      Dictionary<DayOfWeek, ShiftData[]> days;
      if (!_storage.Load(out days))
        return false;

      // Loaded data is taken as it is. Array lengths are not checked, and a file without some day
      // makes GetShiftData throw for that day.
      _days = days;
      return true;
    }
    #endregion
  }
}
