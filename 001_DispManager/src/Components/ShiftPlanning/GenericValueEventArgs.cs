/*
 * Event data holding a single value of any type, fixed at construction. SoundHandler uses it to
 * pass relay command strings.
 */
using System;

namespace DispManager.Components.ShiftPlanning
{
  public class GenericValueEventArgs<T> : EventArgs
  {
    #region constructor

    public GenericValueEventArgs(T value)
    {
      Value = value;
    }
    #endregion

    #region Public proberties

    public T Value
    {
      get;
      private set;
    }
    #endregion
  }
}
