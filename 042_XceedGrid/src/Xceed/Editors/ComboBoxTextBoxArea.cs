using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Utils.Drawing;
using Xceed.UI;
using Xceed.Grid;
using Xceed.Grid.Viewers;
using Xceed.Grid.Collections;
using Xceed.Validation;

namespace Xceed.Editors
{
   public class ComboBoxTextBoxArea : TextBoxArea, ICloneable
   {
      #region Constructors

      [System.Obsolete( "The ComboBoxTextBoxArea( WinComboBox ) constructor is obsolete and has been replaced by the ComboBoxTextBoxArea() constructor." )]
      [System.ComponentModel.EditorBrowsableAttribute( System.ComponentModel.EditorBrowsableState.Never )]
      public ComboBoxTextBoxArea( WinComboBox winComboBox ) : this()
      {
      }

      public ComboBoxTextBoxArea()
      {
         // The text shown is driven by the list items, so masking is turned off.
         this.SetSupportsMasking( false );
      }

      protected ComboBoxTextBoxArea( ComboBoxTextBoxArea template )
         : base( template )
      {
      }

      #endregion

      #region ICloneable Members

      public override object Clone()
      {
         return new ComboBoxTextBoxArea( this );
      }

      #endregion

      #region TextBoxArea Properties

      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      [Browsable( false )]
      public new string Mask
      {
         get
         {
            return base.Mask;
         }
      }

      /// <summary>
      /// The mask can only be changed internally through InternalSetMask; public setting always
      /// throws.
      /// </summary>
      protected override void SetMaskCore( string mask )
      {
         throw new System.InvalidOperationException( "The mask of the TextBoxArea of the WinComboBox cannot be modified." );
      }

      internal void InternalSetMask( string mask )
      {
         base.SetMaskCore( mask );
      }

      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      [Browsable( false )]
      public new char MaskPromptChar
      {
         get
         {
            return base.MaskPromptChar;
         }
      }

      #endregion TextBoxArea Properties

      #region Protected Methods

      /// <summary>
      /// The arrow and paging keys are claimed as input keys so that they reach OnKeyDown instead
      /// of moving focus.
      /// </summary>
      protected override bool IsInputKey( Keys keyData )
      {
         if( this.IsDropDownCommandKey( keyData ) )
         {
            return true;
         }

         switch( keyData )
         {
            case Keys.Up:
            case Keys.Down:
            case Keys.PageUp:
            case Keys.PageDown:
               return true;
         }

         return base.IsInputKey( keyData );
      }

      protected override void WndProc( ref Message m )
      {
         switch( m.Msg )
         {
            case 0x20A:  // WM_MOUSEWHEEL
               // LParam carries the cursor in screen coordinates, so it is converted to client
               // coordinates before the event is raised.
               Point mousePosition = new Point( (int)m.LParam );
               mousePosition = PointToClient( mousePosition );
               int value = (int)m.WParam;
               // The wheel delta is the signed high word of WParam; the short cast keeps a
               // downward scroll negative (for example 0xFF880000 gives -120), which the loops in
               // OnMouseWheel rely on.
               value = ( short )( ( value >> 16 ) & 0xFFFF );
               this.OnMouseWheel( new MouseEventArgs( MouseButtons.None, 0, mousePosition.X, mousePosition.Y, value ) );
               // Zero marks the message as handled; base.WndProc is not called for it, so the
               // default wheel handling never runs.
               m.Result = System.IntPtr.Zero;

               break;

            // When text is pasted at the end of the current text while SearchMode 
            // is FullText and AllowFreeText is enabled, the default procedure is 
            // done first and then PerformSearchFullText() is triggered.
            case 0x0302:  // WM_PASTE
               WinComboBox parentWinTextBox = this.ParentWinTextBox;

               // This is evaluated before the default paste runs, because afterwards the selection
               // and text already reflect the pasted content and the caret is always at the end.
               bool performFullTextSearch =
                  parentWinTextBox.SearchMode == SearchMode.FullText
                  && parentWinTextBox.AllowFreeText == true
                  && ( this.SelectionStart + this.SelectionLength ) == this.Text.Length;

               // The default paste must run first so that this.Text holds the pasted result when
               // the search runs on it.
               base.WndProc( ref m );

               if( performFullTextSearch )
               {
                  this.PerformSearchFullText( this.Text );
               }

               break;

            default:
               base.WndProc( ref m );
               break;
         }
      }

