using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Grid
{
	public partial class GridControl : ThemedControl, ISupportInitialize, ICellEditor, System.ICloneable
	{
		#region BackgroundImageStyle PROPERTY

		/// <summary>
		/// The style of the grid's background image.
		/// </summary>
		[ApplyToDesigner( true )]
		[AmbientValue( ImageStyle.Invalid )]
		[Category( "Appearance" )]
		[Description( "The style of the grid's background image." )]
		[Localizable( true )]
		public ImageStyle BackgroundImageStyle
		{
			get
			{
				return m_rootGrid.BackgroundImageStyle;
			}
			set
			{
				m_rootGrid.BackgroundImageStyle = value;
			}
		}

		#region DefaultBackgroundImageStyle PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual ImageStyle DefaultBackgroundImageStyle
		{
			get
			{
				// Align is the value the root grid falls back to. AmbientValue marks Invalid as
				// the value the designer treats as inherited.
				return ImageStyle.Align;
			}
		}

		#endregion

		#region ResetBackgroundImageStyle PUBLIC METHOD

		/// <summary>
		/// Resets the BackgroundImageStyle property to its default value.
		/// </summary>
		public void ResetBackgroundImageStyle()
		{
			m_rootGrid.ResetBackgroundImageStyle();
		}

		#endregion

		#region ShouldSerializeBackgroundImageStyle PRIVATE METHOD

		/// <summary>
		/// Windows Forms designers find ShouldSerialize methods by name through reflection, so this
		/// can stay private. Renaming it silently changes what is serialized.
		/// </summary>
		private bool ShouldSerializeBackgroundImageStyle()
		{
			// The root grid decides whether the value differs from its default.
			return m_rootGrid.ShouldSerializeBackgroundImageStyle();
		}

		#endregion

		#region BackgroundImageStyleChanged EVENT

		/// <summary>
		/// Raised when the value of the BackgroundImageStyle property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the BackgroundImageStyle property is changed." )]
		public event EventHandler BackgroundImageStyleChanged
		{
			add
			{
				// Handlers are kept in the control's Events list under a key rather than in a
				// delegate field, so unused events cost no storage.
				this.Events.AddHandler( BackgroundImageStyleChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( BackgroundImageStyleChangedEventKey, value );
			}
		}

		#endregion

		#region OnBackgroundImageStyleChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the BackgroundImageStyleChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnBackgroundImageStyleChanged( EventArgs e )
		{
			// Raised through the keyed handler list, so only subscribers registered under this key
			// are called.
			this.RaiseEvent( GridControl.BackgroundImageStyleChangedEventKey, e );
		}

		#endregion

		#endregion

		#region BorderStyle PROPERTY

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
				// A null from the property store means no explicit value, in which case the
				// default is returned.
				object propertyValue = this.GetPropertyValue( GridControl.BorderStylePropertyKey );

				if( propertyValue != null )
					return ( BorderStyle )propertyValue;

				return this.DefaultBorderStyle;
			}
			set
			{
				// The new value is compared against the stored value, not against the effective
				// value. While nothing is stored, the comparison with null fails, so explicitly
				// setting the default Fixed3D still stores it, repaints and raises
				// BorderStyleChanged. From then on ShouldSerializeBorderStyle returns true.
				if( value.Equals( this.GetPropertyValue( GridControl.BorderStylePropertyKey ) ) )
					return;

				// Store the value before updating the paint manager and rectangles, so that
				// anything they read through the BorderStyle getter sees the new style.
				this.Properties[ GridControl.BorderStylePropertyKey ] = value;

				// The border width must be updated before UpdateRectangles, because the layout is
				// computed from GridBorderWidth.
				this.SetPaintManagerBorders( value );

				UpdateRectangles();
				// The event is raised last, so handlers observe the finished layout.
				this.OnBorderStyleChanged( EventArgs.Empty );
			}
		}

		#region DefaultBorderStyle PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual BorderStyle DefaultBorderStyle
		{
			get
			{
				// This applies when no explicit border style is stored; a derived grid can change
				// it by overriding, and the getter and Reset both pick it up.
				return BorderStyle.Fixed3D;
			}
		}

		#endregion

		#region ResetBorderStyle PUBLIC METHOD

		/// <summary>
		/// Resets the BorderStyle property to its default value.
		/// </summary>
		public void ResetBorderStyle()
		{
			// When no value is stored, nothing happens and no event is raised, so repeated resets
			// are silent.
			if( this.IsPropertyDefined( GridControl.BorderStylePropertyKey ) )
			{
				this.RemovePropertyValue( GridControl.BorderStylePropertyKey );

				// This reads the getter after the removal, so it passes DefaultBorderStyle, which
				// a derived class may have overridden.
				SetPaintManagerBorders( this.BorderStyle );

				this.UpdateRectangles();
				this.OnBorderStyleChanged( EventArgs.Empty );
			}
		}

		#endregion

		#region SetPaintManagerBorders METHOD

		/// <summary>
		/// Maps a border style to a pixel width: Fixed3D gives 2, FixedSingle gives 1, and None or
		/// any other value gives 0. If the paint manager is null, the call does nothing, so the
		/// width must be set again once the paint manager exists.
		/// </summary>
		private void SetPaintManagerBorders( BorderStyle borderStyle )
		{
			if( m_paintManager != null )
			{
				switch( borderStyle )
				{
					case BorderStyle.Fixed3D:
						m_paintManager.GridBorderWidth = 2;
						break;
					case BorderStyle.FixedSingle:
						m_paintManager.GridBorderWidth = 1;
						break;
					default:
						m_paintManager.GridBorderWidth = 0;
						break;
				}
			}
		}

		#endregion

		#region ShouldSerializeBorderStyle PRIVATE METHOD

		/// <summary>
		/// Serialize only when a value was explicitly stored, even if that value equals the
		/// default.
		/// </summary>
		private bool ShouldSerializeBorderStyle()
		{
			return this.IsPropertyDefined( GridControl.BorderStylePropertyKey );
		}

		#endregion

		#region BorderStyleChanged EVENT

		/// <summary>
		/// Raised when the value of the BorderStyle property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the BorderStyle property is changed." )]
		public event EventHandler BorderStyleChanged
		{
			add
			{
				this.Events.AddHandler( GridControl.BorderStyleChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( GridControl.BorderStyleChangedEventKey, value );
			}
		}

		#endregion

		#region OnBorderStyleChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the BorderStyleChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected virtual void OnBorderStyleChanged( EventArgs e )
		{
			// This is protected, not protected internal like the others, because the BorderStyle
			// logic lives in this class rather than in the root grid.
			this.RaiseEvent( GridControl.BorderStyleChangedEventKey, e );
		}

		#endregion

		#endregion

		#region GridLineColor PROPERTY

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
				return m_rootGrid.GridLineColor;
			}
			set
			{
				m_rootGrid.GridLineColor = value;
			}
		}

		#region DefaultGridLineColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultGridLineColor
		{
			get
			{
				// The default grid line and tree line colours are both gray; changing one does not
				// change the other.
				return Color.Gray;
			}
		}

		#endregion

		#region ResetGridLineColor PUBLIC METHOD

		/// <summary>
		/// Resets the GridLineColor property to its default value.
		/// </summary>
		public void ResetGridLineColor()
		{
			m_rootGrid.ResetGridLineColor();
		}

		#endregion

		#region ShouldSerializeGridLineColor PRIVATE METHOD

		private bool ShouldSerializeGridLineColor()
		{
			return m_rootGrid.ShouldSerializeGridLineColor();
		}

		#endregion

		#region GridLineColorChanged EVENT

		/// <summary>
		/// Raised when the value of the GridLineColor property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the GridLineColor property is changed." )]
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

		#endregion

		#region OnGridLineColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the GridLineColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnGridLineColorChanged( EventArgs e )
		{
			this.RaiseEvent( GridLineColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region ShowTreeLines PROPERTY

		/// <summary>
		/// Indicates if the tree lines that link detail grids to their parent grid should be visible..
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

		#region DefaultShowTreeLines PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual bool DefaultShowTreeLines
		{
			get
			{
				// Tree lines linking detail grids to their parent are shown by default.
				return true;
			}
		}

		#endregion

		#region ResetShowTreeLines METHOD

		/// <summary>
		/// Resets the ShowTreeLines property to its default value.
		/// </summary>
		public void ResetShowTreeLines()
		{
			m_rootGrid.ResetShowTreeLines();
		}

		#endregion

		#region ShouldSerializeShowTreeLines PRIVATE METHOD

		private bool ShouldSerializeShowTreeLines()
		{
			return m_rootGrid.ShouldSerializeShowTreeLines();
		}

		#endregion

		#region ShowTreeLinesChanged EVENT

		/// <summary>
		/// Raised when the value of the ShowTreeLines property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ShowTreeLines property is changed." )]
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

		#endregion

		#region OnShowTreeLinesChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the ShowTreeLinesChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnShowTreeLinesChanged( EventArgs e )
		{
			this.RaiseEvent( ShowTreeLinesChangedEventKey, e );
		}

		#endregion

		#endregion

		#region TreeLineColor PROPERTY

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

		#region DefaultTreeLineColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultTreeLineColor
		{
			get
			{
				return Color.Gray;
			}
		}

		#endregion

		#region ResetTreeLineColor PUBLIC METHOD

		/// <summary>
		/// Resets the TreeLineColor property to its default value.
		/// </summary>
		public void ResetTreeLineColor()
		{
			m_rootGrid.ResetTreeLineColor();
		}

		#endregion

		#region ShouldSerializeTreeLineColor INTERNAL METHOD

		/// <summary>
		/// Unlike its siblings, this is internal, so other types in the assembly can query it
		/// directly; the designer still finds it by name.
		/// </summary>
		internal bool ShouldSerializeTreeLineColor()
		{
			return m_rootGrid.ShouldSerializeTreeLineColor();
		}

		#endregion

		#region TreeLineColorChanged EVENT

		/// <summary>
		/// Raised when the value of the TreeLineColor property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the TreeLineColor property is changed." )]
		public event EventHandler TreeLineColorChanged
		{
			add
			{
				this.Events.AddHandler( GridControl.TreeLineColorChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( GridControl.TreeLineColorChangedEventKey, value );
			}
		}

		#endregion

		#region OnTreeLineColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the TreeLineColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnTreeLineColorChanged( EventArgs e )
		{
			this.RaiseEvent( GridControl.TreeLineColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region TreeLinePen READ-ONLY PROPERTY

		/// <summary>
		/// The pen is owned by the root grid and exposed only for drawing. It is hidden from the
		/// property grid and never written by the designer, so callers should not dispose or change
		/// it.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public Pen TreeLinePen
		{
			get
			{
				// This returns the root grid's pen instance, so it reflects the current
				// TreeLineColor and grid line settings kept there.
				return m_rootGrid.TreeLinePen;
			}
		}

		#endregion

		#region GridLineBackColor PROPERTY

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

		#region DefaultGridLineBackColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultGridLineBackColor
		{
			get
			{
				// This colour is used only for non-solid grid lines, such as the gaps of a dashed
				// line.
				return Color.LightGray;
			}
		}

		#endregion

		#region ResetGridLineBackColor PUBLIC METHOD

		/// <summary>
		/// Resets the GridLineBackColor property to its default value.
		/// </summary>
		public void ResetGridLineBackColor()
		{
			m_rootGrid.ResetGridLineBackColor();
		}

		#endregion

		#region ShouldSerializeGridLineBackColor PRIVATE METHOD

		private bool ShouldSerializeGridLineBackColor()
		{
			return m_rootGrid.ShouldSerializeGridLineBackColor();
		}

		#endregion

		#region GridLineBackColorChanged EVENT

		/// <summary>
		/// Raised when the value of the GridLineBackColor property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the GridLineBackColor property is changed." )]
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

		#endregion

		#region OnGridLineBackColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the GridLineBackColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnGridLineBackColorChanged( EventArgs e )
		{
			this.RaiseEvent( GridLineBackColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region GridLineStyle PROPERTY

		/// <summary>
		/// The style of the gridlines.
		/// </summary>
		[ApplyToDesigner( true )]
		[Category( "Appearance" )]
		[Description( "The style of the gridlines." )]
		public DashStyle GridLineStyle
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

		#region DefaultGridLineStyle PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual DashStyle DefaultGridLineStyle
		{
			get
			{
				// With Solid, GridLineBackColor has no visible effect.
				return DashStyle.Solid;
			}
		}

		#endregion

		#region ResetGridLineStyle PUBLIC METHOD

		/// <summary>
		/// Resets the GridLineStyle property to its default value.
		/// </summary>
		public void ResetGridLineStyle()
		{
			m_rootGrid.ResetGridLineStyle();
		}

		#endregion

		#region ShouldSerializeGridLineStyle PRIVATE METHOD

		private bool ShouldSerializeGridLineStyle()
		{
			return m_rootGrid.ShouldSerializeGridLineStyle();
		}

		#endregion

		#region GridLineStyleChanged EVENT

		/// <summary>
		/// Raised when the value of the GridLineStyle property is changed.
		/// </summary>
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

		#endregion

		#region OnGridLineStyleChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the GridLineStyleChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnGridLineStyleChanged( EventArgs e )
		{
			this.RaiseEvent( GridLineStyleChangedEventKey, e );
		}

		#endregion

		#endregion

		#region ErrorBlinkStyle PROPERTY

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

		#region DefaultErrorBlinkStyle PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual ErrorBlinkStyle DefaultErrorBlinkStyle
		{
			get
			{
				// This is fully qualified to the Windows Forms enum because the property itself is
				// also named ErrorBlinkStyle.
				return System.Windows.Forms.ErrorBlinkStyle.BlinkIfDifferentError;
			}
		}

		#endregion

		#region ResetErrorBlinkStyle PUBLIC METHOD

		/// <summary>
		/// Resets the ErrorBlinkStyle property to its default value.
		/// </summary>
		public void ResetErrorBlinkStyle()
		{
			m_rootGrid.ResetErrorBlinkStyle();
		}

		#endregion

		#region ShouldSerializeErrorBlinkStyle PRIVATE METHOD

		private bool ShouldSerializeErrorBlinkStyle()
		{
			return m_rootGrid.ShouldSerializeErrorBlinkStyle();
		}

		#endregion

		#region ErrorBlinkStyleChanged EVENT

		/// <summary>
		/// Raised when the value of the ErrorBlinkStyle property is changed.
		/// </summary>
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

		#endregion

		#region OnErrorBlinkStyleChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the ErrorBlinkStyleChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnErrorBlinkStyleChanged( EventArgs e )
		{
			this.RaiseEvent( ErrorBlinkStyleChangedEventKey, e );
		}

		#endregion

		#endregion

		#region ErrorBlinkRate PROPERTY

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
				m_rootGrid.ErrorBlinkRate = value;
			}
		}

		#region DefaultErrorBlinkRate PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual int DefaultErrorBlinkRate
		{
			get
			{
				// The blink rate is passed through as given; no range check is made here, so any
				// validation belongs to the root grid.
				return 250;
			}
		}

		#endregion

		#region ResetErrorBlinkRate PUBLIC METHOD

		/// <summary>
		/// Resets the ErrorBlinkRate property to its default value.
		/// </summary>
		public void ResetErrorBlinkRate()
		{
			m_rootGrid.ResetErrorBlinkRate();
		}

		#endregion

		#region ShouldSerializeErrorBlinkRate PRIVATE METHOD

		private bool ShouldSerializeErrorBlinkRate()
		{
			return m_rootGrid.ShouldSerializeErrorBlinkRate();
		}

		#endregion

		#region ErrorBlinkRateChanged EVENT

		/// <summary>
		/// Raised when the value of the ErrorBlinkRate property is changed.
		/// </summary>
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

		#endregion

		#region OnErrorBlinkRateChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the ErrorBlinkRateChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnErrorBlinkRateChanged( EventArgs e )
		{
			this.RaiseEvent( ErrorBlinkRateChangedEventKey, e );
		}

		#endregion

		#endregion

		#region ErrorBehaviors PROPERTY

		/// <summary>
		/// The behavior the grid will exhibit if an error occurs.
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

		#region DefaultErrorBehaviors PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual ErrorBehaviors DefaultErrorBehaviors
		{
			get
			{
				// By default, errors are shown on the row selector (blink, icon, tooltip) and on
				// the cell (blink, colour, tooltip); no flags outside these six are set.
				return ErrorBehaviors.RowSelectorBlink | ErrorBehaviors.RowSelectorIcon | ErrorBehaviors.RowSelectorToolTip | ErrorBehaviors.CellBlink | ErrorBehaviors.CellColor | ErrorBehaviors.CellToolTip;
			}
		}

		#endregion

		#region ResetErrorBehaviors PUBLIC METHOD

		/// <summary>
		/// Resets the ErrorBehaviors property to its default value.
		/// </summary>
		public void ResetErrorBehaviors()
		{
			m_rootGrid.ResetErrorBehaviors();
		}

		#endregion

		#region ShouldSerializeErrorBehaviors PRIVATE METHOD

		private bool ShouldSerializeErrorBehaviors()
		{
			return m_rootGrid.ShouldSerializeErrorBehaviors();
		}

		#endregion

		#region ErrorBehaviorsChanged EVENT

		/// <summary>
		/// Raised when the value of the ErrorBehaviors property is changed.
		/// </summary>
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

		#endregion

		#region OnErrorBehaviorsChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the ErrorBehaviorsChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnErrorBehaviorsChanged( EventArgs e )
		{
			this.RaiseEvent( ErrorBehaviorsChangedEventKey, e );
		}

		#endregion

		#endregion

		#region ErrorIcon PROPERTY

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

		#region DefaultErrorIcon PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Icon DefaultErrorIcon
		{
			get
			{
				if( GridControl.m_defaultErrorIcon == null )
				{
					// The default icon is cached in a static field, so every GridControl instance
					// shares one Icon object; disposing it through one grid affects all of them.
					using( Stream stream = GridControl.GridControlType.Assembly.GetManifestResourceStream( "Xceed.Grid.Bitmaps.Error.ico" ) )
					{
						// If the manifest resource is missing, the cache stays null and the lookup
						// is repeated on every call; callers must accept a null default icon.
						if( stream != null )
							GridControl.m_defaultErrorIcon = new Icon( stream, SystemInformation.SmallIconSize );
					}
				}

				// Returns the shared cached instance, or null when the resource could not be
				// loaded.
				return GridControl.m_defaultErrorIcon;
			}
		}

		#endregion

		#region ResetErrorIcon PUBLIC METHOD

		/// <summary>
		/// Resets the ErrorIcon property to its default value.
		/// </summary>
		public void ResetErrorIcon()
		{
			m_rootGrid.ResetErrorIcon();
		}

		#endregion

		#region ShouldSerializeErrorIcon PRIVATE METHOD

		private bool ShouldSerializeErrorIcon()
		{
			return m_rootGrid.ShouldSerializeErrorIcon();
		}

		#endregion

		#region ErrorIconChanged EVENT

		/// <summary>
		/// Raised when the value of the ErrorIcon property is changed.
		/// </summary>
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

		#endregion

		#region OnErrorIconChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the ErrorIconChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnErrorIconChanged( EventArgs e )
		{
			this.RaiseEvent( ErrorIconChangedEventKey, e );
		}

		#endregion

		#endregion

		#region ErrorBackColor PROPERTY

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

		#region DefaultErrorBackColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultErrorBackColor
		{
			get
			{
				// By default, error cells use white text on red, paired with
				// DefaultErrorForeColor.
				return Color.Red;
			}
		}

		#endregion

		#region ResetErrorBackColor PUBLIC METHOD

		/// <summary>
		/// Resets the ErrorBackColor property to its default value.
		/// </summary>
		public void ResetErrorBackColor()
		{
			m_rootGrid.ResetErrorBackColor();
		}

		#endregion

		#region ShouldSerializeErrorBackColor PRIVATE METHOD

		private bool ShouldSerializeErrorBackColor()
		{
			return m_rootGrid.ShouldSerializeErrorBackColor();
		}

		#endregion

		#region ErrorBackColorChanged EVENT

		/// <summary>
		/// Raised when the value of the ErrorBackColor property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ErrorBackColor property is changed." )]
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

		#endregion

		#region OnErrorBackColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the ErrorBackColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnErrorBackColorChanged( EventArgs e )
		{
			this.RaiseEvent( ErrorBackColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region ErrorForeColor PROPERTY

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

		#region DefaultErrorForeColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultErrorForeColor
		{
			get
			{
				return Color.White;
			}
		}

		#endregion

		#region ResetErrorForeColor PUBLIC METHOD

		/// <summary>
		/// Resets the ErrorForeColor property to its default value.
		/// </summary>
		public void ResetErrorForeColor()
		{
			m_rootGrid.ResetErrorForeColor();
		}

		#endregion

		#region ShouldSerializeErrorForeColor PRIVATE METHOD

		private bool ShouldSerializeErrorForeColor()
		{
			return m_rootGrid.ShouldSerializeErrorForeColor();
		}

		#endregion

		#region ErrorForeColorChanged EVENT

		/// <summary>
		/// Raised when the value of the ErrorForeColor property is changed.
		/// </summary>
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

		#endregion

		#region OnErrorForeColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the ErrorForeColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnErrorForeColorChanged( EventArgs e )
		{
			this.RaiseEvent( ErrorForeColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region OverflowErrorText PROPERTY

		/// <summary>
		/// The string that is displayed by the GroupManagerRow, SummaryRow, and/or SummaryCell when the result of a statistical function exceeds the capacity of its datatype.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The string that is displayed by the GroupManagerRow, SummaryRow, and/or SummaryCell when the result of a statistical function exceeds the capacity of its datatype." )]
		[Localizable( true )]
		[MergableProperty( true )]
		public string OverflowErrorText
		{
			get
			{
				object propertyValue = this.GetPropertyValue( GridControl.OverflowErrorTextPropertyKey );

				if( propertyValue != null )
					return ( string )propertyValue;

				return this.DefaultOverflowErrorText;
			}
			set
			{
				// Assigning null behaves like ResetOverflowErrorText: it removes the stored text
				// and raises the event only if text was stored. The getter therefore never returns
				// null unless a derived default does.
				if( value == null )
				{
					this.ResetOverflowErrorText();
					return;
				}

				// Like BorderStyle, this compares against the stored value only. Assigning
				// "(Overflow)" while nothing is stored stores it and raises
				// OverflowErrorTextChanged.
				if( value.Equals( this.GetPropertyValue( GridControl.OverflowErrorTextPropertyKey ) ) )
					return;

				this.Properties[ GridControl.OverflowErrorTextPropertyKey ] = value;

				// Repaint the whole control, because the text can appear in any group manager row,
				// summary row or summary cell.
				this.Invalidate();
				this.OnOverflowErrorTextChanged( EventArgs.Empty );
			}
		}

		#region DefaultOverflowErrorText PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual string DefaultOverflowErrorText
		{
			get
			{
				// The default is a fixed English string; a localized value must be assigned, since
				// the property is marked Localizable.
				return "(Overflow)";
			}
		}

		#endregion

		#region ResetOverflowErrorText PUBLIC METHOD

		/// <summary>
		/// Resets the OverflowErrorText property to its default value.
		/// </summary>
		public void ResetOverflowErrorText()
		{
			// This removes only an explicitly stored text; when none is stored it does nothing and
			// raises no event.
			if( this.IsPropertyDefined( GridControl.OverflowErrorTextPropertyKey ) )
			{
				this.RemovePropertyValue( GridControl.OverflowErrorTextPropertyKey );

				this.Invalidate();
				this.OnOverflowErrorTextChanged( EventArgs.Empty );
			}
		}

		#endregion

		#region ShouldSerializeOverflowErrorText PRIVATE METHOD

		/// <summary>
		/// True only when text was explicitly assigned, including text equal to the default.
		/// </summary>
		private bool ShouldSerializeOverflowErrorText()
		{
			return this.IsPropertyDefined( GridControl.OverflowErrorTextPropertyKey );
		}

		#endregion

		#region OverflowErrorTextChanged EVENT

		/// <summary>
		/// Raised when the value of the OverflowErrorText property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the OverflowErrorText property is changed." )]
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

		#endregion

		#region OnOverflowErrorTextChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the OverflowErrorTextChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnOverflowErrorTextChanged( EventArgs e )
		{
			this.RaiseEvent( OverflowErrorTextChangedEventKey, e );
		}

		#endregion

		#endregion

		#region ShowFocusRectangle PROPERTY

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

		#region DefaultShowFocusRectangle PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual bool DefaultShowFocusRectangle
		{
			get
			{
				// By default, the focus rectangle is shown around the current row or cell.
				return true;
			}
		}

		#endregion

		#region ResetShowFocusRectangle PUBLIC METHOD

		/// <summary>
		/// Resets the ShowFocusRectangle property to its default value.
		/// </summary>
		public void ResetShowFocusRectangle()
		{
			m_rootGrid.ResetShowFocusRectangle();
		}

		#endregion

		#region ShouldSerializeShowFocusRectangle PRIVATE METHOD

		private bool ShouldSerializeShowFocusRectangle()
		{
			return m_rootGrid.ShouldSerializeShowFocusRectangle();
		}

		#endregion

		#region ShowFocusRectangleChanged EVENT

		/// <summary>
		/// Raised when the value of the ShowFocusRectangle property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ShowFocusRectangle property is changed." )]
		public event EventHandler ShowFocusRectangleChanged
		{
			add
			{
				this.Events.AddHandler( GridControl.ShowFocusRectangleChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( GridControl.ShowFocusRectangleChangedEventKey, value );
			}
		}

		#endregion

		#region OnShowFocusRectangleChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the ShowFocusRectangleChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnShowFocusRectangleChanged( EventArgs e )
		{
			this.RaiseEvent( GridControl.ShowFocusRectangleChangedEventKey, e );
		}

		#endregion

		#endregion

		#region SelectionBackColor PROPERTY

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

		#region DefaultSelectionBackColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultSelectionBackColor
		{
			get
			{
				// These are system colours, so the defaults follow the user's colour scheme. When
				// the default is used, the value should stay unserialized so it can track scheme
				// changes.
				return SystemColors.Highlight;
			}
		}

		#endregion

		#region ResetSelectionBackColor PUBLIC METHOD

		/// <summary>
		/// Resets the SelectionBackColor property to its default value.
		/// </summary>
		public void ResetSelectionBackColor()
		{
			m_rootGrid.ResetSelectionBackColor();
		}

		#endregion

		#region ShouldSerializeSelectionBackColor PRIVATE METHOD

		private bool ShouldSerializeSelectionBackColor()
		{
			return m_rootGrid.ShouldSerializeSelectionBackColor();
		}

		#endregion

		#region SelectionBackColorChanged EVENT

		/// <summary>
		/// Raised when the value of the SelectionBackColor property is changed.
		/// </summary>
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

		#endregion

		#region OnSelectionBackColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the SelectionBackColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnSelectionBackColorChanged( EventArgs e )
		{
			this.RaiseEvent( SelectionBackColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region SelectionForeColor PROPERTY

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

		#region DefaultSelectionForeColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultSelectionForeColor
		{
			get
			{
				Theme theme = Theme;
				// The default depends on the current theme and OverrideUIStyle. Under Vista-style
				// theme rendering, without an override, it is black; otherwise it is the system
				// highlight text colour. The value can therefore differ between machines and after
				// a theme change.
				if( theme != null && theme.GetIsThemeVisualRenderOnVista() && !OverrideUIStyle )
					return Color.Black;

				return SystemColors.HighlightText;
			}
		}

		#endregion

		#region ResetSelectionForeColor PUBLIC METHOD

		/// <summary>
		/// Resets the SelectionForeColor property to its default value.
		/// </summary>
		public void ResetSelectionForeColor()
		{
			m_rootGrid.ResetSelectionForeColor();
		}

		#endregion

		#region ShouldSerializeSelectionForeColor PRIVATE METHOD

		private bool ShouldSerializeSelectionForeColor()
		{
			return m_rootGrid.ShouldSerializeSelectionForeColor();
		}

		#endregion

		#region SelectionForeColorChanged EVENT

		/// <summary>
		/// Raised when the value of the SelectionForeColor property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the SelectionForeColor property is changed." )]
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

		#endregion

		#region OnSelectionForeColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the SelectionForeColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnSelectionForeColorChanged( EventArgs e )
		{
			this.RaiseEvent( SelectionForeColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region InactiveSelectionBackColor PROPERTY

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

		#region DefaultInactiveSelectionBackColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultInactiveSelectionBackColor
		{
			get
			{
				// The inactive selection uses the inactive caption colours, so a grid without
				// focus still shows its selection distinctly.
				return SystemColors.InactiveCaption;
			}
		}

		#endregion

		#region ResetInactiveSelectionBackColor PUBLIC METHOD

		/// <summary>
		/// Resets the InactiveSelectionBackColor property to its default value.
		/// </summary>
		public void ResetInactiveSelectionBackColor()
		{
			m_rootGrid.ResetInactiveSelectionBackColor();
		}

		#endregion

		#region ShouldSerializeInactiveSelectionBackColor PRIVATE METHOD

		private bool ShouldSerializeInactiveSelectionBackColor()
		{
			return m_rootGrid.ShouldSerializeInactiveSelectionBackColor();
		}

		#endregion

		#region InactiveSelectionBackColorChanged EVENT

		/// <summary>
		/// Raised when the value of the InactiveSelectionBackColor property is changed.
		/// </summary>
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

		#endregion

		#region OnInactiveSelectionBackColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the InactiveSelectionBackColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnInactiveSelectionBackColorChanged( EventArgs e )
		{
			this.RaiseEvent( InactiveSelectionBackColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region InactiveSelectionForeColor PROPERTY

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

		#region DefaultInactiveSelectionForeColor PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual Color DefaultInactiveSelectionForeColor
		{
			get
			{
				return SystemColors.InactiveCaptionText;
			}
		}

		#endregion

		#region ResetInactiveSelectionForeColor PUBLIC METHOD

		/// <summary>
		/// Resets the InactiveSelectionForeColor property to its default value.
		/// </summary>
		public void ResetInactiveSelectionForeColor()
		{
			m_rootGrid.ResetInactiveSelectionForeColor();
		}

		#endregion

		#region ShouldSerializeInactiveSelectionForeColor PRIVATE METHOD

		private bool ShouldSerializeInactiveSelectionForeColor()
		{
			return m_rootGrid.ShouldSerializeInactiveSelectionForeColor();
		}

		#endregion

		#region InactiveSelectionForeColorChanged EVENT

		/// <summary>
		/// Raised when the value of the InactiveSelectionForeColor property is changed.
		/// </summary>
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

		#endregion

		#region OnInactiveSelectionForeColorChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the InactiveSelectionForeColorChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnInactiveSelectionForeColorChanged( EventArgs e )
		{
			this.RaiseEvent( InactiveSelectionForeColorChangedEventKey, e );
		}

		#endregion

		#endregion

		#region SelectionMode PROPERTY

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

		#region DefaultSelectionMode PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal virtual SelectionMode DefaultSelectionMode
		{
			get
			{
				// By default, multiple rows can be selected with extended keyboard and mouse
				// rules.
				return SelectionMode.MultiExtended;
			}
		}

		#endregion

		#region ResetSelectionMode PUBLIC METHOD

		/// <summary>
		/// Resets the SelectionMode property to its default value.
		/// </summary>
		public void ResetSelectionMode()
		{
			m_rootGrid.ResetSelectionMode();
		}

		#endregion

		#region ShouldSerializeSelectionMode PRIVATE METHOD

		private bool ShouldSerializeSelectionMode()
		{
			return m_rootGrid.ShouldSerializeSelectionMode();
		}

		#endregion

		#region SelectionModeChanged EVENT

		/// <summary>
		/// Raised when the value of the SelectionMode property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the SelectionMode property is changed." )]
		public event EventHandler SelectionModeChanged
		{
			add
			{
				this.Events.AddHandler( GridControl.SelectionModeChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( GridControl.SelectionModeChangedEventKey, value );
			}
		}

		#endregion

		#region OnSelectionModeChanged PROTECTED METHOD

		/// <summary>
		/// This method is called when the SelectionModeChanged event is raised.
		/// </summary>
		/// <param name="e">The EventArgs for this event.</param>
		protected internal virtual void OnSelectionModeChanged( EventArgs e )
		{
			this.RaiseEvent( GridControl.SelectionModeChangedEventKey, e );
		}

		#endregion

		#endregion

		#region UIVirtualizationMode PROPERTY

		/// <summary>
		/// Indicates the virtualization mode of the grid.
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

		#region DefaultUIVirtualizationMode PROTECTED INTERNAL READ-ONLY PROPERTY

		protected internal UIVirtualizationMode DefaultUIVirtualizationMode
		{
			get
			{
				// The default follows AllowCellsVirtualization: None when it is false, Cells when
				// it is true. This property is not virtual, unlike the other defaults, so derived
				// grids cannot override it.
				if( !this.AllowCellsVirtualization )
					return UIVirtualizationMode.None;

				return UIVirtualizationMode.Cells;
			}
		}

		#endregion

		#region ResetUIVirtualizationMode PUBLIC METHOD

		/// <summary>
		/// Resets the UIVirtualizationMode property to its default value.
		/// </summary>
		public void ResetUIVirtualizationMode()
		{
			// Reset returns to DefaultUIVirtualizationMode, which itself depends on
			// AllowCellsVirtualization at the moment of the reset.
			m_rootGrid.ResetUIVirtualizationMode();
		}

		#endregion

		#region ShouldSerializeUIVirtualizationMode PRIVATE METHOD

		private bool ShouldSerializeUIVirtualizationMode()
		{
			// No UIVirtualizationModeChanged event is declared here, so changes to this property
			// are not reported through GridControl.
			return m_rootGrid.ShouldSerializeUIVirtualizationMode();
		}

		#endregion

		#endregion
	}
}
