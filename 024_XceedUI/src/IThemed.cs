/*
 * Contract for components with a settable, resettable UI style, a change event and a
 * designer-hidden theme.
 */
using System;
using System.ComponentModel;

namespace Xceed.UI
{
  public interface IThemed
  {
    UIStyle UIStyle { get; set; }

    void ResetUIStyle();

    event EventHandler UIStyleChanged;

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    Theme Theme { get; }
  }
}