      protected override void PaintBordersCore( Graphics graphics, Rectangle windowRectangle )
      {
         base.PaintBordersCore( graphics, windowRectangle );

         // The image is drawn over the border area after the base borders, and only when a
         // position is set and an image is available.
         if( this.ParentWinTextBox.ImagePosition == ImagePosition.None )
            return;

         Image toPaint = this.GetImageToPaint();

         if( toPaint == null )
            return;

         // Calculate the area where the image is to be painted.
         Rectangle WINDOWRECTANGLE = this.CalculateImageArea( windowRectangle );

         if( WINDOWRECTANGLE.IsEmpty )
            return;

         // Save the state of the graphics before invoking PaintImage()
         GraphicsContainer container = graphics.BeginContainer();

         try
         {
            // Clip the drawable area of the graphics
            graphics.SetClip( WINDOWRECTANGLE, System.Drawing.Drawing2D.CombineMode.Intersect );

            // Move the starting point of the graphics to the rectangle
            // This is to make using the points of the rectangle easier.
            graphics.TranslateTransform( WINDOWRECTANGLE.Left, WINDOWRECTANGLE.Top );

            // Call PaintImage with a drawing rectangle that always has 0 for Top and Left.
            this.PaintImage(
               graphics,
               new Rectangle( Point.Empty, WINDOWRECTANGLE.Size ),
               toPaint );
         }
         finally
         {
            // Restore the previous state of the graphics
            graphics.EndContainer( container );
         }
      }

      protected virtual void PaintImage( Graphics graphics, Rectangle destinationRectangle, Image image )
      {
         // DrawTool references.
         WinComboBox combobox = this.ParentWinTextBox;
         Size imageSize = combobox.ImageSize;
         Margins imagePadding = combobox.ImagePadding;
         Size drawnImageSize = image.Size;
         ImageStyle style = combobox.ImageStyle;
         ContentAlignment alignment = combobox.ImageAlignment;
         bool preserveAspectRatio = combobox.PreserveImageAspectRatio;

         // An explicit ImageSize only applies when a style is set; otherwise the image keeps its
         // own size.
         if( !imageSize.IsEmpty && style != ImageStyle.None )
         {
            // If the image has a size, it is because the user explictly
            // sets the size of the image, or the image member via
            // the QueryImage event handler. Then the user explictly
            // sets the ImageSize, we do respect that.

            if( preserveAspectRatio )
            {
               // When the ImageSize and Style are specified, and 
               // Stretch with PreserveAspectFit is enabled, the aspect ratio
               // of the current image is calculated so that the drawn image
               // preserves that ratio while having for height or width the 
               // value specified in ImageSize.
               drawnImageSize = DrawTool.GetAspectRatioSize( imageSize, image.Size );
            }
            else
            {
               // When ImageSize and Style are specified, and 
               // Stretch with PreserveAspectFit is NOT enabled, the image
               // will keep exactly the height and width specified by ImageSize.
               drawnImageSize = imageSize;
            }
         }

         DrawTool.DrawImage(
            graphics,
            destinationRectangle,
            image,
            alignment,
            style,
            true,
            1,
            preserveAspectRatio,
            drawnImageSize );
      }

