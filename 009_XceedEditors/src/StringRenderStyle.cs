namespace Xceed.Editors
{
  using System.Drawing;
  using System.Drawing.Drawing2D;

  /// <summary>
  /// Contains information that is common when rendering a string, such as the foreground and background color, and the location of the text within the drawing area.
  /// </summary>
  public class StringRenderStyle
  {
    /// <summary>
    /// Indicates the <see cref="FontStyle"/> to use when rendering the value.
    /// </summary>
    public FontStyle FontStyle = FontStyle.Regular;

    /// <summary>
    /// Indicates the color of the background.
    /// </summary>
    public Color BackColor = SystemColors.Window;

    /// <summary>
    /// Indicates the color of the text.
    /// </summary>
    public Color ForeColor = SystemColors.WindowText;

    /// <summary>
    /// Indicates how to align the text.
    /// </summary>
    public StringFormat StringFormat = new StringFormat();
  }
}
