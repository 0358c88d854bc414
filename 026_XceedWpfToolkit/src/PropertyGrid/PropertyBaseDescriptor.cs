/*
 * Abstract PropertyDescriptor base that keeps a settable integer OrderIndex and republishes it as
 * an object through DisplayOrder; the file also declares a delegate type turning a PropertyItem
 * into a FrameworkElement.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
  public delegate FrameworkElement GenerateExternalEditorElementHandler( PropertyItem propertyItem );

  public abstract class PropertyBaseDescriptor : PropertyDescriptor
  {
    #region Members

    private int mOrderIndex;

    #endregion //Members

    #region Constructors

    public PropertyBaseDescriptor( string propertyName, Attribute[] attributes )
        : base( propertyName, attributes )
    { }

    #endregion //Constructors

    #region Properties

    public int OrderIndex
    {
      get
      {
        return this.mOrderIndex;
      }
      set
      {
        this.mOrderIndex = value;
      }
    }

    /// <summary>
    /// Boxes the current OrderIndex on each read.
    /// </summary>
    public object DisplayOrder
    {
      get
      {
        return this.OrderIndex;
      }
    }

    #endregion //Properties
  }
}