      protected override void OnMouseWheel( MouseEventArgs e )
      {
         WinComboBox combobox = this.ParentWinTextBox;

         if( combobox == null )
         {
            base.OnMouseWheel( e );
            return;
         }

         // Show the dropdown selection change when scrolling
         // the mouse in the editing area of the combobox. 

         ListBoxGrid grid = this.ParentWinTextBox.DropDownControl as ListBoxGrid;

         // When closed, the wheel changes the selected item; when open, it only scrolls the list
         // without changing the selection.
         if( combobox.DroppedDown == false )
         {
            if( grid.RowSelectorPane.ParentGrid.GetSortedDataRowCount( false ) > 0 )
            {
               string formattedText = this.FormatToEditText( this.RawText );
               // The selection is first synchronized with the current text so that the move starts
               // from the matching item.
               combobox.SetSelectedIndexCore( combobox.Find( formattedText ) );

               int i = e.Delta;

               // Each 120 units of delta is one notch; a delta of 240 moves two rows, and any
               // remainder under 120 is ignored.
               for( ; i >= 120; i -= 120 )
               {
                  // Add null checking
                  if( grid.CurrentRow == null )
                  {
                     // With no current row the first sorted row becomes current instead of moving,
                     // so one notch with no current row only selects the first row.
                     grid.CurrentRow = grid.GetSortedDataRows( true )[ 0 ];
                  }
                  else
                  {
                     grid.MoveCurrentRow( VerticalDirection.Up, GridSection.Current );
                  }

                  grid.SynchComboBoxSelectedIndex();
                  this.SelectAll();
               }

               for( ; i <= -120; i += 120 )
               {
                  // Add null checking
                  if( grid.CurrentRow == null )
                  {
                     grid.CurrentRow = grid.GetSortedDataRows( true )[ 0 ];
                  }
                  else
                  {
                     grid.MoveCurrentRow( VerticalDirection.Down, GridSection.Current );
                  }
                  grid.SynchComboBoxSelectedIndex();
                  this.SelectAll();
               }
            }
         }
         else
         {
            // The ListBoxGrid should scroll itself when the mouse is scrolled over it.
            if( grid.RowSelectorPane.ParentGrid.GetSortedDataRowCount( false ) > 0 )
            {
               int i = e.Delta;

               for( ; i >= 120; i -= 120 )
               {
                  grid.Scroll( ScrollDirection.Up );
               }

               for( ; i <= -120; i += 120 )
               {
                  grid.Scroll( ScrollDirection.Down );
               }
            }
         }

         // The base handler is still called after the list has been moved, so wheel listeners on
         // this control are raised.
         base.OnMouseWheel( e );
      }

