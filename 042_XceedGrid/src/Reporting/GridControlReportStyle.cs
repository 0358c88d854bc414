/*
 * Extends the base report style with two nested row styles, one for a grid's fixed header rows and
 * one for its fixed footer rows. Each is kept in the inherited Properties dictionary under a
 * private key. Reading FixedHeaderRow or FixedFooterRow creates and stores an empty RowReportStyle
 * on first use. The Xml-prefixed twins return null until a style is stored, so the XML form
 * carries only row styles that exist. The RowLayout members hide the base ones and are compile
 * errors to use. KeepTogether and PageBreak are hidden from designers and pass straight through to
 * the base.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Grid.Reporting.Design;
using Xceed.Utils.Design;

namespace Xceed.Grid.Reporting
{
	public class GridControlReportStyle : GridReportStyle
	{
		public GridControlReportStyle()
		{

		}

		/// <summary>
		/// Copy constructor used by Clone. All state copying is left to the base constructor, since
		/// this class adds no instance fields of its own, only static keys.
		/// </summary>
		protected GridControlReportStyle( GridControlReportStyle gridControlReportStyle )
			: base( gridControlReportStyle )
		{
		}
		
		/// <summary>
		/// Overridden so that a clone has this type and keeps the fixed row entries that the base
		/// constructor copies.
		/// </summary>
		public override object Clone()
		{
			return new GridControlReportStyle( this );
		}

		#region FixedFooterRow Property

		/// <summary>
		/// Identity key into Properties. A fresh object instance cannot be equal to any other key,
		/// so entries from different properties never collide.
		/// </summary>
		private static readonly object FixedFooterRowPropertyKey = new object();

		[Description( "The report style of the rows contained in a GridControl's FixedFooterRows section." )]
		[Category( "Appearance" )]
		[EndUserBrowsable( false )]
		[TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[XmlIgnore]
		public RowReportStyle FixedFooterRow
		{
			// Lazily creates the row style, so callers can set nested values directly, for example
			// FixedFooterRow.BackColor, without first assigning a RowReportStyle.
			get
			{
				if( this.Properties.Contains( GridControlReportStyle.FixedFooterRowPropertyKey ) )
					return ( RowReportStyle )this.Properties[ GridControlReportStyle.FixedFooterRowPropertyKey ];

				// A side effect of this branch is that merely reading FixedFooterRow makes
				// IsFixedFooterRowDefined true from then on.
				RowReportStyle rowReportStyle = new RowReportStyle();
				this.Properties[ GridControlReportStyle.FixedFooterRowPropertyKey ] = rowReportStyle;

				return rowReportStyle;
			}
		}

		[Browsable( false )]
		public bool IsFixedFooterRowDefined
		{
			get
			{
				return ( this.Properties.Contains( GridControlReportStyle.FixedFooterRowPropertyKey ) );
			}
		}

		/// <summary>
		/// Discards the stored row style with all its nested settings. The next read of
		/// FixedFooterRow starts from a new empty style. No change event is raised.
		/// </summary>
		public void ResetFixedFooterRow()
		{
			if( this.Properties.Contains( GridControlReportStyle.FixedFooterRowPropertyKey ) )
			{
				this.Properties.Remove( GridControlReportStyle.FixedFooterRowPropertyKey );
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[XmlElement( "FixedFooterRow" )]
		public RowReportStyle XmlFixedFooterRow
		{
			get
			{
				// Checks the defined flag instead of calling FixedFooterRow right away, because
				// that getter would create and store an empty style just by being serialized.
				if( !this.IsFixedFooterRowDefined )
					return null;

				return this.FixedFooterRow;
			}
			set
			{
				// A null value means "not defined", so the entry is removed. Storing null would
				// leave Contains true and make FixedFooterRow return null.
				if( value == null )
				{
					this.ResetFixedFooterRow();
					return;
				}

				// Stores the given instance itself, so later changes made through FixedFooterRow
				// are made on the object that was passed in.
				this.Properties[ GridControlReportStyle.FixedFooterRowPropertyKey ] = value;
			}
		}

		#endregion FixedFooterRow Property

		#region FixedHeaderRow Property

		private static readonly object FixedHeaderRowPropertyKey = new object();

		[Description( "The report style of the rows contained in a GridControl's FixedHeaderRows section." )]
		[Category( "Appearance" )]
		[EndUserBrowsable( false )]
		[TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[XmlIgnore]
		public RowReportStyle FixedHeaderRow
		{
			// Same lazy-create pattern as FixedFooterRow under its own key: the first read stores
			// an empty RowReportStyle and marks the header row as defined.
			get
			{
				if( this.Properties.Contains( GridControlReportStyle.FixedHeaderRowPropertyKey ) )
					return ( RowReportStyle )this.Properties[ GridControlReportStyle.FixedHeaderRowPropertyKey ];

				RowReportStyle rowReportStyle = new RowReportStyle();
				this.Properties[ GridControlReportStyle.FixedHeaderRowPropertyKey ] = rowReportStyle;

				return rowReportStyle;
			}
		}

		[Browsable( false )]
		public bool IsFixedHeaderRowDefined
		{
			get
			{
				return ( this.Properties.Contains( GridControlReportStyle.FixedHeaderRowPropertyKey ) );
			}
		}

		public void ResetFixedHeaderRow()
		{
			if( this.Properties.Contains( GridControlReportStyle.FixedHeaderRowPropertyKey ) )
			{
				this.Properties.Remove( GridControlReportStyle.FixedHeaderRowPropertyKey );
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[XmlElement( "FixedHeaderRow" )]
		public RowReportStyle XmlFixedHeaderRow
		{
			get
			{
				// Returns null while undefined, so serializing does not create an empty header row
				// style through the FixedHeaderRow getter.
				if( !this.IsFixedHeaderRowDefined )
					return null;

				return this.FixedHeaderRow;
			}
			set
			{
				// A null value removes the entry rather than storing null, which keeps the cast in
				// FixedHeaderRow from returning null.
				if( value == null )
				{
					this.ResetFixedHeaderRow();
					return;
				}

				this.Properties[ GridControlReportStyle.FixedHeaderRowPropertyKey ] = value;
			}
		}

		#endregion FixedHeaderRow Property

		#region RowLayout Property

		[XmlIgnore]
		[Description( "Indicates how rows which surpass the available page width are printed." )]
		[Category( "Appearance" )]
		[Obsolete( "The RowLayout property is obsolete and has been replaced by the ReportSettings.ColumnLayout property.", true )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public new RowLayout RowLayout
		{
			get
			{
				// Always reports PageSpanning, and the setter ignores its value. The error-level
				// Obsolete attribute makes any compiled reference to this property fail.
				return Xceed.Grid.Reporting.RowLayout.PageSpanning;
			}
			set
			{
			}
		}

		[Obsolete( "The IsRowLayoutDefined property is obsolete and has been replaced by the ReportSettings.IsColumnLayoutDefined property.", true )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public new bool IsRowLayoutDefined
		{
			get
			{
				return false;
			}
		}

		[Obsolete( "The ResetRowLayout method is obsolete and has been replaced by the ReportSettings.ResetColumnLayout method.", true )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public new void ResetRowLayout()
		{
		}

		[Obsolete( "The ShouldSerializeRowLayout property is obsolete and has been replaced by the ReportSettings.ShouldSerializeColumnLayout property.", true )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public new bool ShouldSerializeRowLayout()
		{
			return false;
		}

		[Description( "Raised when the value of the RowLayout property is changed" )]
		[Category( "Property Changed" )]
		[Obsolete( "The RowLayoutChanged event is obsolete." )]
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public new event EventHandler RowLayoutChanged;

		[Obsolete( "The OnRowLayoutChanged method is obsolete.", true )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected virtual new void OnRowLayoutChanged( EventArgs e )
		{
			// Reads the hiding event's delegate without invoking it.
			EventHandler handler = this.RowLayoutChanged;
		}

		#endregion RowLayout Property

		#region KeepTogether Property

		/// <summary>
		/// Forwards unchanged to the base member. The new declaration only adds attributes that
		/// hide the property from the property browser and IntelliSense, and from designer code
		/// generation.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public new bool KeepTogether
		{
			get
			{
				return base.KeepTogether;
			}
			set
			{
				base.KeepTogether = value;
			}
		}

		#endregion KeepTogether Property

		#region PageBreak Property

		/// <summary>
		/// Pass-through to the base PageBreak, redeclared only to carry the same hiding attributes
		/// as KeepTogether.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public new PageBreak PageBreak
		{
			get
			{
				return base.PageBreak;
			}
			set
			{
				base.PageBreak = value;
			}
		}

		#endregion PageBreak Property
	}
}
