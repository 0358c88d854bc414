using System;
using System.Drawing;
using Xceed.UI;

namespace Xceed.Grid
{
  /// <summary>
  /// What formatting a value as text needs: the provider and specifier, and the null value and
  /// its text (from a cell, or set by a viewer).
  /// </summary>
  public class CellTextFormatInfo
  {
    public CellTextFormatInfo( IFormatProvider formatProvider, string formatSpecifier, object nullValue, string nullText )
    {
      m_formatProvider = formatProvider;
      // A null specifier or null text is stored as empty, so FormatSpecifier and NullText never
      // return null; the provider and the null value may stay null.
      m_formatSpecifier = ( formatSpecifier == null ) ? string.Empty : formatSpecifier;
      m_nullValue = nullValue;
      m_nullText = ( nullText == null ) ? string.Empty : nullText;
    }

    /// <summary>
    /// Reads the cell's four format values once; a later change on the cell does not reach this
    /// object.
    /// </summary>
    public static CellTextFormatInfo CreateFromCell( Cell cell )
    {
      if( cell == null )
        throw new ArgumentNullException( "cell" );

      return new CellTextFormatInfo( cell.FormatProvider, cell.FormatSpecifier, cell.NullValue, cell.NullText );
    }

    public IFormatProvider FormatProvider
    {
      get { return m_formatProvider; }
    }

    public string FormatSpecifier
    {
      get { return m_formatSpecifier; }
    }

    public object NullValue
    {
      get { return m_nullValue; }
    }

    public string NullText
    {
      get { return m_nullText; }
    }

    private IFormatProvider m_formatProvider;
    private string m_formatSpecifier;
    private object m_nullValue;
    private string m_nullText;
  }

  /// <summary>
  /// What drawing a value as an image needs besides its format: the theme and colours of the
  /// cell.
  /// </summary>
  public class CellImageFormatInfo : CellTextFormatInfo
  {
    public CellImageFormatInfo( IFormatProvider formatProvider, string formatSpecifier, object nullValue, string nullText,
      Theme theme, Color backColor, Color foreColor )
      : base( formatProvider, formatSpecifier, nullValue, nullText )
    {
      m_theme = theme;
      m_backColor = backColor;
      m_foreColor = foreColor;
    }

    /// <summary>
    /// This hides the base CreateFromCell rather than overriding it, so a call made through
    /// CellTextFormatInfo gets only the text part.
    /// </summary>
    public static new CellImageFormatInfo CreateFromCell( Cell cell )
    {
      if( cell == null )
        throw new ArgumentNullException( "cell" );

      StatelessVisualGridElementStyle style = cell.GetMergedDisplayVisualStyle();
      GridControl grid = cell.GridControl;

      return new CellImageFormatInfo( cell.FormatProvider, cell.FormatSpecifier, cell.NullValue, cell.NullText,
        ( grid == null ) ? null : grid.Theme, style.BackColor, style.ForeColor );
    }

    public Theme Theme
    {
      get { return m_theme; }
    }

    public Color BackColor
    {
      get { return m_backColor; }
    }

    public Color ForeColor
    {
      get { return m_foreColor; }
    }

    private Theme m_theme;
    private Color m_backColor;
    private Color m_foreColor;
  }
}
