/*
 * Provides a Windows Forms combo box that the grid uses both as an in-place cell editor and as a
 * cell painter, drawing list entries and cell values as text, an image, or both. Images come from
 * ImageList and are chosen by matching a value against the ImageMaps entries, while DisplayStyle
 * decides which of text and image are measured and drawn. The ICellEditor members forward every
 * call to a private nested editor object, which handles value conversion and key rules and writes
 * back into the combo box. ActivateControl copies the cell's alignment and trimming into the
 * combo's fields, which OnDrawItem then uses to lay out list entries. PaintCellValue and the
 * fitted-size methods work from the cell alone, turning its value into display text through the
 * data source or item list when one applies.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Xceed.Utils;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Editors;
using Xceed.Validation;

namespace Xceed.Grid.Editors
{
  [ToolboxItem( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class GridComboBox : Xceed.Grid.Controls.ThemedComboBox, ICellEditor, ICellViewer
  {
    public GridComboBox()
      : base()
    {
      // Owner-drawn variable mode routes list painting and sizing through OnDrawItem and
      // OnMeasureItem below. DropDownList is the starting style, and the value and activation
      // rules treat it as choosing from Items rather than typing text.
      base.DrawMode = DrawMode.OwnerDrawVariable;
      this.DropDownStyle = ComboBoxStyle.DropDownList;
      // The nested editor keeps a reference back to this control and reads and writes it for every
      // value and key decision.
      m_cellEditor = new ComboBoxCellEditor( this );
    }

    /// <summary>
    /// Exposes the protected IsInputKey and IsInputChar of the base control, so the nested editor,
    /// which is a separate object, can fall back to the stock combo box behaviour.
    /// </summary>
    internal bool InternalIsInputKey( Keys keyData )
    {
      return this.IsInputKey( keyData );
    }

    internal bool InternalIsInputChar( char charCode )
    {
      return this.IsInputChar( charCode );
    }

    /// <summary>
    /// This is the same instance that the explicit ICellEditor members below forward to, so callers
    /// get identical behaviour through either route.
    /// </summary>
    internal ICellEditor CellEditor
    {
      get { return m_cellEditor; }
    }

    void ICellEditor.SetControlValue( object value, IFormatProvider customFormatProvider )
    {
      m_cellEditor.SetControlValue( value, customFormatProvider );
    }

    object ICellEditor.GetControlValue()
    {
      return m_cellEditor.GetControlValue();
    }

    void ICellEditor.ActivateControl( Xceed.Grid.Cell cell )
    {
      m_cellEditor.ActivateControl( cell );
    }

    bool ICellEditor.IsActivationKey( Keys keyData )
    {
      return m_cellEditor.IsActivationKey( keyData );
    }

    bool ICellEditor.IsActivationChar( char charCode )
    {
      return m_cellEditor.IsActivationChar( charCode );
    }

    bool ICellEditor.IsInputKey( Keys keyData )
    {
      return m_cellEditor.IsInputKey( keyData );
    }

    bool ICellEditor.IsInputChar( char charCode )
    {
      return m_cellEditor.IsInputChar( charCode );
    }

    Control ICellEditor.Control
    {
      get { return m_cellEditor.Control; }
    }

    bool ICellEditor.InPlace
    {
      get { return m_cellEditor.InPlace; }
    }

    bool ICellEditor.HandleActivationClick
    {
      get { return m_cellEditor.HandleActivationClick; }
    }

    int ICellEditor.GetFittedWidth()
    {
      return m_cellEditor.GetFittedWidth();
    }

    int ICellEditor.GetFittedHeight( AutoHeightMode mode )
    {
      return m_cellEditor.GetFittedHeight( mode );
    }

    bool ICellViewer.PaintCellValue( GridPaintEventArgs e, Xceed.Grid.Cell cell )
    {
      // In Image style the text is left empty, so PaintImage draws the image alone; in Text style
      // the image lookup already yields null.
      Image imgToDisplay = this.GetImageToDisplay( cell.Value );
      string text = ( this.DisplayStyle == Xceed.Grid.Editors.DisplayStyle.Image ) ? String.Empty : this.GetTextToPaint( cell );

      StatelessVisualGridElementStyle style = e.DisplayVisualStyle;

      using( StringFormat format = cell.GetStringFormat( style.HorizontalAlignment, style.VerticalAlignment,
         style.WordWrap, style.ClipPartialLine, style.Trimming ) )
      {

        // Shrinks the cell rectangle by one pixel on each side: for example, 100x20 at (10,5)
        // becomes 98x18 at (11,6).
        Rectangle rect = e.DisplayRectangle;

        rect.Width -= 2;
        rect.X += 1;
        rect.Height -= 2;
        rect.Y += 1;

        GridImageBase.PaintImage( e.Graphics, rect, imgToDisplay, this.ImageAlign,
          text, style.Font, style.ForeColor, format );
      }

      return true;
    }

    int ICellViewer.GetFittedWidth( Xceed.Grid.Cell cell )
    {
      // The width is the image width, when images are shown and a list exists, plus the measured
      // text width rounded up and padded by 2. For example, a 16-pixel image and text measuring
      // 40.3 give 16 + 41 + 2 = 59.
      int width = 0;

      // Image
      if( ( this.DisplayStyle != Xceed.Grid.Editors.DisplayStyle.Text ) && ( m_imageList != null ) )
        width += m_imageList.ImageSize.Width;

      // Text
      if( this.DisplayStyle != Xceed.Grid.Editors.DisplayStyle.Image )
      {
        string txtToDisplay = this.GetTextToPaint( cell );

        // Empty text skips measuring, so no graphics object is borrowed from the paint manager.
        if( txtToDisplay.Length > 0 )
        {
          PaintManager paintManager = cell.GridControl.PaintManager;
          // The graphics object is borrowed from the grid's paint manager and handed back in the
          // finally block, even if measuring throws.
          Graphics graphics = paintManager.GetGraphics();

          try
          {
            width += Size.Ceiling( graphics.MeasureString( txtToDisplay, cell.Font ) ).Width + 2;
          }
          finally
          {
            paintManager.ReleaseGraphics();
          }
        }
      }

      return width;
    }

    int ICellViewer.GetFittedHeight( Xceed.Grid.Cell cell, AutoHeightMode mode )
    {
      // Both heights start at -1, so a part that is not shown never wins the Math.Max below.
      int minHeightForText = -1;
      int minHeightForImage = -1;

      // Image
      if( ( this.DisplayStyle != Xceed.Grid.Editors.DisplayStyle.Text ) && ( m_imageList != null ) )
        minHeightForImage = m_imageList.ImageSize.Height;

      // Text
      if( this.DisplayStyle != Xceed.Grid.Editors.DisplayStyle.Image )
      {
        PaintManager paintManager = cell.GridControl.PaintManager;
        Graphics graphics = paintManager.GetGraphics();

        try
        {
          // Text height is measured from a single "W" in the cell font, rounded up plus 2, so it
          // does not depend on the actual text. For example, a 13.6-pixel glyph gives 16.
          minHeightForText = Size.Ceiling( graphics.MeasureString( "W", cell.Font ) ).Height + 2;
        }
        finally
        {
          paintManager.ReleaseGraphics();
        }
      }

      // The taller of text and image wins; for example, text at 16 and a 20-pixel image give 20.
      return Math.Max( minHeightForText, minHeightForImage );
    }


    #region Not Browsable Properties
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new private DrawMode DrawMode
    {
      // ComboBox is alway Ownerdraw in GridContro
      get
      {
        return base.DrawMode;
      }
    }

    #endregion Not Browsable Properties

    #region Overrides

    /// <summary>
    /// Item size depends on DisplayStyle and on whether an ImageList exists. Text only uses the
    /// font height and the measured text width; image only uses the image size; both use the taller
    /// height and the summed widths. For example, a 16x16 image with text measuring 50.4x13.8 gives
    /// 66 wide and 16 high.
    /// </summary>
    protected override void OnMeasureItem( MeasureItemEventArgs e )
    {
      SizeF strSize = e.Graphics.MeasureString( this.GetItemText( this.Items[e.Index] ), this.Font );

      if( this.DisplayStyle == Xceed.Grid.Editors.DisplayStyle.Text ||
        this.ImageList == null )
      {
        e.ItemHeight = this.FontHeight;
        e.ItemWidth = (int)strSize.Width;
      }
      else if( this.DisplayStyle == Xceed.Grid.Editors.DisplayStyle.Image )
      {
        e.ItemHeight = this.ImageList.ImageSize.Height;
        e.ItemWidth = this.ImageList.ImageSize.Width;
      }
      else
      {
        e.ItemHeight = (int)Math.Max( this.ImageList.ImageSize.Height, strSize.Height );
        e.ItemWidth = (int)( this.ImageList.ImageSize.Width + strSize.Width );
      }

      // The base is called after the sizes are set, so MeasureItem handlers see and can adjust
      // these values.
      base.OnMeasureItem( e );
    }

    protected override void OnDrawItem( DrawItemEventArgs e )
    {
      // The background is painted before the index check, so the edit area with no item, which
      // arrives as index -1, still gets its background.
      e.DrawBackground();

      if( e.Index == -1 )
        return;

      // Get the object in the Items collection at e.Index
      object dataItem = this.Items[e.Index];

      // The image is looked up with the item's ValueMember value when one is set
      object txtData = dataItem;
      if( ( this.ValueMember != null ) && ( this.ValueMember.Length > 0 ) )
      {
        txtData = this.FilterItemOnProperty( dataItem, this.ValueMember );
      }

      // Uses the same value-to-image lookup as PaintCellValue, so a list entry shows the same
      // picture as a cell holding that entry's value.
      Image imgToDisplay = this.GetImageToDisplay( txtData );

      string txtToDisplay = String.Empty;
      if( this.DisplayStyle != Xceed.Grid.Editors.DisplayStyle.Image )
        txtToDisplay = this.GetItemText( dataItem );

      using( StringFormat format = new StringFormat() )
      {
        // Alignment and trimming come from the fields that ActivateControl copied from the cell,
        // so entries follow the last activated cell. Before any activation they are MiddleLeft and
        // EllipsisCharacter.
        format.Alignment = GridImageBase.IsLeftAlign( this.m_textAlign ) ? StringAlignment.Near :
          GridImageBase.IsCenterAlign( this.m_textAlign ) ? StringAlignment.Center : StringAlignment.Far;
        format.LineAlignment = GridImageBase.IsTopAlign( this.m_textAlign ) ? StringAlignment.Near :
          GridImageBase.IsMiddleAlign( this.m_textAlign ) ? StringAlignment.Center : StringAlignment.Far;
        format.Trimming = this.m_textTrimming;

        GridImageBase.PaintImage( e.Graphics, e.Bounds, imgToDisplay, this.ImageAlign,
          txtToDisplay, e.Font, e.ForeColor, format );
      }

      base.OnDrawItem( e );
    }

    #endregion Overrides

    #region Public Properties

    /// <summary>
    /// A null list turns off all image drawing and image sizing, whatever DisplayStyle is.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "The list of images that will be used by the GridComboBox when needed." )]
    [DefaultValue( null )]
    public ImageList ImageList
    {
      get { return m_imageList; }
      set { m_imageList = value; }
    }

    /// <summary>
    /// Value-to-image pairs that GetImageToDisplay reads in order; the list object is created with
    /// the control and only its contents change.
    /// </summary>
    [Browsable( false )]
    public ImageMapList ImageMaps
    {
      get { return m_imageMaps; }
    }

    [Category( "Behavior" )]
    [Description( "The alignment of the images in the GridComboBox" )]
    [Localizable( true )]
    [DefaultValue( ContentAlignment.MiddleLeft )]
    public ContentAlignment ImageAlign
    {
      get { return m_imageAlign; }
      set { m_imageAlign = value; }
    }

    /// <summary>
    /// Read-only here; it changes only when a cell activates the editor.
    /// </summary>
    [Browsable( false )]
    public ContentAlignment TextAlign
    {
      get { return m_textAlign; }
    }

    [Browsable( false )]
    public StringTrimming Trimming
    {
      get { return m_textTrimming; }
    }

    [Category( "Appearance" )]
    [Description( "Indicating how the content of the GridComboBox will be displayed." )]
    [DefaultValue( Xceed.Grid.Editors.DisplayStyle.TextAndImage )]
    public DisplayStyle DisplayStyle
    {
      get { return m_displayStyle; }
      set { m_displayStyle = value; }
    }

    #endregion Public Properties

    #region Private Methods

    /// <summary>
    /// Returns the image of the first ImageMap whose Value equals the given value under
    /// object.Equals and whose ImageIndex falls inside the image list. Maps with out-of-range
    /// indexes are skipped rather than failing, and no match yields null.
    /// </summary>
    private Image GetImageToDisplay( object value )
    {
      if( ( this.m_imageList == null ) || ( this.DisplayStyle == Xceed.Grid.Editors.DisplayStyle.Text ) )
        return null;

      int nbImageInImageList = this.m_imageList.Images.Count;

      foreach( ImageMap imgMap in this.m_imageMaps )
      {
        int imgIndex = imgMap.ImageIndex;

        if( ( imgIndex >= 0 ) && ( imgIndex < nbImageInImageList ) && ( object.Equals( imgMap.Value, value ) ) )
          return this.m_imageList.Images[imgIndex];
      }

      return null;
    }

    /// <summary>
    /// Tries two lookups before falling back to the cell's own display text. When data-bound, it
    /// scans Items for the entry whose ValueMember value equals the cell value; when unbound in
    /// DropDownList style, it finds the cell value itself in Items. Both lookups need a
    /// DisplayMember, and a lookup with no match falls through to the fallback.
    /// </summary>
    private string GetTextToPaint( Xceed.Grid.Cell cell )
    {
      if( ( this.DataSource != null ) && ( this.ValueMember.Length > 0 ) )
      {
        if( ( this.DisplayMember != null ) && ( this.DisplayMember.Length > 0 ) )
        {
          foreach( object item in this.Items )
          {
            if( object.Equals( cell.Value, this.FilterItemOnProperty( item, this.ValueMember ) ) )
              return this.GetItemText( item );
          }
        }
      }
      else if( ( this.DropDownStyle == ComboBoxStyle.DropDownList ) &&
          ( this.DisplayMember != null ) && ( this.DisplayMember.Length > 0 ) && ( cell.Value != null ) )
      {
        int itemIndex = this.Items.IndexOf( cell.Value );
        if( itemIndex >= 0 )
          return this.GetItemText( this.Items[itemIndex] );
      }

      return cell.GetDisplayTextCore();
    }


    #endregion Private Methods

    #region Nested Classes

    /// <summary>
    /// Holds the editing state for one GridComboBox, remembering whether the last value set was
    /// null or DBNull so that GetControlValue can hand back the same kind.
    /// </summary>
    private class ComboBoxCellEditor : ICellEditor
    {
      public ComboBoxCellEditor( GridComboBox gridComboBox )
      {
        m_gridComboBox = gridComboBox;
      }

      public void SetControlValue( object value, IFormatProvider customFormatProvider )
      {
        // Both flags are reset first, so an earlier null or DBNull does not carry over to the next
        // value; DBNull is then tested before null.
        m_valueWasNull = false;
        m_valueWasDBNull = false;

        if( value == System.DBNull.Value )
        {
          m_valueWasDBNull = true;
          m_gridComboBox.SelectedItem = null;
          m_gridComboBox.Text = String.Empty;
        }
        else if( value == null )
        {
          m_valueWasNull = true;
          m_gridComboBox.SelectedItem = null;
          m_gridComboBox.Text = String.Empty;
        }
        else if( ( m_gridComboBox.DataSource != null ) && ( m_gridComboBox.ValueMember.Length > 0 ) )
        {
          m_gridComboBox.SelectedValue = value;
        }
        else if( m_gridComboBox.DropDownStyle == ComboBoxStyle.DropDownList )
        {
          m_gridComboBox.SelectedItem = value;
        }
        else
        {
          m_gridComboBox.Text = (string)XceedConvert.ChangeType( value, SystemTypes.StringType, customFormatProvider );
        }
      }

      public object GetControlValue()
      {
        // Special case to handle a Value of null or DBNull
        // Please note that we only need to take care of that if Control's Text
        // did not change after function SetControlValue().
        if( ( m_gridComboBox.Text == String.Empty ) && ( m_valueWasDBNull || m_valueWasNull ) )
        {
          // Only one flag can be true here, because SetControlValue resets both before setting at
          // most one.
          if( m_valueWasNull )
            return null;
          else
            return System.DBNull.Value;
        }

        // The branches follow the same order as SetControlValue, so a value is read back from the
        // same property it was written to.
        if( ( m_gridComboBox.DataSource != null ) && ( m_gridComboBox.ValueMember.Length > 0 ) )
        {
          return m_gridComboBox.SelectedValue;
        }
        else if( m_gridComboBox.DropDownStyle == ComboBoxStyle.DropDownList )
        {
          return m_gridComboBox.SelectedItem;
        }
        else
        {
          return m_gridComboBox.Text;
        }
      }

      /// <summary>
      /// Copies the cell's alignment and trimming into the combo box for OnDrawItem and the
      /// TextAlign and Trimming properties; the value is not touched here.
      /// </summary>
      public void ActivateControl( Xceed.Grid.Cell cell )
      {
        m_gridComboBox.m_textAlign = cell.Alignment;
        m_gridComboBox.m_textTrimming = cell.Trimming;
      }

      /// <summary>
      /// The keys that start editing depend on the style. DropDownList uses the navigation keys,
      /// Enter and the letters A to Z; Simple uses none; other styles use F4 and Alt with Up or
      /// Down. Matching is exact, so a letter with Shift held does not match.
      /// </summary>
      public bool IsActivationKey( Keys keyData )
      {
        if( m_gridComboBox.DropDownStyle == ComboBoxStyle.DropDownList )
        {
          return Array.IndexOf( DropDownListActivationKeys, keyData ) != -1;
        }
        else if( m_gridComboBox.DropDownStyle == ComboBoxStyle.Simple )
        {
          return false;
        }
        else
        {
          return Array.IndexOf( DropDownActivationKeys, keyData ) != -1;
        }
      }

      public bool IsActivationChar( char charCode )
      {
        // In DropDownList no character starts editing, because letters there arrive through
        // IsActivationKey instead. Other styles start on any non-control character.
        if( m_gridComboBox.DropDownStyle == ComboBoxStyle.DropDownList )
          return false;

        return !Char.IsControl( charCode );
      }

      public bool IsInputKey( Keys keyData )
      {
        //disable Left and Right arrow keys navigation between cells
        if( ( keyData == Keys.Left ) || ( keyData == Keys.Right ) )
          return false;

        // All other keys are decided by the stock combo box.
        return m_gridComboBox.InternalIsInputKey( keyData );
      }

      public bool IsInputChar( char charCode )
      {
        return m_gridComboBox.InternalIsInputChar( charCode );
      }

      public Control Control
      {
        get { return m_gridComboBox; }
      }

      public bool InPlace
      {
        get { return true; }
      }

      public bool HandleActivationClick
      {
        get { return true; }
      }

      public int GetFittedWidth()
      {
        return -1;
      }

      public int GetFittedHeight( AutoHeightMode mode )
      {
        return m_gridComboBox.PreferredHeight + 1;
      }

      private GridComboBox m_gridComboBox;
      /// <summary>
      /// Each flag is true only when the last SetControlValue received null or DBNull respectively;
      /// GetControlValue reads them.
      /// </summary>
      private bool m_valueWasNull;
      private bool m_valueWasDBNull;

      /// <summary>
      /// keyData must equal an entry exactly, modifiers included.
      /// </summary>
      static private readonly Keys[] DropDownActivationKeys = new Keys[]
      {
        Keys.F4,
        Keys.Up | Keys.Alt,
        Keys.Down | Keys.Alt
      };

      static private readonly Keys[] DropDownListActivationKeys = new Keys[]
      {
        Keys.Up,
        Keys.Down,
        Keys.PageUp,
        Keys.PageDown,
        Keys.Home,
        Keys.End,
        Keys.Enter,
        Keys.A, Keys.B, Keys.C, Keys.D, Keys.E, Keys.F, Keys.G, Keys.H, Keys.I,
        Keys.J, Keys.K, Keys.L, Keys.M, Keys.N, Keys.O, Keys.P, Keys.Q, Keys.R,
        Keys.S, Keys.T, Keys.U, Keys.V, Keys.W, Keys.X, Keys.Y, Keys.Z
      };
    }
    #endregion Nested Classes

    #region Private Data Members

    private ImageList m_imageList;
    private ImageMapList m_imageMaps = new ImageMapList();
    private ComboBoxCellEditor m_cellEditor;
    private ContentAlignment m_imageAlign = ContentAlignment.MiddleLeft;
    private ContentAlignment m_textAlign = ContentAlignment.MiddleLeft;
    private StringTrimming m_textTrimming = StringTrimming.EllipsisCharacter;
    private Xceed.Grid.Editors.DisplayStyle m_displayStyle = Xceed.Grid.Editors.DisplayStyle.TextAndImage;
    #endregion Private Data Members
  }
}
