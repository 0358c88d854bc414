/*
 * Exposes the grid's appearance and behavior settings as designer-visible properties. Each has a
 * Default value, a Reset method, a ShouldSerialize check and a Changed event. Most properties hand
 * reading, writing, resetting and the serialization check straight to m_rootGrid, so their state
 * lives in the root grid and this control acts as a front for it. BorderStyle and
 * OverflowErrorText are the exceptions: they keep an explicit value in the control's own keyed
 * property store, fall back to their Default when no entry exists, and repaint and raise their
 * Changed events from here. Changed-event handlers are kept in the Events list under per-property
 * keys and fired through the base class's RaiseEvent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Xceed.Editors;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using Xceed.UI;


namespace Xceed.Grid
{
	public partial class GridControl : ThemedControl, ISupportInitialize, ICellEditor, ICloneable
	{
		#region Public Properties

		#region BackgroundImageStyle Property

		/// <summary>
		/// The style of the grid's background image.
		/// </summary>
		[ApplyToDesigner( true )]
		[AmbientValue( ImageStyle.NotSet )]
		[Localizable( true )]
		[Category( "Appearance" )]
		[Description( "The style of the grid's background image." )]
		public ImageStyle BackgroundImageStyle
		{
			// The value is read from the root grid on every access; this control keeps no copy of
			// its own.
			get
			{
				return m_rootGrid.BackgroundImageStyle;
			}

			set
			{
				// This setter neither compares against the old value nor raises
				// BackgroundImageStyleChanged itself; it only assigns through to the root grid.
				m_rootGrid.BackgroundImageStyle = value;
			}
		}

		/// <summary>
		/// Baseline style used when none has been set; being virtual, it lets a derived control
		/// return another style.
		/// </summary>
		protected internal virtual ImageStyle DefaultBackgroundImageStyle
		{
			get
			{
				return ImageStyle.Align;
			}
		}

		/// <summary>
		/// Windows Forms designers find ResetX methods by name and use them for the property grid's
		/// Reset command; this one defers entirely to the root grid.
		/// </summary>
		public void ResetBackgroundImageStyle()
		{
			m_rootGrid.ResetBackgroundImageStyle();
		}

		/// <summary>
		/// Designers also find ShouldSerializeX by name to decide whether the value is written to
		/// designer code; the answer here comes from the root grid.
		/// </summary>
		private bool ShouldSerializeBackgroundImageStyle()
		{
			return m_rootGrid.ShouldSerializeBackgroundImageStyle();
		}

		[Description( "Raised when the value of the BackgroundImageStyle property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler BackgroundImageStyleChanged
		{
			// Handlers go into the component's Events list under a per-property key rather than
			// into a delegate field, so an event with no subscribers needs no field of its own.
			add
			{
				this.Events.AddHandler( BackgroundImageStyleChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( BackgroundImageStyleChangedEventKey, value );
			}
		}

		/// <summary>
		/// Being protected internal, it can be called from elsewhere in the assembly as well as
		/// from subclasses. It passes RaiseEvent the same key that add and remove use, so the
		/// handlers registered above are the ones invoked.
		/// </summary>
		protected internal virtual void OnBackgroundImageStyleChanged( EventArgs e )
		{
			base.RaiseEvent( BackgroundImageStyleChangedEventKey, e );
		}

		#endregion BackgroundImageStyle Property

		#region BorderStyle Property

		/// <summary>
		/// The style of the grid's border.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The style of the grid's border." )]
		public BorderStyle BorderStyle
		{
			get
			{
				// The null check treats a missing entry as unset. An unset border style therefore
				// reads as DefaultBorderStyle, which is Fixed3D unless a subclass overrides it.
				object borderStyle = this.GetPropertyValue( BorderStylePropertyKey );
				if( borderStyle != null )
					return (BorderStyle)borderStyle;
				return this.DefaultBorderStyle;
			}

			set
			{
				// The boxed enum is compared with the stored entry. When nothing is stored, the
				// comparison is against null and fails. For example, assigning Fixed3D to a fresh
				// grid still stores it, makes ShouldSerializeBorderStyle return true, and raises
				// BorderStyleChanged, even though the visible style does not change.
				if( value.Equals( this.GetPropertyValue( BorderStylePropertyKey ) ) == true )
					return;

				// Writing into Properties is what makes the value explicit;
				// ShouldSerializeBorderStyle and ResetBorderStyle both key off the presence of
				// this entry.
				this.Properties[ BorderStylePropertyKey ] = value;

				// The paint manager's border width is set before UpdateRectangles runs, so any
				// layout derived from that width sees the new value. For example, switching to
				// FixedSingle sets the width to 1 first.
				this.SetPaintManagerBorders( value );

				this.UpdateRectangles();
				// The event fires last, after the stored value, border width and rectangles are
				// all updated, so handlers observe a consistent grid.
				this.OnBorderStyleChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Fixed3D is mapped by SetPaintManagerBorders to a border width of 2.
		/// </summary>
		protected internal virtual BorderStyle DefaultBorderStyle
		{
			get
			{
				return BorderStyle.Fixed3D;
			}
		}

		public void ResetBorderStyle()
		{
			// Acts only when an explicit value is stored. Resetting an unset border style changes
			// nothing, recomputes nothing and raises no event.
			if( this.IsPropertyDefined( BorderStylePropertyKey ) == true )
			{
				this.RemovePropertyValue( BorderStylePropertyKey );

				// After the entry is removed, BorderStyle yields the default. The paint manager
				// therefore gets the default's width, 2 for Fixed3D, and the event still fires
				// even if the removed value equalled the default.
				this.SetPaintManagerBorders( this.BorderStyle );

				this.UpdateRectangles();
				this.OnBorderStyleChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Translates a border style into the paint manager's GridBorderWidth. While m_paintManager
		/// is null nothing is recorded, so the width only changes on a later call made once a paint
		/// manager exists.
		/// </summary>
		private void SetPaintManagerBorders( BorderStyle borderStyle )
		{
			if( m_paintManager != null )
			{
				// Initialize the PaintManager border width
				switch( borderStyle )
				{
					case BorderStyle.Fixed3D:
						m_paintManager.GridBorderWidth = 2;
						break;
					case BorderStyle.FixedSingle:
						m_paintManager.GridBorderWidth = 1;
						break;
					// Every value other than Fixed3D and FixedSingle, None included, gives a width
					// of 0.
					default: //BorderStyle.None
						m_paintManager.GridBorderWidth = 0;
						break;
				}
			}
		}

		/// <summary>
		/// True exactly while an explicit entry is stored, so a value equal to the default is still
		/// serialized if it was assigned rather than left unset.
		/// </summary>
		private bool ShouldSerializeBorderStyle()
		{
			return this.IsPropertyDefined( BorderStylePropertyKey );
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the BorderStyle property is changed." )]
		public event EventHandler BorderStyleChanged
		{
			add
			{
				this.Events.AddHandler( BorderStyleChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( BorderStyleChangedEventKey, value );
			}
		}

		/// <summary>
		/// Only protected, unlike the protected internal On...Changed methods elsewhere here. From
		/// outside a subclass, BorderStyleChanged is raised by the BorderStyle setter and
		/// ResetBorderStyle.
		/// </summary>
		protected virtual void OnBorderStyleChanged( EventArgs e )
		{
			base.RaiseEvent( BorderStyleChangedEventKey, e );
		}

		#endregion BorderStyle Property

		#region GridLineColor Property

		/// <summary>
		/// The color of the gridlines.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The color of the gridlines." )]
		public Color GridLineColor
		{
			get
			{
				// Like the other root-grid-backed properties, both get and set pass straight
				// through; validation and change notification are not handled in this control.
				return m_rootGrid.GridLineColor;
			}

			set
			{
				m_rootGrid.GridLineColor = value;
			}
		}

		protected internal virtual Color DefaultGridLineColor
		{
			get
			{
				return Color.Gray;
			}
		}

		public void ResetGridLineColor()
		{
			m_rootGrid.ResetGridLineColor();
		}

		private bool ShouldSerializeGridLineColor()
		{
			return m_rootGrid.ShouldSerializeGridLineColor();
		}

		[Description( "Raised when the value of the GridLineColor property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler GridLineColorChanged
		{
			add
			{
				this.Events.AddHandler( GridLineColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( GridLineColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnGridLineColorChanged( EventArgs e )
		{
			base.RaiseEvent( GridLineColorChangedEventKey, e );
		}
		#endregion

		#region ShowTreeLines Property

		/// <summary>
		/// Indicates if the tree lines that link detail grids to their parent grid should be visible.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "Indicates if the tree lines that link detail grids to their parent grid should be visible.." )]
		public bool ShowTreeLines
		{
			get
			{
				return m_rootGrid.ShowTreeLines;
			}

			set
			{
				m_rootGrid.ShowTreeLines = value;
			}
		}

		protected internal virtual bool DefaultShowTreeLines
		{
			get
			{
				return true;
			}
		}

		public void ResetShowTreeLines()
		{
			m_rootGrid.ResetShowTreeLines();
		}

		private bool ShouldSerializeShowTreeLines()
		{
			return m_rootGrid.ShouldSerializeShowTreeLines();
		}

		[Description( "Raised when the value of the ShowTreeLines property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler ShowTreeLinesChanged
		{
			add
			{
				this.Events.AddHandler( ShowTreeLinesChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( ShowTreeLinesChangedEventKey, value );
			}
		}

		protected internal virtual void OnShowTreeLinesChanged( EventArgs e )
		{
			base.RaiseEvent( ShowTreeLinesChangedEventKey, e );
		}

		#endregion ShowTreeLines Property

		#region TreeLineColor Property

		/// <summary>
		/// The color of the treelines.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The color of the treelines." )]
		public Color TreeLineColor
		{
			get
			{
				return m_rootGrid.TreeLineColor;
			}

			set
			{
				m_rootGrid.TreeLineColor = value;
			}
		}

		protected internal virtual Color DefaultTreeLineColor
		{
			get
			{
				return Color.Gray;
			}
		}

		public void ResetTreeLineColor()
		{
			m_rootGrid.ResetTreeLineColor();
		}

		/// <summary>
		/// Declared internal rather than private, so other types in the assembly can ask whether
		/// the tree line color would be serialized.
		/// </summary>
		internal bool ShouldSerializeTreeLineColor()
		{
			return m_rootGrid.ShouldSerializeTreeLineColor();
		}

		[Description( "Raised when the value of the TreeLineColor property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler TreeLineColorChanged
		{
			add
			{
				this.Events.AddHandler( TreeLineColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( TreeLineColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnTreeLineColorChanged( EventArgs e )
		{
			base.RaiseEvent( TreeLineColorChangedEventKey, e );
		}
		#endregion

		#region TreeLinePen Property

		/// <summary>
		/// Represents the Pen object used to paint the TreeLine between rows and sub-grids.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public Pen TreeLinePen
		{
			// Read-only and hidden from both the property grid and designer serialization, so the
			// pen is reachable only from code; it is whatever object the root grid holds.
			get
			{
				return m_rootGrid.TreeLinePen;
			}
		}
		#endregion

		#region GridLineBackColor Property

		/// <summary>
		/// The background color of the gridlines in the case where the gridline style is not solid.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The background color of the gridlines in the case where the gridline style is not solid." )]
		public Color GridLineBackColor
		{
			get
			{
				return m_rootGrid.GridLineBackColor;
			}

			set
			{
				m_rootGrid.GridLineBackColor = value;
			}
		}

		/// <summary>
		/// Per the summary, this color matters only when GridLineStyle is not solid.
		/// DefaultGridLineStyle returns Solid, so it has no effect until the style is changed.
		/// </summary>
		protected internal virtual Color DefaultGridLineBackColor
		{
			get
			{
				return Color.LightGray;
			}
		}

		public void ResetGridLineBackColor()
		{
			m_rootGrid.ResetGridLineBackColor();
		}

		private bool ShouldSerializeGridLineBackColor()
		{
			return m_rootGrid.ShouldSerializeGridLineBackColor();
		}

		[Description( "Raised when the value of the GridLineBackColor property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler GridLineBackColorChanged
		{
			add
			{
				this.Events.AddHandler( GridLineBackColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( GridLineBackColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnGridLineBackColorChanged( EventArgs e )
		{
			base.RaiseEvent( GridLineBackColorChangedEventKey, e );
		}
		#endregion

		#region GridLineStyle Property

		/// <summary>
		/// The style of the gridlines.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The style of the gridlines." )]
		public System.Drawing.Drawing2D.DashStyle GridLineStyle
		{
			get
			{
				return m_rootGrid.GridLineStyle;
			}

			set
			{
				m_rootGrid.GridLineStyle = value;
			}
		}

		/// <summary>
		/// Solid is the baseline. Any other DashStyle, such as Dash, is when GridLineBackColor
		/// comes into play according to its summary.
		/// </summary>
		protected internal virtual System.Drawing.Drawing2D.DashStyle DefaultGridLineStyle
		{
			get
			{
				return System.Drawing.Drawing2D.DashStyle.Solid;
			}
		}

		public void ResetGridLineStyle()
		{
			m_rootGrid.ResetGridLineStyle();
		}

		private bool ShouldSerializeGridLineStyle()
		{
			return m_rootGrid.ShouldSerializeGridLineStyle();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the GridLineStyle property is changed." )]
		public event EventHandler GridLineStyleChanged
		{
			add
			{
				this.Events.AddHandler( GridLineStyleChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( GridLineStyleChangedEventKey, value );
			}
		}

		protected internal virtual void OnGridLineStyleChanged( EventArgs e )
		{
			base.RaiseEvent( GridLineStyleChangedEventKey, e );
		}
		#endregion

		#region ErrorBlinkStyle Property

		/// <summary>
		/// The blink style of the error icon (on the row selector) and the background of cells and rows when an error occurs in the grid.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The blink style of the error icon (on the row selector) and the background of cells and rows when an error occurs in the grid." )]
		public ErrorBlinkStyle ErrorBlinkStyle
		{
			get
			{
				return m_rootGrid.ErrorBlinkStyle;
			}

			set
			{
				m_rootGrid.ErrorBlinkStyle = value;
			}
		}

		protected internal virtual ErrorBlinkStyle DefaultErrorBlinkStyle
		{
			get
			{
				return ErrorBlinkStyle.BlinkIfDifferentError;
			}
		}

		public void ResetErrorBlinkStyle()
		{
			m_rootGrid.ResetErrorBlinkStyle();
		}

		private bool ShouldSerializeErrorBlinkStyle()
		{
			return m_rootGrid.ShouldSerializeErrorBlinkStyle();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ErrorBlinkStyle property is changed." )]
		public event EventHandler ErrorBlinkStyleChanged
		{
			add
			{
				this.Events.AddHandler( ErrorBlinkStyleChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( ErrorBlinkStyleChangedEventKey, value );
			}
		}

		protected internal virtual void OnErrorBlinkStyleChanged( EventArgs e )
		{
			base.RaiseEvent( ErrorBlinkStyleChangedEventKey, e );
		}

		#endregion

		#region ErrorBlinkRate Property

		/// <summary>
		/// The blink rate of the error icon (on the row selector and the background of cells and rows when an error occurs in the grid.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The blink rate of the error icon (on the row selector and the background of cells and rows when an error occurs in the grid." )]
		public int ErrorBlinkRate
		{
			get
			{
				return m_rootGrid.ErrorBlinkRate;
			}

			set
			{
				// Any int is forwarded as is; no range check is made on this side.
				m_rootGrid.ErrorBlinkRate = value;
			}
		}

		protected internal virtual int DefaultErrorBlinkRate
		{
			get
			{
				return 250;
			}
		}

		public void ResetErrorBlinkRate()
		{
			m_rootGrid.ResetErrorBlinkRate();
		}

		private bool ShouldSerializeErrorBlinkRate()
		{
			return m_rootGrid.ShouldSerializeErrorBlinkRate();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ErrorBlinkRate property is changed." )]
		public event EventHandler ErrorBlinkRateChanged
		{
			add
			{
				this.Events.AddHandler( ErrorBlinkRateChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( ErrorBlinkRateChangedEventKey, value );
			}
		}

		protected internal virtual void OnErrorBlinkRateChanged( EventArgs e )
		{
			base.RaiseEvent( ErrorBlinkRateChangedEventKey, e );
		}
		#endregion

		#region ErrorBehaviors Property

		/// <summary>
		/// The behaviors the grid will exhibit if an error occurs.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Behavior" )]
		[Description( "The behavior the grid will exhibit if an error occurs." )]
		public ErrorBehaviors ErrorBehaviors
		{
			get
			{
				return m_rootGrid.ErrorBehaviors;
			}

			set
			{
				m_rootGrid.ErrorBehaviors = value;
			}
		}

		protected internal virtual ErrorBehaviors DefaultErrorBehaviors
		{
			get
			{
				// Flags combined with bitwise OR: the default enables six behaviors, three on the
				// row selector (blink, icon, tooltip) and three on cells (blink, color, tooltip).
				// A caller can drop one from the current set with a bitwise AND of its complement.
				return ErrorBehaviors.RowSelectorBlink | ErrorBehaviors.RowSelectorIcon | ErrorBehaviors.RowSelectorToolTip | ErrorBehaviors.CellBlink | ErrorBehaviors.CellColor | ErrorBehaviors.CellToolTip;
			}
		}

		public void ResetErrorBehaviors()
		{
			m_rootGrid.ResetErrorBehaviors();
		}

		private bool ShouldSerializeErrorBehaviors()
		{
			return m_rootGrid.ShouldSerializeErrorBehaviors();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ErrorBehaviors property is changed." )]
		public event EventHandler ErrorBehaviorsChanged
		{
			add
			{
				this.Events.AddHandler( ErrorBehaviorsChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( ErrorBehaviorsChangedEventKey, value );
			}
		}

		protected internal virtual void OnErrorBehaviorsChanged( EventArgs e )
		{
			base.RaiseEvent( ErrorBehaviorsChangedEventKey, e );
		}

		#endregion

		#region ErrorIcon Property

		/// <summary>
		/// The error icon displayed on the row selector when an error occurs in the grid.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The error icon displayed on the row selector when an error occurs in the grid." )]
		public Icon ErrorIcon
		{
			get
			{
				return m_rootGrid.ErrorIcon;
			}

			set
			{
				m_rootGrid.ErrorIcon = value;
			}
		}

		protected internal virtual Icon DefaultErrorIcon
		{
			get
			{
				// Loaded lazily and cached in m_defaultErrorIcon; once an icon has been created,
				// later reads return the cached object without touching the resource again.
				if( m_defaultErrorIcon == null )
				{
					// GetManifestResourceStream returns null when the named resource is absent. In
					// that case no icon is made, the getter returns null, and the next read tries
					// the lookup again.
					using( Stream iconStream = GridControl.GridControlType.Assembly.GetManifestResourceStream( "Xceed.Grid.Bitmaps.Error.ico" ) )
					{
						// The icon is built at the system's small icon size while the stream is
						// still open; the using block disposes the stream afterwards.
						if( iconStream != null )
							m_defaultErrorIcon = new Icon( iconStream, SystemInformation.SmallIconSize );
					}
				}

				return m_defaultErrorIcon;
			}
		}

		public void ResetErrorIcon()
		{
			m_rootGrid.ResetErrorIcon();
		}

		private bool ShouldSerializeErrorIcon()
		{
			return m_rootGrid.ShouldSerializeErrorIcon();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ErrorIcon property is changed." )]
		public event EventHandler ErrorIconChanged
		{
			add
			{
				this.Events.AddHandler( ErrorIconChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( ErrorIconChangedEventKey, value );
			}
		}

		protected internal virtual void OnErrorIconChanged( EventArgs e )
		{
			base.RaiseEvent( ErrorIconChangedEventKey, e );
		}
		#endregion

		#region ErrorBackColor Property

		/// <summary>
		/// The background color that is used when an error occurs in the grid.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The background color that is used when an error occurs in the grid." )]
		public Color ErrorBackColor
		{
			get
			{
				return m_rootGrid.ErrorBackColor;
			}

			set
			{
				m_rootGrid.ErrorBackColor = value;
			}
		}

		protected internal virtual Color DefaultErrorBackColor
		{
			get
			{
				return Color.Red;
			}
		}

		public void ResetErrorBackColor()
		{
			m_rootGrid.ResetErrorBackColor();
		}

		private bool ShouldSerializeErrorBackColor()
		{
			return m_rootGrid.ShouldSerializeErrorBackColor();
		}

		[Description( "Raised when the value of the ErrorBackColor property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler ErrorBackColorChanged
		{
			add
			{
				this.Events.AddHandler( ErrorBackColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( ErrorBackColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnErrorBackColorChanged( EventArgs e )
		{
			base.RaiseEvent( ErrorBackColorChangedEventKey, e );
		}

		#endregion

		#region ErrorForeColor Property

		/// <summary>
		/// The foreground color that is used when an error occurs in the grid.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The foreground color that is used when an error occurs in the grid." )]
		public Color ErrorForeColor
		{
			get
			{
				return m_rootGrid.ErrorForeColor;
			}

			set
			{
				m_rootGrid.ErrorForeColor = value;
			}
		}

		protected internal virtual Color DefaultErrorForeColor
		{
			get
			{
				return Color.White;
			}
		}

		public void ResetErrorForeColor()
		{
			m_rootGrid.ResetErrorForeColor();
		}

		private bool ShouldSerializeErrorForeColor()
		{
			return m_rootGrid.ShouldSerializeErrorForeColor();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ErrorForeColor property is changed." )]
		public event EventHandler ErrorForeColorChanged
		{
			add
			{
				this.Events.AddHandler( ErrorForeColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( ErrorForeColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnErrorForeColorChanged( EventArgs e )
		{
			base.RaiseEvent( ErrorForeColorChangedEventKey, e );
		}

		#endregion

		#region OverflowErrorText Property

		/// <summary>
		/// The string that is displayed by the GroupManagerRow, SummaryRow, and/or SummaryCell
		/// when the result of a statistical function exceeds the capacity of its datatype.
		/// </summary>
		[Category( "Appearance" )]
		[Localizable( true )]
		[MergableProperty( true )]
		[Description( "The string that is displayed by the GroupManagerRow, SummaryRow, and/or SummaryCell when the result of a statistical function exceeds the capacity of its datatype." )]
		public string OverflowErrorText
		{
			get
			{
				object overflowErrorText = this.GetPropertyValue( OverflowErrorTextPropertyKey );
				if( overflowErrorText != null )
					return (string)overflowErrorText;

				// An unset text, or one removed by ResetOverflowErrorText, reads as
				// DefaultOverflowErrorText.
				return this.DefaultOverflowErrorText;
			}

			set
			{
				// Null is never stored. Assigning null behaves like ResetOverflowErrorText, so the
				// getter goes back to the default text and, if a text had been stored, repaints
				// and raises the event.
				if( value == null )
				{
					this.ResetOverflowErrorText();
					return;
				}

				// value is non-null here, so Equals can be called on it. A first assignment
				// compares against null, because nothing is stored, and proceeds even when the
				// text equals "(Overflow)", which makes the property serializable.
				if( value.Equals( this.GetPropertyValue( OverflowErrorTextPropertyKey ) ) == true )
					return;

				this.Properties[ OverflowErrorTextPropertyKey ] = value;

				// Unlike BorderStyle, only a repaint is requested here; UpdateRectangles is not
				// called.
				this.Invalidate();
				this.OnOverflowErrorTextChanged( EventArgs.Empty );
			}
		}

		protected internal virtual string DefaultOverflowErrorText
		{
			get
			{
				return "(Overflow)";
			}
		}

		public void ResetOverflowErrorText()
		{
			// Does nothing when no text was stored, so resetting an unset property causes no
			// repaint and no event.
			if( this.IsPropertyDefined( OverflowErrorTextPropertyKey ) == true )
			{
				this.RemovePropertyValue( OverflowErrorTextPropertyKey );

				this.Invalidate();
				this.OnOverflowErrorTextChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeOverflowErrorText()
		{
			return this.IsPropertyDefined( OverflowErrorTextPropertyKey );
		}

		[Description( "Raised when the value of the OverflowErrorText property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler OverflowErrorTextChanged
		{
			add
			{
				this.Events.AddHandler( OverflowErrorTextChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( OverflowErrorTextChangedEventKey, value );
			}
		}

		protected internal virtual void OnOverflowErrorTextChanged( EventArgs e )
		{
			base.RaiseEvent( OverflowErrorTextChangedEventKey, e );
		}

		#endregion

		#region ShowFocusRectangle Property

		/// <summary>
		/// Indicates if the focus rectangle should be displayed around the CurrentRow and/or CurrentCell.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "Indicates if the focus rectangle should be displayed around the CurrentRow and/or CurrentCell." )]
		public bool ShowFocusRectangle
		{
			get
			{
				return m_rootGrid.ShowFocusRectangle;
			}

			set
			{
				m_rootGrid.ShowFocusRectangle = value;
			}
		}

		protected internal virtual bool DefaultShowFocusRectangle
		{
			get
			{
				return true;
			}
		}

		public void ResetShowFocusRectangle()
		{
			m_rootGrid.ResetShowFocusRectangle();
		}

		private bool ShouldSerializeShowFocusRectangle()
		{
			return m_rootGrid.ShouldSerializeShowFocusRectangle();
		}

		[Description( "Raised when the value of the ShowFocusRectangle property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler ShowFocusRectangleChanged
		{
			add
			{
				this.Events.AddHandler( ShowFocusRectangleChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( ShowFocusRectangleChangedEventKey, value );
			}
		}

		protected internal virtual void OnShowFocusRectangleChanged( EventArgs e )
		{
			base.RaiseEvent( ShowFocusRectangleChangedEventKey, e );
		}

		#endregion

		#region SelectionBackColor Property

		/// <summary>
		/// The selection background color of the grid.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The selection background color of the grid." )]
		public Color SelectionBackColor
		{
			get
			{
				return m_rootGrid.SelectionBackColor;
			}

			set
			{
				m_rootGrid.SelectionBackColor = value;
			}
		}

		protected internal virtual Color DefaultSelectionBackColor
		{
			get
			{
				// Drawn from SystemColors, so the default follows the user's Windows color scheme
				// rather than a fixed color; the inactive selection defaults below do the same.
				return SystemColors.Highlight;
			}
		}

		public void ResetSelectionBackColor()
		{
			m_rootGrid.ResetSelectionBackColor();
		}

		private bool ShouldSerializeSelectionBackColor()
		{
			return m_rootGrid.ShouldSerializeSelectionBackColor();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the SelectionBackColor property is changed." )]
		public event EventHandler SelectionBackColorChanged
		{
			add
			{
				this.Events.AddHandler( SelectionBackColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( SelectionBackColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnSelectionBackColorChanged( EventArgs e )
		{
			base.RaiseEvent( SelectionBackColorChangedEventKey, e );
		}

		#endregion

		#region SelectionForeColor Property

		/// <summary>
		/// The selection foreground color of the grid.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The selection foreground color of the grid." )]
		public Color SelectionForeColor
		{
			get
			{
				return m_rootGrid.SelectionForeColor;
			}

			set
			{
				m_rootGrid.SelectionForeColor = value;
			}
		}

		protected internal virtual Color DefaultSelectionForeColor
		{
			get
			{
				//It forces the color to black if the theme renders with the Vista visual style and OverrideUIStyle = false
				if( this.Theme != null && this.Theme.GetIsThemeVisualRenderOnVista() && OverrideUIStyle == false )
				{
					return Color.Black;
				}

				// Reached when Theme is null, when the theme does not report the Vista visual
				// render, or when OverrideUIStyle is true. The default is recomputed on every read
				// rather than cached, so a change of theme or of OverrideUIStyle alters it on the
				// next read.
				return SystemColors.HighlightText;
			}
		}

		public void ResetSelectionForeColor()
		{
			m_rootGrid.ResetSelectionForeColor();
		}

		private bool ShouldSerializeSelectionForeColor()
		{
			return m_rootGrid.ShouldSerializeSelectionForeColor();
		}

		[Description( "Raised when the value of the SelectionForeColor property is changed." )]
		[Category( "Property Changed" )]
		public event EventHandler SelectionForeColorChanged
		{
			add
			{
				this.Events.AddHandler( SelectionForeColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( SelectionForeColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnSelectionForeColorChanged( EventArgs e )
		{
			base.RaiseEvent( SelectionForeColorChangedEventKey, e );
		}

		#endregion

		#region InactiveSelectionBackColor Property

		/// <summary>
		/// The inactive selection background color of the grid.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The inactive selection background color of the grid." )]
		public Color InactiveSelectionBackColor
		{
			get
			{
				return m_rootGrid.InactiveSelectionBackColor;
			}

			set
			{
				m_rootGrid.InactiveSelectionBackColor = value;
			}
		}

		protected internal virtual Color DefaultInactiveSelectionBackColor
		{
			get
			{
				return SystemColors.InactiveCaption;
			}
		}

		public void ResetInactiveSelectionBackColor()
		{
			m_rootGrid.ResetInactiveSelectionBackColor();
		}

		private bool ShouldSerializeInactiveSelectionBackColor()
		{
			return m_rootGrid.ShouldSerializeInactiveSelectionBackColor();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the InactiveSelectionBackColor property is changed." )]
		public event EventHandler InactiveSelectionBackColorChanged
		{
			add
			{
				this.Events.AddHandler( InactiveSelectionBackColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( InactiveSelectionBackColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnInactiveSelectionBackColorChanged( EventArgs e )
		{
			base.RaiseEvent( InactiveSelectionBackColorChangedEventKey, e );
		}

		#endregion

		#region InactiveSelectionForeColor Property

		/// <summary>
		/// The inactive selection foreground color of the grid.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The inactive selection foreground color of the grid." )]
		public Color InactiveSelectionForeColor
		{
			get
			{
				return m_rootGrid.InactiveSelectionForeColor;
			}

			set
			{
				m_rootGrid.InactiveSelectionForeColor = value;
			}
		}

		protected internal virtual Color DefaultInactiveSelectionForeColor
		{
			get
			{
				return SystemColors.InactiveCaptionText;
			}
		}

		public void ResetInactiveSelectionForeColor()
		{
			m_rootGrid.ResetInactiveSelectionForeColor();
		}

		private bool ShouldSerializeInactiveSelectionForeColor()
		{
			return m_rootGrid.ShouldSerializeInactiveSelectionForeColor();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the InactiveSelectionForeColor property is changed." )]
		public event EventHandler InactiveSelectionForeColorChanged
		{
			add
			{
				this.Events.AddHandler( InactiveSelectionForeColorChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( InactiveSelectionForeColorChangedEventKey, value );
			}
		}

		protected internal virtual void OnInactiveSelectionForeColorChanged( EventArgs e )
		{
			base.RaiseEvent( InactiveSelectionForeColorChangedEventKey, e );
		}

		#endregion

		#region SelectionMode Property

		/// <summary>
		/// The selection mode of the grid.
		/// </summary>
		[Category( "Behavior" )]
		[Description( "The selection mode of the grid." )]
		public SelectionMode SelectionMode
		{
			get
			{
				return m_rootGrid.SelectionMode;
			}

			set
			{
				m_rootGrid.SelectionMode = value;
			}
		}

		protected internal virtual SelectionMode DefaultSelectionMode
		{
			get
			{
				return SelectionMode.MultiExtended;
			}
		}

		public void ResetSelectionMode()
		{
			m_rootGrid.ResetSelectionMode();
		}

		private bool ShouldSerializeSelectionMode()
		{
			return m_rootGrid.ShouldSerializeSelectionMode();
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the SelectionMode property is changed." )]
		public event EventHandler SelectionModeChanged
		{
			add
			{
				this.Events.AddHandler( SelectionModeChangedEventKey, value );
			}

			remove
			{
				this.Events.RemoveHandler( SelectionModeChangedEventKey, value );
			}
		}

		protected internal virtual void OnSelectionModeChanged( EventArgs e )
		{
			base.RaiseEvent( SelectionModeChangedEventKey, e );
		}

		#endregion SelectionMode Property

		#region UIVirtualizationMode Property

		/// <summary>
		/// The virtualization mode of the grid.
		/// </summary>
		[Category( "Behavior" )]
		[Description( "The virtualization mode of the grid." )]
		public UIVirtualizationMode UIVirtualizationMode
		{
			get
			{
				return m_rootGrid.UIVirtualizationMode;
			}

			set
			{
				m_rootGrid.UIVirtualizationMode = value;
			}
		}

		/// <summary>
		/// Unlike every other Default property in this file, this one is not virtual. It depends on
		/// AllowCellsVirtualization: false gives None, otherwise Cells.
		/// </summary>
		protected internal UIVirtualizationMode DefaultUIVirtualizationMode
		{
			get
			{
				// Evaluated on each read, so toggling AllowCellsVirtualization changes the default
				// the next time it is requested.
				if( this.AllowCellsVirtualization == false )
					return UIVirtualizationMode.None;

				return UIVirtualizationMode.Cells;
			}
		}

		public void ResetUIVirtualizationMode()
		{
			m_rootGrid.ResetUIVirtualizationMode();
		}

		private bool ShouldSerializeUIVirtualizationMode()
		{
			return m_rootGrid.ShouldSerializeUIVirtualizationMode();
		}

		#endregion

		#endregion //Public Properties
	}
}
