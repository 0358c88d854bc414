/*
 * Holds a workbook's cell formats, fonts and number formats, with number formats keyed by string.
 * Cell formats go into a HashSetList, so an equal format added twice is stored once. MergeStyles
 * fills the default fields of one style from another.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
	internal class Styles
	{
		internal Styles( )
		{
			m_cellXfs = new HashSetList<XFormat>( );
			m_numFmts = new Dictionary<string, NumFormat>( );
			m_fonts = new List<Font>( );
		}

		HashSetList<XFormat> m_cellXfs;
		internal HashSetList<XFormat> CellXfs
		{
			get
			{
				return m_cellXfs;
			}
		}

		List<Font> m_fonts;
		internal List<Font> Fonts
		{
			get
			{
				return m_fonts;
			}
		}

		Dictionary<string, NumFormat> m_numFmts;
		internal Dictionary<string, NumFormat> NumFmts
		{
			get
			{
				return m_numFmts;
			}
		}

		/// <summary>
		/// Changes and returns originalStyle. The custom format is copied before the predefined id
		/// is checked, and that check also needs an empty custom format. So when newStyle has a
		/// custom format only that is taken, while an empty one lets the predefined id through as
		/// well.
		/// </summary>
		internal static Style MergeStyles( Style originalStyle, Style newStyle )
		{
			if( originalStyle.CustomFormat == string.Empty && originalStyle.PredefinedNumberFormatId == Style.DefaultGeneralPredefinedFormat )
				originalStyle.CustomFormat = newStyle.CustomFormat;
			if( originalStyle.Alignment.Equals( Style.DefaultAlignment ) )
				originalStyle.Alignment = newStyle.Alignment;
			if( originalStyle.PredefinedNumberFormatId == Style.DefaultGeneralPredefinedFormat && originalStyle.CustomFormat == string.Empty )
				originalStyle.PredefinedNumberFormatId = newStyle.PredefinedNumberFormatId;
			if( originalStyle.Font.Equals( Style.DefaultFont ) )
				originalStyle.Font = newStyle.Font;
			return originalStyle;
		}
	}
}
