using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using Xceed.UI;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Viewers
{
  /// <summary>
  /// Shows the values of cells: as text (GetTextCore), as an image (GetImageCore), or both,
  /// placed by ImageArea and ImageAlignment; or through an ICellViewer it wraps. A template
  /// control, when given, takes the cell's value and appearance for subclasses that paint with it.
  /// </summary>
  public class CellViewerManager : IDisposable, ICellViewer
  {
    public CellViewerManager()
    {
    }

    protected CellViewerManager( Control control )
      : this( control, string.Empty )
    {
    }

    public CellViewerManager( Control control, string propertyName )
    {
      // A null control or property name throws, but an empty name is allowed and only skips the
      // control viewer.
      if( control == null )
        throw new ArgumentNullException( "control" );

      if( propertyName == null )
        throw new ArgumentNullException( "propertyName" );

      m_control = control;

      // With an empty name there is no control viewer, so PaintCellValue uses the text and image
      // path and the control serves only as a template.
      if( propertyName.Length > 0 )
        m_controlViewer = new Xceed.Grid.Editors.ControlViewer( control, propertyName );
    }

    /// <summary>
    /// Wraps a viewer that paints the cells itself.
    /// </summary>
    public CellViewerManager( ICellViewer cellViewer )
    {
      if( cellViewer == null )
        throw new ArgumentNullException( "cellViewer" );

      m_cellViewer = cellViewer;
      // When the wrapped viewer is not a Control, m_control stays null and every event raised here
      // carries a null control.
      m_control = cellViewer as Control;
    }

    /// <summary>
    /// The manager that shows plain text.
    /// </summary>
    public static readonly CellViewerManager DefaultCellViewerManager = new CellViewerManager();

    [Browsable( false )]
    public Control Control
    {
      get { return m_control; }
    }

    /// <summary>
    /// The viewer that paints the cells: the wrapped one, else the manager itself.
    /// </summary>
    [Browsable( false )]
    public ICellViewer CellViewer
    {
      get
      {
        if( m_cellViewer != null )
          return m_cellViewer;

        // A control viewer paints through the manager, which raises SettingControlValue and
        // QueryControlBounds around it.
        return this;
      }
    }

    #region Viewer events

    public event CellViewerEventHandler SettingControlValue
    {
      add { this.Events.AddHandler( CellViewerManager.SettingControlValueEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.SettingControlValueEventKey, value ); }
    }

    public event QueryViewerControlBoundsEventHandler QueryControlBounds
    {
      add { this.Events.AddHandler( CellViewerManager.QueryControlBoundsEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.QueryControlBoundsEventKey, value ); }
    }

    public event QueryViewerFittedWidthEventHandler QueryFittedWidth
    {
      add { this.Events.AddHandler( CellViewerManager.QueryFittedWidthEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.QueryFittedWidthEventKey, value ); }
    }

    public event QueryViewerFittedHeightEventHandler QueryFittedHeight
    {
      add { this.Events.AddHandler( CellViewerManager.QueryFittedHeightEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.QueryFittedHeightEventKey, value ); }
    }

    /// <summary>
    /// The width the cell's content needs, as measured by the cell, after the QueryFittedWidth
    /// handlers (QueryFittedHeight likewise).
    /// </summary>
    internal int GetFittedWidth( Cell cell, AutoWidthMode mode, Graphics graphics, bool printing, int width )
    {
      // With no handlers, RaiseEvent does nothing and the result is whatever the event args held
      // when built.
      QueryViewerFittedWidthEventArgs e = new QueryViewerFittedWidthEventArgs( m_control, cell, mode, graphics, printing, width );
      this.RaiseEvent( CellViewerManager.QueryFittedWidthEventKey, e );
      return e.FittedWidth;
    }

    internal int GetFittedHeight( Cell cell, AutoHeightMode mode, int cellDisplayWidth, Graphics graphics, bool printing, int height )
    {
      QueryViewerFittedHeightEventArgs e = new QueryViewerFittedHeightEventArgs( m_control, cell, mode, cellDisplayWidth, graphics, printing, height );
      this.RaiseEvent( CellViewerManager.QueryFittedHeightEventKey, e );
      return e.FittedHeight;
    }

    /// <summary>
    /// Paints a cell through the control viewer: SettingControlValue handlers may give the
    /// control the value themselves, QueryControlBounds handlers may move or resize it.
    /// </summary>
    private bool PaintThroughControl( GridPaintEventArgs e, Cell cell )
    {
      // SettingControlValue is raised before QueryControlBounds, so bounds handlers see a control
      // that already has the value.
      this.RaiseEvent( CellViewerManager.SettingControlValueEventKey, new CellViewerEventArgs( m_control, cell ) );

      Rectangle display = e.DisplayRectangle;
      QueryViewerControlBoundsEventArgs query = new QueryViewerControlBoundsEventArgs( m_control, cell, display );
      this.RaiseEvent( CellViewerManager.QueryControlBoundsEventKey, query );

      // When the bounds are unchanged, no container or transform is needed.
      if( query.Bounds == display )
        return m_controlViewer.PaintCellValue( e, cell );

      Rectangle bounds = query.Bounds;
      // EndContainer in the finally restores the saved transform even if painting throws, so later
      // cells are not painted offset.
      System.Drawing.Drawing2D.GraphicsContainer scope = e.Graphics.BeginContainer();

      try
      {
        e.Graphics.TranslateTransform( bounds.X - display.X, bounds.Y - display.Y );
        GridPaintEventArgs moved = new GridPaintEventArgs( e.Graphics, e.ClientPosition, e.ClientRectangle, bounds,
          e.DisplayVisualStyle, e.BottomBorderWidth, e.Printing, e.GridControl );
        return m_controlViewer.PaintCellValue( moved, cell );
      }
      finally
      {
        e.Graphics.EndContainer( scope );
      }
    }

    private static readonly object SettingControlValueEventKey = new object();
    private static readonly object QueryControlBoundsEventKey = new object();
    private static readonly object QueryFittedWidthEventKey = new object();
    private static readonly object QueryFittedHeightEventKey = new object();

    #endregion

    #region Image properties

    [Category( "Appearance" )]
    public ViewerImageAlignment ImageAlignment
    {
      get { return this.Get( CellViewerManager.ImageAlignmentPropertyKey, this.DefaultImageAlignment ); }
      set { this.Set( CellViewerManager.ImageAlignmentPropertyKey, value, CellViewerManager.ImageAlignmentChangedEventKey ); }
    }

    protected virtual ViewerImageAlignment DefaultImageAlignment
    {
      get { return ViewerImageAlignment.CellAmbient; }
    }

    public event EventHandler ImageAlignmentChanged
    {
      add { this.Events.AddHandler( CellViewerManager.ImageAlignmentChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.ImageAlignmentChangedEventKey, value ); }
    }

    [Category( "Appearance" )]
    public ImageArea ImageArea
    {
      get { return this.Get( CellViewerManager.ImageAreaPropertyKey, this.DefaultImageArea ); }
      set { this.Set( CellViewerManager.ImageAreaPropertyKey, value, CellViewerManager.ImageAreaChangedEventKey ); }
    }

    protected virtual ImageArea DefaultImageArea
    {
      get { return ImageArea.None; }
    }

    public event EventHandler ImageAreaChanged
    {
      add { this.Events.AddHandler( CellViewerManager.ImageAreaChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.ImageAreaChangedEventKey, value ); }
    }

    [Category( "Appearance" )]
    public Margins ImagePadding
    {
      get { return this.Get( CellViewerManager.ImagePaddingPropertyKey, this.DefaultImagePadding ); }
      set { this.Set( CellViewerManager.ImagePaddingPropertyKey, value, CellViewerManager.ImagePaddingChangedEventKey ); }
    }

    protected virtual Margins DefaultImagePadding
    {
      get { return new Margins( 1, 1, 1, 1 ); }
    }

    /// <summary>
    /// Room kept around the text, within the cell's text margins.
    /// </summary>
    public Margins TextPadding
    {
      get { return this.Get( CellViewerManager.TextPaddingPropertyKey, this.DefaultTextPadding ); }
      set { this.Set( CellViewerManager.TextPaddingPropertyKey, value, CellViewerManager.TextPaddingChangedEventKey ); }
    }

    protected virtual Margins DefaultTextPadding
    {
      get { return new Margins( 0, 0, 0, 0 ); }
    }

    public event EventHandler TextPaddingChanged
    {
      add { this.Events.AddHandler( CellViewerManager.TextPaddingChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.TextPaddingChangedEventKey, value ); }
    }

    private static readonly object TextPaddingPropertyKey = new object();
    private static readonly object TextPaddingChangedEventKey = new object();

    public event EventHandler ImagePaddingChanged
    {
      add { this.Events.AddHandler( CellViewerManager.ImagePaddingChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.ImagePaddingChangedEventKey, value ); }
    }

    [Category( "Appearance" )]
    public Size ImageSize
    {
      get { return this.Get( CellViewerManager.ImageSizePropertyKey, this.DefaultImageSize ); }
      set { this.Set( CellViewerManager.ImageSizePropertyKey, value, CellViewerManager.ImageSizeChangedEventKey ); }
    }

    protected virtual Size DefaultImageSize
    {
      get { return Size.Empty; }
    }

    public event EventHandler ImageSizeChanged
    {
      add { this.Events.AddHandler( CellViewerManager.ImageSizeChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.ImageSizeChangedEventKey, value ); }
    }

    [Category( "Appearance" )]
    public ImageStyle ImageStyle
    {
      get { return this.Get( CellViewerManager.ImageStylePropertyKey, this.DefaultImageStyle ); }
      set { this.Set( CellViewerManager.ImageStylePropertyKey, value, CellViewerManager.ImageStyleChangedEventKey ); }
    }

    protected virtual ImageStyle DefaultImageStyle
    {
      get { return ImageStyle.Align; }
    }

    public event EventHandler ImageStyleChanged
    {
      add { this.Events.AddHandler( CellViewerManager.ImageStyleChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.ImageStyleChangedEventKey, value ); }
    }

    [Category( "Appearance" )]
    public bool PreserveImageAspectRatio
    {
      get { return this.Get( CellViewerManager.PreserveImageAspectRatioPropertyKey, this.DefaultPreserveImageAspectRatio ); }
      set { this.Set( CellViewerManager.PreserveImageAspectRatioPropertyKey, value, CellViewerManager.PreserveImageAspectRatioChangedEventKey ); }
    }

    protected virtual bool DefaultPreserveImageAspectRatio
    {
      get { return true; }
    }

    public event EventHandler PreserveImageAspectRatioChanged
    {
      add { this.Events.AddHandler( CellViewerManager.PreserveImageAspectRatioChangedEventKey, value ); }
      remove { this.Events.RemoveHandler( CellViewerManager.PreserveImageAspectRatioChangedEventKey, value ); }
    }

    /// <summary>
    /// A key that was never set yields the default. The cast throws if a different type was stored
    /// under the key.
    /// </summary>
    private T Get<T>( object key, T defaultValue )
    {
      object value = this.GetPropertyValue( key );
      return ( value == null ) ? defaultValue : ( T )value;
    }

    private void Set<T>( object key, T value, object eventKey )
    {
      // The changed event is raised only when the stored value differs by object.Equals. The first
      // Set always raises, even when the value equals the default, because the key is not yet
      // defined.
      if( this.IsPropertyDefined( key ) && object.Equals( this.GetPropertyValue( key ), value ) )
        return;

      this.Properties[ key ] = value;
      this.RaiseEvent( eventKey, EventArgs.Empty );
    }

    /// <summary>
    /// This raises only if a value was stored. Afterwards Get returns the virtual default again.
    /// </summary>
    private void Reset( object key, object eventKey )
    {
      if( !this.IsPropertyDefined( key ) )
        return;

      this.RemovePropertyValue( key );
      this.RaiseEvent( eventKey, EventArgs.Empty );
    }

    public void ResetImageAlignment()
    {
      this.Reset( CellViewerManager.ImageAlignmentPropertyKey, CellViewerManager.ImageAlignmentChangedEventKey );
    }

    public void ResetImageArea()
    {
      this.Reset( CellViewerManager.ImageAreaPropertyKey, CellViewerManager.ImageAreaChangedEventKey );
    }

    public void ResetImagePadding()
    {
      this.Reset( CellViewerManager.ImagePaddingPropertyKey, CellViewerManager.ImagePaddingChangedEventKey );
    }

    public void ResetImageSize()
    {
      this.Reset( CellViewerManager.ImageSizePropertyKey, CellViewerManager.ImageSizeChangedEventKey );
    }

    public void ResetImageStyle()
    {
      this.Reset( CellViewerManager.ImageStylePropertyKey, CellViewerManager.ImageStyleChangedEventKey );
    }

    public void ResetPreserveImageAspectRatio()
    {
      this.Reset( CellViewerManager.PreserveImageAspectRatioPropertyKey, CellViewerManager.PreserveImageAspectRatioChangedEventKey );
    }

    #endregion

    #region Text, image and control

    protected virtual string GetTextCore( object value, CellTextFormatInfo formatInfo, GridElement gridElement )
    {
      return VisualGridElement.FormatValue( value, formatInfo );
    }

    protected virtual Image GetImageCore( object value, CellImageFormatInfo formatInfo, GridElement gridElement )
    {
      return null;
    }

    /// <summary>
    /// Gives the template control the value of the cell.
    /// </summary>
    protected virtual void SetControlValueCore( Cell cell )
    {
    }

    /// <summary>
    /// Gives the template control the appearance of the cell.
    /// </summary>
    protected virtual void SetControlAppearanceCore( Cell cell )
    {
    }

    protected virtual void CalculateControlBoundsCore( Cell cell, ref Rectangle bounds )
    {
    }

    internal string GetText( object value, Cell cell )
    {
      return this.GetTextCore( value, CellTextFormatInfo.CreateFromCell( cell ), cell );
    }

    internal Image GetImage( object value, Cell cell )
    {
      return this.GetImageCore( value, CellImageFormatInfo.CreateFromCell( cell ), cell );
    }

    /// <summary>
    /// The image of a value outside any cell (the report asks it for the cells it prints).
    /// </summary>
    public Image GetImage( object value )
    {
      // With no cell there is no format provider, no theme and empty colours, and gridElement is
      // null, so overrides must accept a null element.
      return this.GetImageCore( value, new CellImageFormatInfo( null, string.Empty, null, string.Empty, null, Color.Empty, Color.Empty ), null );
    }

    #endregion

    #region Report style

    /// <summary>
    /// How the viewer prints in a report; created on first read.
    /// </summary>
    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public Xceed.Grid.Reporting.CellViewerManagerReportStyle ReportStyle
    {
      get
      {
        Xceed.Grid.Reporting.CellViewerManagerReportStyle reportStyle = this.GetPropertyValue( CellViewerManager.ReportStylePropertyKey ) as Xceed.Grid.Reporting.CellViewerManagerReportStyle;

        // Any read defines the property, so IsReportStyleDefined becomes true after the first
        // read. Check it first to avoid creating a style.
        if( reportStyle == null )
        {
          reportStyle = new Xceed.Grid.Reporting.CellViewerManagerReportStyle();
          this.Properties[ CellViewerManager.ReportStylePropertyKey ] = reportStyle;
        }

        return reportStyle;
      }
    }

    [Browsable( false )]
    public bool IsReportStyleDefined
    {
      get { return this.IsPropertyDefined( CellViewerManager.ReportStylePropertyKey ); }
    }

    private static readonly object ReportStylePropertyKey = new object();

    #endregion

    #region ICellViewer

    /// <summary>
    /// Paints the cell's value: the image in its area, the text in the rest.
    /// </summary>
    bool ICellViewer.PaintCellValue( GridPaintEventArgs e, Cell cell )
    {
      // A control viewer takes over all painting, and the image and text properties are then
      // ignored.
      if( m_controlViewer != null )
        return this.PaintThroughControl( e, cell );

      object value = cell.Value;
      Rectangle rect = e.DisplayRectangle;
      StatelessVisualGridElementStyle style = e.DisplayVisualStyle;
      ImageArea area = this.ImageArea;
      // With ImageArea.None, GetImageCore is never called.
      Image image = ( area == ImageArea.None ) ? null : this.GetImageCore( value, this.CreateImageFormatInfo( cell, style ), cell );
      Rectangle textRect = rect;

      if( image != null )
      {
        Margins padding = this.ImagePadding;
        // An empty ImageSize means the image's own size.
        Size size = this.ImageSize.IsEmpty ? image.Size : this.ImageSize;
        Rectangle imageArea = rect;

        if( area == ImageArea.Left )
        {
          // The cap at the cell width keeps the text width from going negative. For example, with
          // a width of 50, a 16-pixel image and padding 1+1, the image gets 18 and the text gets
          // 32, starting 18 to the right.
          imageArea.Width = Math.Min( rect.Width, size.Width + padding.Left + padding.Right );
          textRect.X += imageArea.Width;
          textRect.Width -= imageArea.Width;
        }
        else if( area == ImageArea.Right )
        {
          imageArea.Width = Math.Min( rect.Width, size.Width + padding.Left + padding.Right );
          imageArea.X = rect.Right - imageArea.Width;
          textRect.Width -= imageArea.Width;
        }
        else if( area == ImageArea.AllContent )
        {
          // Rectangle.Empty makes the text test below fail, so no text is drawn.
          textRect = Rectangle.Empty;
        }
        else if( area == ImageArea.BeforeText )
        {
          // The image and the text right after it form one block, placed by the cell's alignment.
          imageArea.Width = Math.Min( rect.Width, size.Width + padding.Left + padding.Right );
          string text = this.GetTextCore( value, CellTextFormatInfo.CreateFromCell( cell ), cell ) ?? string.Empty;
          // This width must match what the text drawing below takes away: two CellTextMargins and
          // the left and right TextPadding.
          int textWidth = ( int )Math.Ceiling( e.Graphics.MeasureString( text, style.Font ).Width ) + 1
            + 2 * GridControl.CellTextMargin + this.TextPadding.Left + this.TextPadding.Right;
          // The text is capped to the room beside the image. That room is never negative, because
          // the image area is already capped at the cell width.
          textWidth = Math.Min( textWidth, rect.Width - imageArea.Width );
          HorizontalAlignment hAlign = style.HorizontalAlignment;

          if( ( hAlign == HorizontalAlignment.Default ) || ( hAlign == HorizontalAlignment.Inherit ) )
            hAlign = cell.GetDefaultHorizontalAlignment();

          // For example, with a width of 100, an image of 18 and text of 40, free is 42. Center
          // shifts the block by 21 and Right by 42, and the text then starts at the image's right
          // edge.
          int free = rect.Width - imageArea.Width - textWidth;

          if( hAlign == HorizontalAlignment.Center )
            imageArea.X += free / 2;
          else if( hAlign == HorizontalAlignment.Right )
            imageArea.X += free;

          textRect = new Rectangle( imageArea.Right, rect.Y, textWidth, rect.Height );
        }

        // Padding is taken inside the area. The clamp at zero gives a tiny cell an empty image
        // area rather than a negative size.
        imageArea = new Rectangle( imageArea.X + padding.Left, imageArea.Y + padding.Top,
          Math.Max( 0, imageArea.Width - padding.Left - padding.Right ), Math.Max( 0, imageArea.Height - padding.Top - padding.Bottom ) );

        Rectangle imageRect = this.PlaceImage( cell, imageArea, size );
        e.Graphics.DrawImage( image, imageRect );
      }

      // The Left and Right areas can use the whole width, which leaves a zero-width text
      // rectangle.
      if( !textRect.IsEmpty && ( textRect.Width > 0 ) )
      {
        string text = this.GetTextCore( value, CellTextFormatInfo.CreateFromCell( cell ), cell );

        if( !string.IsNullOrEmpty( text ) )
        {
          HorizontalAlignment hAlign = style.HorizontalAlignment;

          if( ( hAlign == HorizontalAlignment.Default ) || ( hAlign == HorizontalAlignment.Inherit ) )
            hAlign = cell.GetDefaultHorizontalAlignment();

          // The margin is removed on both sides, then the padding, the same amounts that were
          // added when measuring for BeforeText.
          textRect.Inflate( -GridControl.CellTextMargin, 0 );

          Margins textPadding = this.TextPadding;
          textRect = new Rectangle( textRect.X + textPadding.Left, textRect.Y + textPadding.Top,
            Math.Max( 0, textRect.Width - textPadding.Left - textPadding.Right ), Math.Max( 0, textRect.Height - textPadding.Top - textPadding.Bottom ) );

          // The brush and format are created and disposed for each cell drawn.
          using( Brush brush = new SolidBrush( style.ForeColor ) )
          using( StringFormat format = cell.GetStringFormat( hAlign, style.VerticalAlignment, style.WordWrap, style.ClipPartialLine, style.Trimming ) )
            e.Graphics.DrawString( text, style.Font, brush, textRect, format );
        }
      }

      return true;
    }

    private CellImageFormatInfo CreateImageFormatInfo( Cell cell, StatelessVisualGridElementStyle style )
    {
      GridControl grid = cell.GridControl;
      return new CellImageFormatInfo( cell.FormatProvider, cell.FormatSpecifier, cell.NullValue, cell.NullText,
        ( grid == null ) ? null : grid.Theme, style.BackColor, style.ForeColor );
    }

    /// <summary>
    /// The image's rectangle in its area: stretched, or of its size placed by the alignment (the
    /// cell's alignment when ambient).
    /// </summary>
    private Rectangle PlaceImage( Cell cell, Rectangle area, Size size )
    {
      if( this.ImageStyle == ImageStyle.Stretch )
      {
        // Without aspect ratio, or with a zero dimension, the image fills the whole area. The zero
        // test also avoids dividing by zero.
        if( !this.PreserveImageAspectRatio || ( size.Width == 0 ) || ( size.Height == 0 ) )
          return area;

        // For example, a 40x20 area and a 16x16 image give a scale of min(2.5, 1.25) = 1.25 and a
        // size of 20x20. The size is truncated toward zero.
        double scale = Math.Min( ( double )area.Width / size.Width, ( double )area.Height / size.Height );
        size = new Size( ( int )( size.Width * scale ), ( int )( size.Height * scale ) );
      }

      // CellAmbient matches no case below, so the cell's own alignment is kept.
      ContentAlignment alignment = cell.Alignment;

      switch( this.ImageAlignment )
      {
        case ViewerImageAlignment.TopLeft: alignment = ContentAlignment.TopLeft; break;
        case ViewerImageAlignment.TopCenter: alignment = ContentAlignment.TopCenter; break;
        case ViewerImageAlignment.TopRight: alignment = ContentAlignment.TopRight; break;
        case ViewerImageAlignment.MiddleLeft: alignment = ContentAlignment.MiddleLeft; break;
        case ViewerImageAlignment.MiddleCenter: alignment = ContentAlignment.MiddleCenter; break;
        case ViewerImageAlignment.MiddleRight: alignment = ContentAlignment.MiddleRight; break;
        case ViewerImageAlignment.BottomLeft: alignment = ContentAlignment.BottomLeft; break;
        case ViewerImageAlignment.BottomCenter: alignment = ContentAlignment.BottomCenter; break;
        case ViewerImageAlignment.BottomRight: alignment = ContentAlignment.BottomRight; break;
      }

      int x = area.X;
      int y = area.Y;

      // The ContentAlignment values are single bits, and these masks test the column. An image
      // wider than the area gets a negative offset and overflows both sides evenly.
      if( ( alignment & ( ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter ) ) != 0 )
        x = area.X + ( area.Width - size.Width ) / 2;
      else if( ( alignment & ( ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight ) ) != 0 )
        x = area.Right - size.Width;

      if( ( alignment & ( ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight ) ) != 0 )
        y = area.Y + ( area.Height - size.Height ) / 2;
      else if( ( alignment & ( ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight ) ) != 0 )
        y = area.Bottom - size.Height;

      return new Rectangle( x, y, size.Width, size.Height );
    }

    int ICellViewer.GetFittedWidth( Cell cell )
    {
      string text = this.GetText( cell.Value, cell ) ?? string.Empty;
      Size imageSize = this.ImageSize;

      // The 1x1 bitmap only supplies a Graphics for measuring outside of painting.
      using( Bitmap bitmap = new Bitmap( 1, 1 ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        int width = ( this.ImageArea == ImageArea.AllContent ) ? 0 : ( int )Math.Ceiling( graphics.MeasureString( text, cell.Font ).Width );

        // This uses ImageSize and not the image itself, so with an empty ImageSize the image adds
        // only its padding.
        if( this.ImageArea != ImageArea.None )
          width += imageSize.Width + this.ImagePadding.Left + this.ImagePadding.Right;

        return width + 2 * GridControl.CellTextMargin;
      }
    }

    int ICellViewer.GetFittedHeight( Cell cell, AutoHeightMode mode )
    {
      // Four pixels are added to the font height. The image can only raise the height, never lower
      // it.
      int height = cell.Font.Height + 4;

      if( this.ImageArea != ImageArea.None )
        height = Math.Max( height, this.ImageSize.Height + this.ImagePadding.Top + this.ImagePadding.Bottom );

      return height;
    }

    #endregion

    #region Property bag and events

    /// <summary>
    /// The table is created on the first handler added. RaiseEvent checks the field so that it
    /// never creates an empty table.
    /// </summary>
    protected EventHandlerTable Events
    {
      get
      {
        if( m_events == null )
          m_events = new EventHandlerTable();

        return m_events;
      }
    }

    protected void RaiseEvent( object eventKey, EventArgs e )
    {
      if( m_events == null )
        return;

      Delegate handler = m_events[ eventKey ];

      if( handler != null )
        handler.DynamicInvoke( new object[] { this, e } );
    }

    protected IDictionary Properties
    {
      get
      {
        if( m_properties == null )
          m_properties = new LightHashtable();

        return m_properties;
      }
    }

    /// <summary>
    /// Reading never creates the table. Only Properties does.
    /// </summary>
    protected object GetPropertyValue( object key )
    {
      return ( m_properties == null ) ? null : m_properties[ key ];
    }

    protected void RemovePropertyValue( object key )
    {
      if( m_properties != null )
        m_properties.Remove( key );
    }

    protected bool IsPropertyDefined( object key )
    {
      return ( m_properties != null ) && m_properties.Contains( key );
    }

    #endregion

    /// <summary>
    /// The standard dispose pattern. Subclasses release resources in Dispose(bool).
    /// </summary>
    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool disposing )
    {
    }

    private static readonly object ImageAlignmentPropertyKey = new object();
    private static readonly object ImageAlignmentChangedEventKey = new object();
    private static readonly object ImageAreaPropertyKey = new object();
    private static readonly object ImageAreaChangedEventKey = new object();
    private static readonly object ImagePaddingPropertyKey = new object();
    private static readonly object ImagePaddingChangedEventKey = new object();
    private static readonly object ImageSizePropertyKey = new object();
    private static readonly object ImageSizeChangedEventKey = new object();
    private static readonly object ImageStylePropertyKey = new object();
    private static readonly object ImageStyleChangedEventKey = new object();
    private static readonly object PreserveImageAspectRatioPropertyKey = new object();
    private static readonly object PreserveImageAspectRatioChangedEventKey = new object();

    private Control m_control; // = null
    private ICellViewer m_cellViewer; // = null
    private ICellViewer m_controlViewer; // = null
    private EventHandlerTable m_events; // = null
    private LightHashtable m_properties; // = null
  }

  /// <summary>
  /// Shows dates with the cell's format (the short date pattern when it has none).
  /// </summary>
  public class DateViewer : CellViewerManager
  {
    internal static readonly Type DateViewerType = typeof( DateViewer );

    public DateViewer()
    {
    }

    protected override string GetTextCore( object value, CellTextFormatInfo formatInfo, GridElement gridElement )
    {
      // This applies only when the cell has no format specifier, so FormatSpecifier must not be
      // null here. Otherwise the base formatting applies.
      if( ( value is DateTime ) && ( formatInfo.FormatSpecifier.Length == 0 ) )
        return ( ( DateTime )value ).ToString( "d", formatInfo.FormatProvider );

      return base.GetTextCore( value, formatInfo, gridElement );
    }
  }

  /// <summary>
  /// Shows numbers with the cell's format, right-aligned by the cell's default alignment.
  /// </summary>
  public class NumericViewer : CellViewerManager
  {
    internal static readonly Type NumericViewerType = typeof( NumericViewer );

    public NumericViewer()
    {
    }

    /// <summary>
    /// Shows the values through a numeric text box (its format, colours and buttons).
    /// </summary>
    public NumericViewer( Xceed.Editors.WinNumericTextBox numericTextBox )
      : base( numericTextBox, "Value" )
    {
    }
  }

  /// <summary>
  /// Shows images (an Image, or the bytes of one) over the whole cell.
  /// </summary>
  public class ImageViewer : CellViewerManager
  {
    internal static readonly Type ImageViewerType = typeof( ImageViewer );

    public ImageViewer()
    {
    }

    /// <summary>
    /// Shows the images at the given size.
    /// </summary>
    public ImageViewer( Size imageSize )
    {
      // This goes through Set, so ImageSize counts as defined and ResetImageSize later raises
      // ImageSizeChanged.
      this.ImageSize = imageSize;
    }

    protected override ImageArea DefaultImageArea
    {
      get { return ImageArea.AllContent; }
    }

    protected override ImageStyle DefaultImageStyle
    {
      get { return ImageStyle.Stretch; }
    }

    protected override Image GetImageCore( object value, CellImageFormatInfo formatInfo, GridElement gridElement )
    {
      return ImageViewer.GetImageFromObject( value );
    }

    protected override string GetTextCore( object value, CellTextFormatInfo formatInfo, GridElement gridElement )
    {
      // Empty text makes GetFittedWidth measure nothing, and the Left, Right and BeforeText areas
      // draw no text.
      return string.Empty;
    }

    /// <summary>
    /// The image a value holds: an Image, or the bytes of one (an OLE object header such as the
    /// Northwind pictures', 78 bytes, is skipped); null otherwise.
    /// </summary>
    public static Image GetImageFromObject( object value )
    {
      Image image = value as Image;

      if( image != null )
        return image;

      byte[] bytes = value as byte[];

      if( ( bytes == null ) || ( bytes.Length == 0 ) )
        return null;

      // Offset 0 is tried first, so plain image bytes are read as they are. An offset at or past
      // the end is skipped.
      foreach( int offset in new int[] { 0, 78 } )
      {
        if( offset >= bytes.Length )
          continue;

        try
        {
          // Image.FromStream needs its stream for the image's lifetime, so a Bitmap copy is
          // returned and the stream can be disposed.
          using( System.IO.MemoryStream stream = new System.IO.MemoryStream( bytes, offset, bytes.Length - offset ) )
            return new Bitmap( Image.FromStream( stream ) );
        }
        catch( ArgumentException )
        {
        }
      }

      return null;
    }
  }
}
