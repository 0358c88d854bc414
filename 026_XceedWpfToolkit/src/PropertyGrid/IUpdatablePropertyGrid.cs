/*
 * Contract for a grid that toggles validation, raises and exposes completed edits, and refreshes
 * properties.
 */
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
  public interface IUpdatablePropertyGrid
  {
    bool AllowValidates { get; set; }
    event EventHandler<PropertyEditEventArgs> CompleteEdit;
    void RaiseCompleteEdit( PropertyEditEventArgs e );
    void RefreshProperties();
  }
}