      protected override void OnKeyDown( KeyEventArgs e )
      {
         base.OnKeyDown( e );

         if( e.Handled )
            return;

         // Check if the keystroke is bound to a dropdown command.
         if( this.IsDropDownCommandKey( e.KeyData ) || e.Alt )
            return;

         Keys key = e.KeyCode;

         switch( key )
         {
            // Page Up moves one page up, or to the first row when Control is held.
            case Keys.Prior:
               {
                  WinComboBox combobox = this.ParentWinTextBox;
                  if( combobox == null )
                     return;

                  string formattedText = this.FormatToEditText( this.RawText );
                  // The selection is synchronized with the current text before moving, so
                  // navigation starts from the typed item.
                  combobox.SetSelectedIndexCore( combobox.Find( formattedText ) );

                  ListBoxGrid grid = combobox.DropDownControl as ListBoxGrid;

                  // Add null checking
                  if( grid.CurrentRow == null && grid.RowSelectorPane.ParentGrid.GetSortedDataRowCount( false ) > 0 )
                  {
                     grid.CurrentRow = grid.GetSortedDataRows( true )[ 0 ];
                  }
                  else
                  {
                     // Fix for Top of dropdown not showing when combo not droped
                     if( combobox.DroppedDown && grid.SelectedRows.Count > 0 )
                     {
                        grid.CurrentRow = grid.SelectedRows[ 0 ];
                     }

                     if( e.Control )
                     {
                        grid.MoveCurrentRow( VerticalDirection.Top, GridSection.Current );
                     }
                     else
                     {
                        grid.MoveCurrentRow( VerticalDirection.PageUp, GridSection.Current );
                     }
                  }

                  // The combo's selected index follows the grid's current row, and the whole text
                  // is selected so the next keystroke replaces it.
                  grid.SynchComboBoxSelectedIndex();
                  this.SelectAll();

                  e.Handled = true;
               }
               break;

            // Page Down mirrors Page Up: one page down, or to the last row with Control.
            case Keys.Next:
               {
                  WinComboBox combobox = this.ParentWinTextBox;
                  if( combobox == null )
                     return;

                  string formattedText = this.FormatToEditText( this.RawText );
                  combobox.SetSelectedIndexCore( combobox.Find( formattedText ) );

                  ListBoxGrid grid = combobox.DropDownControl as ListBoxGrid;

                  // Add null checking
                  if( grid.CurrentRow == null && grid.RowSelectorPane.ParentGrid.GetSortedDataRowCount( false ) > 0 )
                  {
                     grid.CurrentRow = grid.GetSortedDataRows( true )[ 0 ];
                  }
                  else
                  {
                     // Fix for Top of dropdown not showing when combo not droped
                     if( combobox.DroppedDown && grid.SelectedRows.Count > 0 )
                     {
                        grid.CurrentRow = grid.SelectedRows[ 0 ];
                     }

                     if( e.Control )
                     {
                        grid.MoveCurrentRow( VerticalDirection.Bottom, GridSection.Current );
                     }
                     else
                     {
                        grid.MoveCurrentRow( VerticalDirection.PageDown, GridSection.Current );
                     }
                  }

                  grid.SynchComboBoxSelectedIndex();
                  this.SelectAll();

                  e.Handled = true;
               }
               break;

            // Up and Down move one row, following the same steps as the paging keys.
            case Keys.Up:
               {
                  WinComboBox combobox = this.ParentWinTextBox;
                  if( combobox == null )
                     return;

                  string formattedText = this.FormatToEditText( this.RawText );
                  combobox.SetSelectedIndexCore( combobox.Find( formattedText ) );

                  ListBoxGrid grid = combobox.DropDownControl as ListBoxGrid;

                  // Add null checking
                  if( grid.CurrentRow == null && grid.RowSelectorPane.ParentGrid.GetSortedDataRowCount( false ) > 0 )
                  {
                     grid.CurrentRow = grid.GetSortedDataRows( true )[ 0 ];
                  }
                  else
                  {
                     // Fix for Top of dropdown not showing when combo not droped
                     if( combobox.DroppedDown && grid.SelectedRows.Count > 0 )
                     {
                        grid.CurrentRow = grid.SelectedRows[ 0 ];
                     }

                     grid.MoveCurrentRow( VerticalDirection.Up, GridSection.Current );
                  }

                  grid.SynchComboBoxSelectedIndex();
                  this.SelectAll();

                  e.Handled = true;
               }
               break;

            case Keys.Down:
               {
                  WinComboBox combobox = this.ParentWinTextBox;
                  if( combobox == null )
                     return;

                  string formattedText = this.FormatToEditText( this.RawText );
                  combobox.SetSelectedIndexCore( combobox.Find( formattedText ) );

                  ListBoxGrid grid = combobox.DropDownControl as ListBoxGrid;

                  // Add null checking
                  if( grid.CurrentRow == null && grid.RowSelectorPane.ParentGrid.GetSortedDataRowCount( false ) > 0 )
                  {
                     grid.CurrentRow = grid.GetSortedDataRows( true )[ 0 ];
                  }
                  else
                  {
                     // Fix for Top of dropdown not showing when combo not droped
                     if( combobox.DroppedDown && grid.SelectedRows.Count > 0 )
                     {
                        grid.CurrentRow = grid.SelectedRows[ 0 ];
                     }

                     grid.MoveCurrentRow( VerticalDirection.Down, GridSection.Current );
                  }

                  grid.SynchComboBoxSelectedIndex();
                  this.SelectAll();

                  e.Handled = true;
               }
               break;
         }
      }

