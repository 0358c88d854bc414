/*
 * Extends a combo box viewer so that a cell holding the wildcard filter key shows the AnyImage
 * picture when the base viewer supplies no image of its own.
 */
using System.Drawing;
using Xceed.Grid;
using Xceed.Grid.Viewers;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// A ComboBoxViewer that displays an image for the 'any value' filter key.
  /// </summary>
  public class FilterViewer : ComboBoxViewer
  {
    public FilterViewer()
    {
    }

    public Image AnyImage
    {
      get
      {
        return m_anyImage;
      }
      set
      {
        m_anyImage = value;
      }
    }

    /// <summary>
    /// The base viewer's image wins. AnyImage is returned only when that image is null, the value
    /// is a FilterKey of type AnyValue, and AnyImage is set. Every other case returns null.
    /// </summary>
    protected override Image GetImageCore( object value, CellImageFormatInfo formatInfo, GridElement gridElement )
    {
      Image image = base.GetImageCore( value, formatInfo, gridElement );

      if( image != null )
        return image;

      FilterKey filterKey = value as FilterKey;

      if( filterKey != null )
      {
        if( (m_anyImage != null) && ( filterKey.FilterKeyType == FilterKeyType.AnyValue ) )
        {
          return m_anyImage;
        }
      }

      return null;
    }

    private Image m_anyImage;
  }
}
