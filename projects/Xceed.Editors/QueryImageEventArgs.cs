using System;
using System.Drawing;

namespace Xceed.Editors
{
  /// <summary>
  /// Data of WinComboBox.QueryImage: the image about to be painted beside the combo box's text
  /// (the selected item's ImageMember value, or null), which a handler may replace.
  /// </summary>
  public class QueryImageEventArgs : EventArgs
  {
    public QueryImageEventArgs( Image image )
    {
      m_image = image;
    }

    public Image Image
    {
      get { return m_image; }
      set { m_image = value; }
    }

    private Image m_image;
  }

  /// <summary>
  /// Represents the method that will handle the QueryImage event.
  /// </summary>
  public delegate void QueryImageEventHandler( object sender, QueryImageEventArgs e );
}