      protected override void OnKeyPress( KeyPressEventArgs e )
      {
         base.OnKeyPress( e );

         WinComboBox parentWinTextBox = this.ParentWinTextBox;
         if( parentWinTextBox == null )
            return;

         // When the user is currently typing characters, the default behavior 
         // of the TextBox is to move the current selection and delete all characters on the 
         // right. When SearchMode is FullText and AllowFreeText is enabled this O.S. behavior 
         // must be overwritten to trigger the PerformSearchFullText(). Then, after the default 
         // procedure is done, the search can be performed.
         if( e.Handled == true )
         {
            if( ( parentWinTextBox.SearchMode == SearchMode.FullText )
               && ( parentWinTextBox.AllowFreeText == true )
               && ( Char.IsControl( e.KeyChar ) == false )
               && ( parentWinTextBox.DropDownControl.RowSelectorPane.ParentGrid.GetSortedDataRowCount( false ) > 0 ) )
            {
               this.PerformSearchFullText( this.Text );
            }
            return;
         }

         // When one of the Search Modes has been activated.
         if( ( parentWinTextBox.SearchMode == SearchMode.None )
               || ( parentWinTextBox.AllowFreeText == true )
               || ( Char.IsControl( e.KeyChar ) && ( e.KeyChar != '\b' ) )
               || ( parentWinTextBox.DropDownControl.RowSelectorPane.ParentGrid.GetSortedDataRowCount( false ) == 0 ) )
         {
            return;
         }

         ReadOnlyDataRowList sortedRows;
         // A space with nothing selected selects the first sorted row instead of being typed.
         if( e.KeyChar == ' ' && parentWinTextBox.SelectedIndex == -1 )
         {
            // when pressing space and nothing is selected, we do nothing unless the first
            // item in the row needs to be selected

            sortedRows = parentWinTextBox.DropDownControl.GetSortedDataRows( true ); // Clean list
            parentWinTextBox.SetSelectedIndexCore(sortedRows[ 0 ].Index);
            e.Handled = true;
            return;
         }

         string searchText;
         if( e.KeyChar == '\b' && parentWinTextBox.SearchMode == SearchMode.FullText )
         {
            searchText = string.Empty;

            // Performs differently depends on the status of the selection:
            // 1 - When text is selected, then backspace number one instance of 
            // selection start has come just before start of selected text
            // Therefore we need the substring of the text itself
            // substring of 0 to ( selection start - 1 ). 
            // 2 - When text is not selected, then backspace has come
            // just after selection start. Therefore we need the substring
            // of the text itself substring of 0 to ( text length - 1 ).

            if( this.SelectionLength > 0 )
            {
               // When the selection starts at 0, the search text stays empty.
               if( this.SelectionStart > 0 )
               {
                  // With a selection, the backspace removes the character before the selection as
                  // well, so the search text stops one character before SelectionStart; for
                  // "abcde" with "cde" selected, SelectionStart is 2 and the search text is "a".
                  searchText = this.Text.Substring( 0, this.SelectionStart - 1 );
               }
            }
            else if( this.Text.Length > 0 )
            {
               // With no selection the last character is dropped, which assumes the caret is at
               // the end of the text.
               searchText = this.Text.Substring( 0, this.Text.Length - 1 );
            }

            this.PerformSearchFullText( searchText );
            e.Handled = true;
            return;
         }

         // To improve performance, we do not use the 
         // WinComboBox ListSearch() method. The latter has to
         // re-evaluate the DisplayMemberProperty, which can be
         // relatively expensive.

         SearchMode searchMode = parentWinTextBox.SearchMode;
         switch( searchMode )
         {
            case SearchMode.FirstChar:
               this.PerformSearchFirstChar( e.KeyChar );
               break;
            case SearchMode.FullText:

               // default assumes there is no selection
               searchText = e.KeyChar.ToString();

               if( ( this.SelectionLength > 0 )
                  && ( this.SelectionStart > 0 ) )
               {
                  // Only the text before the selection is kept, since typing replaces the selected
                  // part; a selection starting at 0 leaves just the typed character.
                  searchText = this.Text.Substring( 0, this.SelectionStart ) + e.KeyChar.ToString();
               }

               // Fix for replacing selected text crashing

               this.PerformSearchFullText( searchText );
               break;
         }

         // Marking the key handled stops the text box from inserting the character itself; the
         // text comes from the selected item instead.
         e.Handled = true;
      }

