/*
 * Event data, settable only through its constructor, describing a finished edit: the source
 * object, a list pairing each property descriptor with its new value, and a cancel callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
  public class PropertyEditEventArgs : EventArgs
  {
    #region constructors

    /// <summary>
    /// The last three flags default to true, so callers pass them only to switch conversion,
    /// refresh or undo off.
    /// </summary>
    public PropertyEditEventArgs(object source, IList<Tuple<PropertyDescriptor, object>> newValues, Action cancelEditing, bool useConverter = true, bool enableRefresh = true, bool undoable = true)
    {
      Source = source;
      NewValues = newValues;
      CancelEditing = cancelEditing;
      UseConverter = useConverter;
      EnableRefresh = enableRefresh;
      Undoable = undoable;
    }

    #endregion

    public object Source { get; private set; }
    public IList<Tuple<PropertyDescriptor, object>> NewValues { get; private set; }
    public Action CancelEditing { get; private set; }
    public bool UseConverter { get; private set; }
    public bool EnableRefresh { get; private set; }
    public bool Undoable { get; private set; }
  }
}
