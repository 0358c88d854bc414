using System;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Base class for worksheet elements that carry a Style. It keeps the font, fill, border and
  /// apply flags from the loaded cellXfs entry so that saving writes them back unchanged.
  /// </summary>
  public abstract class StyledWorksheetElement : WorksheetElement
  {
    /// <summary>
    /// "0" means default. HasTempStyle compares every field against "0".
    /// </summary>
    string m_tempFontId = "0";
    string m_tempFillId = "0";
    string m_tempBorderId = "0";
    string m_tempXfId = "0";
    string m_tempApplyNumberFormat = "0";
    string m_tempApplyFont = "0";
    string m_tempApplyFill = "0";
    string m_tempApplyBorder = "0";
    string m_tempApplyAlignment = "0";

    internal StyledWorksheetElement( Worksheet worksheet )
    :base( worksheet )
    {
      Style = new Style();
    }

    public Style Style
    {
      get; internal set;
    }

    /// <summary>
    /// The font, fill and border values are replaced only when Style.Update returns an entry.
    /// Otherwise the earlier values are kept.
    /// </summary>
    internal void UpdateStyle( int styleId )
    {
      XFormat xformat = Style.Update( Workbook.StylesCache, styleId );
      if( xformat != null )
      {
        m_tempFontId = xformat.FontId;
        m_tempFillId = xformat.FillId;
        m_tempBorderId = xformat.BorderId;
        m_tempXfId = xformat.XfId;
        m_tempApplyNumberFormat = xformat.ApplyNumberFormat;
        m_tempApplyFont = xformat.ApplyFont;
        m_tempApplyFill = xformat.ApplyFill;
        m_tempApplyBorder = xformat.ApplyBorder;
        m_tempApplyAlignment = xformat.ApplyAlignment;
      }
    }

    /// <summary>
    /// Returns the index of the cellXfs entry to write for this element, or -1 when everything is
    /// default. Identical format combinations share one entry through the key, and a new entry's
    /// index is the dictionary count at the moment it is added.
    /// </summary>
    internal int GetStyleId()
    {
      int styleId = -1;
      if( Style.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat )
      {
        var cellXfsToSave = Workbook.StylesCache.CellXfsToSave;
        int numberCode = Style.PredefinedNumberFormatId;
        // An id that is not built in is stored as general (0) here.
        string numFmtIdString = Style.IsPredefinedFormatNumberId( numberCode )
          ? numberCode.ToString()
          : Style.DefaultGeneralPredefinedFormat.ToString();
        string keyStyle = CreateXFormatKey( numFmtIdString );
        XFormat xFormat;
        if( cellXfsToSave.TryGetValue( keyStyle, out xFormat ) )
        {
          styleId = xFormat.Index;
        }
        else
        {
          // Indexes are only valid if entries are never removed from CellXfsToSave, because the
          // count is used as the next index.
          styleId = cellXfsToSave.Count;
          cellXfsToSave.Add( keyStyle, CreateXFormat( styleId, numFmtIdString ) );
        }
      }
      else if( !string.IsNullOrEmpty( Style.CustomFormat ) )
      {
        Styles cache = Workbook.StylesCache;
        var cellXfsToSave = cache.CellXfsToSave;
        var numFmts = cache.NumFmts;
        string formatCode = Style.CustomFormat;
        NumFormat numFmt;
        if( numFmts.TryGetValue( formatCode, out numFmt ) )
        {
          string numFmtIdString = numFmt.NumFmtId;
          string keyStyle = CreateXFormatKey( numFmtIdString );
          XFormat xFormat;
          if( cellXfsToSave.TryGetValue( keyStyle, out xFormat ) )
          {
            styleId = xFormat.Index;
          }
          else
          {
            styleId = cellXfsToSave.Count;
            cellXfsToSave.Add( keyStyle, CreateXFormat( styleId, numFmtIdString ) );
          }
        }
        else
        {
          // Custom ids start at NumFormat.StartId plus the number of existing formats, and step up
          // past any id already taken. For example, with a StartId of 164 and 2 formats where 166
          // is taken, the new id is 167.
          int numberId = NumFormat.StartId + numFmts.Count;
          string numFmtIdString = numberId.ToString();
          while( numFmts.Values.Any( numFormat => numFormat.NumFmtId == numFmtIdString ) )
          {
            numberId++;
            numFmtIdString = numberId.ToString();
          }
          numFmts.Add( formatCode, new NumFormat( numFmtIdString, formatCode ) );

          styleId = cellXfsToSave.Count;
          string keyStyle = CreateXFormatKey( numFmtIdString );
          cellXfsToSave.Add( keyStyle, CreateXFormat( styleId, numFmtIdString ) );
        }
      }
      else
      {
        var cellXfsToSave = Workbook.StylesCache.CellXfsToSave;
        // Even a general format needs an entry when the alignment or the loaded font, fill or
        // border differ from the defaults.
        if( Style.IsValid() || HasTempStyle() )
        {
          string keyStyle = CreateXFormatKey( Style.DefaultGeneralPredefinedFormat.ToString() );
          XFormat xFormat;
          if( cellXfsToSave.TryGetValue( keyStyle, out xFormat ) )
          {
            styleId = xFormat.Index;
          }
          else
          {
            styleId = cellXfsToSave.Count;
            cellXfsToSave.Add( keyStyle, CreateXFormat( styleId, Style.DefaultGeneralPredefinedFormat.ToString() ) );
          }
        }
      }
      return styleId;
    }

    internal bool HasTempStyle()
    {
      return ( m_tempFontId != "0" || m_tempFillId != "0" 
        || m_tempBorderId != "0" || m_tempXfId != "0"
        || m_tempApplyNumberFormat != "0" || m_tempApplyFont != "0" 
        || m_tempApplyFill != "0" || m_tempApplyBorder != "0" || m_tempApplyAlignment != "0" );
    }

    /// <summary>
    /// The key joins the ids with separators, so fontId "1" with fillId "10" and "11" with "0" give
    /// different keys.
    /// </summary>
    string CreateXFormatKey( string numFmtId )
    {
      return Styles.CreateXfKeyFrom( numFmtId, m_tempFontId, m_tempFillId, m_tempBorderId,
        m_tempXfId, m_tempApplyNumberFormat, m_tempApplyFont, m_tempApplyFill,
        m_tempApplyBorder, m_tempApplyAlignment, Style );
    }

    XFormat CreateXFormat( int styleId, string numFmtId )
    {
      var newXFormat = new XFormat( styleId )
      {
        NumFmtId = numFmtId,
        FontId = m_tempFontId,
        FillId = m_tempFillId,
        BorderId = m_tempBorderId,
        XfId = m_tempXfId,
        ApplyNumberFormat = m_tempApplyNumberFormat,
        ApplyFont = m_tempApplyFont,
        ApplyFill = m_tempApplyFill,
        ApplyBorder = m_tempApplyBorder,
        ApplyAlignment = m_tempApplyAlignment,
        Alignment = Style.Alignment,
      };
      return newXFormat;
    }

    protected internal abstract void ReadStyle( XmlReader xmlReader );
    protected internal abstract void WriteStyle( XmlWriter xmlReader );
  }
}