      protected override void OnRawTextChanged( System.EventArgs e )
      {
         WinComboBox combobox = this.ParentWinTextBox;

         // Only an exact match selects an item, so partially typed text leaves the selection at
         // whatever Find returns for no match.
         int formatToEditIndex = combobox.Find(
            this.FormatToEditText( this.RawText ),
            WinComboBox.SearchPattern.Exact,
            combobox.CompareType );

         combobox.SetSelectedIndexCore( formatToEditIndex );

         // We need to call this after we verify in the winComboBox to verify if the text is allready selected
         // so that we ensure that we can validate the text and be synchronized with the combobox parent
         base.OnRawTextChanged( e );
      }
      #endregion

      #region Protected Virtual Methods

      protected override void ValidateTextCore( string editText, bool fullValidation )
      {
         WinComboBox combobox = this.ParentWinTextBox;
         if( combobox == null )
            return;

         // We do not want to attempt to validate the text entry
         // if the combo box is being initialized.

         if( combobox.InBatchInitialization == true )
            return;

         base.ValidateTextCore( editText, fullValidation );

         if( fullValidation == true )
         {
            // With free text off, only an empty string or text that Find matches is accepted;
            // anything else throws.
            if( ( combobox.AllowFreeText == false ) && ( editText != string.Empty ) )
            {
               // if not a match with the ComboBoxItem, throw validation
               if( combobox.Find( editText ) == -1 )
               {
                  throw new System.InvalidOperationException(
                     "When AllowFreeText is set to False, the text can only be set "
                     + "to an empty string or to a matching ComboBoxItem, formatted "
                     + "using the current DisplayFormat." );
               }
            }
         }
      }

      #endregion

      #region Internal Properties

      internal WinComboBox ParentWinTextBox
      {
         get
         {
            return this.Parent as WinComboBox;
         }
      }

      #endregion

      #region Internal Methods

      internal string GetDisplayText( string rawText )
      {
         return this.FormatToDisplayText( rawText );
      }

      internal string GetEditText( string rawText )
      {
         return this.FormatToEditText( rawText );
      }

      internal Image GetImageToPaint()
      {
         WinComboBox combobox = this.ParentWinTextBox;

         Image toPaint = null;
         string imageMember = combobox.ImageMember;

         // The item's image member is read first, then QueryImage may replace it, including with
         // null.
         if( imageMember != String.Empty )
         {
            ComboBoxItem item = combobox.SelectedItem;
            if( item != null )
            {
               toPaint = ImageViewer.GetImageFromObject( item[ imageMember ] );
            }
         }

         QueryImageEventArgs qimArgs = new QueryImageEventArgs( toPaint );
         combobox.OnQueryImage( qimArgs );

         toPaint = qimArgs.Image;

         return toPaint;
      }

      internal void InternalValidateText( string editText, bool fullValidation )
      {
         base.ValidateText( editText, fullValidation );
      }

      #endregion

      #region Private Methods

      private Rectangle CalculateImageArea( Rectangle windowRectangle )
      {
         WinComboBox combobox = this.ParentWinTextBox;
         ImagePosition imagePosition = combobox.ImagePosition;

         if( imagePosition == ImagePosition.None )
            return Rectangle.Empty;

         Margins padding = combobox.ImagePadding;
         Size imageSize = combobox.ImageSize;

         // The area spans the window height minus top and bottom padding and is ImageSize wide;
         // for a 20-high window with padding 2 and 3 it is 15 high starting at top + 2.
         int top = windowRectangle.Top + padding.Top;

         int left;
         if( imagePosition == ImagePosition.Right )
         {
            // On the right, the image ends Right padding before the window's right edge.
            left = windowRectangle.Right - padding.Right - imageSize.Width;
         }
         else
         {
            left = windowRectangle.Left + padding.Left;
         }

         return new Rectangle(
            left,
            top,
            imageSize.Width,
            windowRectangle.Height - padding.Bottom - padding.Top );
      }

