/*
 * Gives worksheet elements a style that lives in a workbook-wide pool and is referenced by a
 * ushort index, where index 0 counts as the default style. Reading Style lazily creates an
 * editable clone of the pooled style and subscribes to its changes. Each change re-adds the style
 * to the pool and repoints the index, then lets subclasses pass the property on to their children.
 * When writing XML, GetStyleIdForWritingXml resolves font, fill, border, number-format and
 * cell-style ids into the XmlStyles save dictionaries. New entries get the next sequential index,
 * and the method returns the position of the combined XFormat among the cell formats to save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Xceed.Utils;

namespace Xceed.Workbooks.NET
{
  public  abstract  class StyledWorksheetElement : WorksheetElement
  {
    #region Private Members

    /// <summary>
    /// Editable copy handed out by Style. It is null until first requested or after Reset; while
    /// null, the element's style is only the pooled one at m_poolStyleIndex.
    /// </summary>
    private Style m_style;
    /// <summary>
    /// Index into the workbook style pool; IsUsingDefaultStyle treats 0 as the default style.
    /// </summary>
    private ushort m_poolStyleIndex;

    #endregion Private Members

    #region Internal Members

    internal const string StyleProperty = "Style";

    #endregion Internal Members

    #region Constructors
    internal StyledWorksheetElement( Worksheet worksheet )
      : base( worksheet )
    {
    }
    #endregion Constructors

    #region Style Property

    /// <summary>
    /// The first read builds a copy through GetStyle and subscribes to its PropertyChanged, so
    /// edits made through it repoint this element to a pool entry. Later reads return that same
    /// copy.
    /// </summary>
    public Style Style
    {
      get
      {
        if( !IsStyleDefined() )
        {
          m_style = GetStyle();
          m_style.PropertyChanged += Style_PropertyChanged;
        }

        return m_style;
      }
    }
    #endregion Style Property

    #region Protected Members

    protected internal virtual void ReadStyle( XmlReader xmlReader )
    {
    }

    protected internal virtual void WriteStyle( XmlWriter xmlReader )
    {
    }

    protected internal virtual void UpdateChildrenStyleProperty( string propertyName, Object newPropertyValue )
    {
    }

    protected internal virtual void UpdateStyleBorders( BorderCollection borders )
    {
    }

    /// <summary>
    /// Resets the cached copy, if there is one, and drops it, so the next Style read clones the
    /// pooled style again. m_poolStyleIndex is left as it was.
    /// </summary>
    protected internal virtual void Reset()
    {
      if( IsStyleDefined() )
        m_style.Reset();

      m_style = null;
    }

    protected internal virtual Style GetNewStyle()
    {
      // Since the style is read-only to the user until if a property is changed
      // on it, we need to make a copy instead of returning the one currently stored in the pool.
      return GetReadonlyStyle().Clone();
    }
    #endregion Protected Members

    #region Internal Members

    /// <summary>
    /// Applies the loaded XML style with this id to the cached copy or to a fresh clone. SetStyle
    /// returns early when a copy is cached, so only the fresh-clone path stores a new pool index
    /// here.
    /// </summary>
    internal void UpdateStyle( int styleId )
    {
      Style style = GetStyle();
      style.Update( this.Workbook.XmlStyles, styleId );
      SetStyle( style );
    }

    internal int GetStyleIdForWritingXml()
    {
      // -1 is the result for the default style (pool index 0).
      int xmlStyleId = -1;

			if( this.IsUsingDefaultStyle() )
				return xmlStyleId;

			XmlStyles xmlStyles = this.Workbook.XmlStyles;

      IReadonlyStyle readonlyStyle = this.GetReadonlyStyle();
      string fontId = this.GetFontId( readonlyStyle.Font );
      string fillId = this.GetFillId( readonlyStyle.Fill );

      // Runs before GetBorderId so that any subclass change to the borders becomes part of the
      // lookup key.
      UpdateStyleBorders( readonlyStyle.Borders );

      string borderId = this.GetBorderId( readonlyStyle.Borders );
      string numFmtId = this.GetNumberFormatId( readonlyStyle.PredefinedNumberFormatId, readonlyStyle.CustomFormat );
      string xfId = this.GetXfId( readonlyStyle.BuiltinType );
      Dictionary<XFormat, int> cellXfsToSave = xmlStyles.CellXfsToSave;

      XFormat xformat = this.CreateXFormat( numFmtId, fontId, fillId, borderId, xfId );
      // Equal XFormats share one index, and a new one gets the next index. For example, with 3
      // formats already saved, a new one is added as 3.
      if( !cellXfsToSave.TryGetValue( xformat, out xmlStyleId ) )
      {
        cellXfsToSave.Add( xformat, cellXfsToSave.Count );
        xmlStyleId = ( cellXfsToSave.Count - 1 );
      }

      return xmlStyleId;
    }

    internal bool IsUsingDefaultStyle()
    {
      return ( m_poolStyleIndex == 0 );
    }

    internal IReadonlyStyle GetReadonlyStyle()
    {
      return this.Workbook.GetStyleFromPool( m_poolStyleIndex );
    }

    internal bool IsStyleDefined()
    {
      return ( m_style != null );
    }

    internal Style GetStyle()
    {
      if( IsStyleDefined() )
        return m_style;

      return GetNewStyle();
    }

    /// <summary>
    /// When a copy is cached, its PropertyChanged handler is what moves the pool index, so this
    /// returns early. A null style is ignored as well.
    /// </summary>
    internal void SetStyle( Style newStyle )
    {
      if( IsStyleDefined() )
        return;

      if( newStyle == null )
        return;

      m_poolStyleIndex = this.Workbook.AddStyleInPool( newStyle );
    }

    internal ushort GetStylePoolIndex()
    {
      return m_poolStyleIndex;
    }

    internal void SetStylePoolIndex( ushort newStylePoolIndex )
    {
      m_poolStyleIndex = newStylePoolIndex;
    }

    /// <summary>
    /// With no cached copy, the change is made on a fresh clone that SetStyle then adds to the
    /// pool. With a cached copy, SetStyle returns early.
    /// </summary>
    internal void SetStyleProperty( string propertyName, Object newPropertyValue )
    {
      Style currentStyle = GetStyle();
      currentStyle.SetProperty( propertyName, newPropertyValue );
      SetStyle( currentStyle );
    }

    #endregion Internal Members

    #region Private Members
    /// <summary>
    /// Each Apply flag is "1" when its id differs from "0" and empty otherwise. Alignment counts as
    /// applied when it differs from Style.DefaultAlignment.
    /// </summary>
    private XFormat CreateXFormat( string numFmtId, string fontId, string fillId, string bordersId, string xfId )
    {
      Alignment alignment = this.GetReadonlyStyle().Alignment;
      Protection protection = this.GetReadonlyStyle().Protection;

      return new XFormat()
      {
        NumFmtId = numFmtId,
        FontId = fontId,
        FillId = fillId,
        BorderId = bordersId,
        ApplyNumberFormat = ( numFmtId != "0" ) ? "1" : string.Empty,
        ApplyFont = ( fontId != "0" ) ? "1" : string.Empty,
        ApplyFill = ( fillId != "0" ) ? "1" : string.Empty,
        ApplyBorder = ( bordersId != "0" ) ? "1" : string.Empty,
        ApplyAlignment = ( !alignment.Equals( Style.DefaultAlignment ) ) ? "1" : string.Empty,
        Alignment = alignment,
        Protection = protection,
        XfId = xfId
      };
    }

    /// <summary>
    /// Raised by the cached copy. ValidateCanModify runs first, then the modified style goes into
    /// the pool and the index is repointed before subclasses receive the changed property.
    /// </summary>
    private void Style_PropertyChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      Style style = sender as Style;
      if( style != null )
      {
        this.ValidateCanModify( StyledWorksheetElement.StyleProperty );

        m_poolStyleIndex = this.Workbook.AddStyleInPool( style );

        // notify that the style changed on a worksheet element base of type StyledWorksheetElement.
        this.UpdateChildrenStyleProperty( e.PropertyName, e.NewValue );
      }
    }

    /// <summary>
    /// A null fill maps to "0". Otherwise the result is the fill's index in FillsToSave, with the
    /// fill appended at the end if it is absent.
    /// </summary>
    private string GetFillId( Fill fill )
    {
      XmlStyles xmlStyles = this.Workbook.XmlStyles;

			int id = 0;

			if( ( fill != null ) && !xmlStyles.FillsToSave.TryGetValue( fill, out id ) )
			{
				xmlStyles.FillsToSave.Add( fill, xmlStyles.FillsToSave.Count );

				id = ( xmlStyles.FillsToSave.Count - 1 );
			}

			return id.ToString();
    }

    /// <summary>
    /// Same scheme as GetFillId, using FontsToSave.
    /// </summary>
    private string GetFontId( Font font )
    {
      XmlStyles xmlStyles = this.Workbook.XmlStyles;

			int id = 0;

			if( ( font != null ) && !xmlStyles.FontsToSave.TryGetValue( font, out id ) )
			{
				xmlStyles.FontsToSave.Add( font, xmlStyles.FontsToSave.Count );

				id = ( xmlStyles.FontsToSave.Count - 1 );
			}

			return id.ToString();
    }

    private string GetBorderId( BorderCollection borders )
    {
			// Null or empty border collections map to "0" without being registered.
			if( borders == null || borders.Count == 0 )
				return "0";

      XmlStyles xmlStyles = this.Workbook.XmlStyles;

      int id;
      if( !xmlStyles.BordersToSave.TryGetValue( borders, out id ) )
      {
        xmlStyles.BordersToSave.Add( borders, xmlStyles.BordersToSave.Count );

        id = ( xmlStyles.BordersToSave.Count - 1 );
      }

      return id.ToString();
    }

    private string GetNumberFormatId( int predefinedNumberFormatId, string customFormat )
    {
      // the default value for NumberFormat is General which is 0, for this we put nothing
      if( predefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat )
      {
        // 0 null value/ignored
        // other invalid values, like negatives are set to the default of 0:General
        if( Style.IsPredefinedFormatNumberId( predefinedNumberFormatId ) == false )
          return Style.DefaultGeneralPredefinedFormat.ToString();

        return predefinedNumberFormatId.ToString();
      }

      if( !string.IsNullOrEmpty( customFormat ) )
      {
        // If format exists, we return it, otherwise, a new format is created
        Dictionary<string, NumFormat> numFmtsToSave = this.Workbook.XmlStyles.NumFmtsToSave;

        NumFormat numFormat;
        if( numFmtsToSave.TryGetValue( customFormat, out numFormat ) )
          return numFormat.NumFmtId;

        // Look for new numFmtId
        int customFormatId = NumFormat.StartId + numFmtsToSave.Count;
        // The search starts at NumFormat.StartId plus the number of saved custom formats and
        // counts up past ids already taken. For example, with two saved formats using StartId and
        // StartId+2, the first try (StartId+2) is taken, so StartId+3 is used.
        string numFmtId = customFormatId.ToString();
        while( numFmtsToSave.Values.Any( fmt => fmt.NumFmtId == numFmtId ) )
        {
          customFormatId++;
          numFmtId = customFormatId.ToString();
        }

        numFmtsToSave.Add( customFormat, new NumFormat( numFmtId, customFormat ) );

        return numFmtId;
      }

      // With neither a non-General predefined id nor a custom format, General is used.
      return Style.DefaultGeneralPredefinedFormat.ToString();
    }

    /// <summary>
    /// Normal maps to "0". Any other builtin type is registered once by name with the next
    /// sequential id. Its default font, fill, borders and number format are registered too and
    /// combined into an XFormat appended to CellStyleXfsLoaded.
    /// </summary>
    private string GetXfId( BuiltinStyleType builtinType )
    {
      // 0 indicates BuiltinStyleType.Normal
      if( builtinType == BuiltinStyleType.Normal )
        return "0";

      XmlStyles xmlStyles = this.Workbook.XmlStyles;

			string builtinName = BuiltinStyles.GetStringFromBuiltinType( builtinType );

      string xfId;
      if( !xmlStyles.CellStylesToSave.TryGetValue( builtinName, out xfId ) )
      {
        xfId = xmlStyles.CellStylesToSave.Count.ToString();
        xmlStyles.CellStylesToSave.Add( builtinName, xfId );

				BuiltinStyles.BuiltinStyleInfos builtinStyleInfos = BuiltinStyles.DefaultBuiltinStyles[ builtinType ];

        string fontId = this.GetFontId( builtinStyleInfos.Font );
        string fillId = this.GetFillId( builtinStyleInfos.Fill );

        // As in GetStyleIdForWritingXml, subclasses may adjust the borders before their id is
        // taken.
        this.UpdateStyleBorders( builtinStyleInfos.Borders );

        string borderId = this.GetBorderId( builtinStyleInfos.Borders );
        string numFmtId = this.GetNumberFormatId( builtinStyleInfos.PredefinedNumberFormatId, builtinStyleInfos.CustomFormat );

        XFormat xformat = this.CreateXFormat( numFmtId, fontId, fillId, borderId, "0" );

        xmlStyles.CellStyleXfsLoaded.Add( xformat );
      }

      return xfId;
    }

    #endregion Private Members
  }
}