      private string getFirstDisplayColumnName()
      {
         WinComboBox parentWinTextBox = this.ParentWinTextBox;

         if( parentWinTextBox == null )
            return null;

         GridControl grid = this.ParentWinTextBox.DropDownControl as GridControl;

         if( grid == null )
            return null;

         // Finds the first name between a pair of percent signs in DisplayFormat that matches a
         // column in the drop-down grid; empty "%%" pairs are skipped.
         string displayFormat = parentWinTextBox.DisplayFormat;
         int formatLenght = displayFormat.Length;

         for( int index = 0; index < formatLenght; index++ )
         {
            if( index < 0 )
               break;

            // The search restarts from every index, so each percent sign is tried as an opening
            // one in turn.
            int indexName = displayFormat.IndexOf( "%", index );

            if( indexName < 0
               || indexName + 1 > formatLenght )
               break;

            int indexEnd = displayFormat.IndexOf( "%", indexName + 1 );

            if( indexEnd < 0 )
               break;

            if( indexName + 1 != indexEnd )
            {
               string columnName = displayFormat.Substring( indexName + 1, indexEnd - indexName - 1 );

               // Fix for crash when first search Name not exist
               try
               {
                  if( grid.Columns[ columnName ] != null )
                     return columnName;
               }
               catch
               {
               }
            }
         }

         return null;
      }

      /// <summary>
      /// This method searches next rows that begin by the typed char and select the next one.
      /// When operation finish at the end or the begin, return to the begin if
      /// a row is founded else nothing append.
      /// </summary>
      private void PerformSearchFirstChar( char firstChar )
      {
         WinComboBox combobox = this.ParentWinTextBox;
         if( combobox == null )
            return;

         string columnName = this.getFirstDisplayColumnName();

         if( columnName != null
            && columnName.Length > 0 )
         {
            GridControl grid = combobox.DropDownControl as GridControl;

            // Fix for get not replicated and sorted
            ReadOnlyDataRowList sortedRows = grid.GetSortedDataRows( true ); // Clean list

            // The search starts on the row after the selected one in sorted order, wrapping to the
            // first row after the last one.
            int selectedIndex = combobox.SelectedIndex;
            int firstDataRowIndex = sortedRows[ 0 ].Index;
            int indexBegin = firstDataRowIndex;

            int findIndex = -1;

            if( selectedIndex > -1 )
            {
               int currentRowIndex = sortedRows.IndexOf( grid.DataRows[ selectedIndex ] );
               int nextRowIndex = currentRowIndex + 1;

               // there is rows after current
               if( nextRowIndex < sortedRows.Count )
               {
                  indexBegin = sortedRows[ nextRowIndex ].Index;
               }
               else
               {
                  indexBegin = firstDataRowIndex;
               }
            }

            findIndex = combobox.Find( firstChar.ToString(), indexBegin, columnName, WinComboBox.SearchPattern.StartsWith, combobox.CompareType );

            // If nothing matches after the start row, the search runs again from the first row, so
            // repeated presses cycle through matching rows.
            if( indexBegin != firstDataRowIndex && findIndex < 0 )
            {
               findIndex = combobox.Find( firstChar.ToString(), firstDataRowIndex, columnName, WinComboBox.SearchPattern.StartsWith, combobox.CompareType );
            }

            // if match with one find
            if( findIndex >= 0 )
            {
               combobox.SetSelectedIndexCore( findIndex );
            }
         }
      }

      private void PerformSearchFullText( string text )
      {
         WinComboBox combobox = this.ParentWinTextBox;
         if( combobox == null )
            return;

         int find = combobox.Find( text, WinComboBox.SearchPattern.StartsWith, combobox.CompareType );

         // With no match the selection and text are left untouched, so free text stays as typed.
         if( find == -1 )
            return;

         combobox.SetSelectedIndexCore( find );

         // The part of the matched item's text beyond what was typed gets selected; typing "ap"
         // that selects "apple" gives 5 - 2 = 3 selected characters, starting at index 2.
         int selectionLength = this.Text.Length - text.Length;

         // do not want to perform this if
         // backspace was pressed in order
         // to give focus to the end of the
         // typed text
         if( selectionLength > 0 )
         {
            // this must be done before the
            // selection length, otherwise
            // nothing will be selected 
            this.SelectionStart = text.Length;
         }

         this.SelectionLength = selectionLength;
      }

      #endregion
   }
}
