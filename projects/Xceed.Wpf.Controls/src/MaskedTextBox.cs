using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Xceed.Wpf.Controls
{
  // ValueRangeTextBox whose text follows Mask through a System.ComponentModel.MaskedTextProvider: typed characters
  // go through CanReplace, Backspace/Delete clear positions, and typing the next literal completes the field
  // (OnAutoCompletingMask, which DateTimeTextBox fills).
  public class MaskedTextBox : ValueRangeTextBox
  {
    public static readonly DependencyProperty MaskProperty = DependencyProperty.Register( "Mask", typeof( string ),
      typeof( MaskedTextBox ), new UIPropertyMetadata( string.Empty, OnMaskChanged ) );

    public string Mask
    {
      get { return ( string )GetValue( MaskProperty ); }
      set { SetValue( MaskProperty, value ); }
    }

    public MaskedTextProvider MaskedTextProvider
    {
      get
      {
        return m_maskedTextProvider;
      }
    }

    internal bool IsForcingMask
    {
      get;
      private set;
    }

    // Sets Mask from the code itself (DateTimeTextBox refuses any other assignment).
    internal void ForceMask( string mask )
    {
      // The flag is only true while this assignment runs, and finally clears it even if the Mask
      // change handler throws.
      this.IsForcingMask = true;
      try
      {
        this.Mask = mask;
      }
      finally
      {
        this.IsForcingMask = false;
      }
    }

    protected virtual void OnAutoCompletingMask( AutoCompletingMaskEventArgs e )
    {
      if( this.AutoCompletingMask != null )
        this.AutoCompletingMask( this, e );
    }

    public event EventHandler<AutoCompletingMaskEventArgs> AutoCompletingMask;

    // Puts text into provider from startPosition over the selection; tentativeCaretIndex is the position after it.
    internal virtual bool CanReplace( MaskedTextProvider provider, string text, int startPosition, int selectionLength, bool rejectInputOnFirstFailure, out int tentativeCaretIndex )
    {
      // Replace takes an inclusive end, so with no selection only the character at startPosition
      // is replaced. A selection of 2 starting at 3 gives an end of 4.
      int endPosition = ( selectionLength == 0 ) ? startPosition : ( startPosition + selectionLength - 1 );
      int testPosition;
      MaskedTextResultHint hint;

      // The end is clamped to the last mask position, so a selection reaching past the mask still
      // replaces what it can.
      bool result = provider.Replace( text, startPosition, Math.Min( endPosition, provider.Length - 1 ), out testPosition, out hint );
      // On success the caret lands after the last position written; on failure it stays at the
      // start.
      tentativeCaretIndex = result ? testPosition + 1 : startPosition;

      if( !result && !rejectInputOnFirstFailure )
        result = hint == MaskedTextResultHint.Success;

      return result;
    }

    internal override void RefreshCurrentText( bool preserveCurrentCaretPosition )
    {
      if( m_maskedTextProvider == null )
      {
        base.RefreshCurrentText( preserveCurrentCaretPosition );
        return;
      }

      string text = this.QueryTextFromValueCore( this.Value );
      // Cleared first, so an empty text leaves every position blank instead of keeping the
      // previous value's characters.
      m_maskedTextProvider.Clear();

      if( !string.IsNullOrEmpty( text ) )
        m_maskedTextProvider.Set( text );

      this.ForceText( m_maskedTextProvider.ToDisplayString(), preserveCurrentCaretPosition );
    }

    // The text without prompts; blank positions read as spaces.
    internal override string GetTextToParse()
    {
      if( m_maskedTextProvider == null )
        return base.GetTextToParse();

      // With nothing typed, the text reads as empty and parses to NullValue rather than to a
      // string of spaces and literals.
      if( m_maskedTextProvider.AssignedEditPositionCount == 0 )
        return string.Empty;

      return m_maskedTextProvider.ToString( true, false, true, 0, m_maskedTextProvider.Length );
    }

    protected override void OnPreviewTextInput( TextCompositionEventArgs e )
    {
      base.OnPreviewTextInput( e );

      if( e.Handled || m_maskedTextProvider == null || string.IsNullOrEmpty( e.Text ) || this.IsReadOnly )
        return;

      // Marked handled before the checks below, so the base TextBox never inserts the text itself;
      // input the mask refuses only beeps.
      e.Handled = true;

      int startPosition = this.SelectionStart;

      // Typing the literal under the caret steps over it.
      if( ( e.Text.Length == 1 ) && ( startPosition < m_maskedTextProvider.Length ) && !m_maskedTextProvider.IsEditPosition( startPosition )
        && ( m_maskedTextProvider[ startPosition ] == e.Text[ 0 ] ) )
      {
        this.CaretIndex = startPosition + 1;
        return;
      }

      // Typing the literal that ends the current field completes it and moves past the literal.
      if( ( e.Text.Length == 1 ) && ( startPosition < m_maskedTextProvider.Length )
        && m_maskedTextProvider.IsEditPosition( startPosition ) && this.TryAutoComplete( e.Text[ 0 ], startPosition ) )
        return;

      // The edit is tried on a copy, so a refused input leaves both the shown text and the
      // provider as they were.
      var provider = ( MaskedTextProvider )m_maskedTextProvider.Clone();
      int caretIndex;

      if( this.CanReplace( provider, e.Text, startPosition, this.SelectionLength, true, out caretIndex ) )
        this.Commit( provider, caretIndex );
      else
        this.Beep();
    }

    private bool TryAutoComplete( char typed, int startPosition )
    {
      // This is the first literal at or after the caret, searching forward; it is -1 when no
      // literal follows.
      int literalPosition = m_maskedTextProvider.FindNonEditPositionFrom( startPosition, true );
      if( literalPosition < 0 || m_maskedTextProvider[ literalPosition ] != typed )
        return false;

      var provider = ( MaskedTextProvider )m_maskedTextProvider.Clone();
      var args = new AutoCompletingMaskEventArgs( provider, startPosition, this.SelectionLength, typed.ToString() );
      this.OnAutoCompletingMask( args );

      // A cancelled event, or one that gave no text, still commits the field as it stands and
      // jumps past the literal.
      if( !args.Cancel && ( args.AutoCompleteText != null ) && ( args.AutoCompleteStartPosition >= 0 ) )
      {
        int testPosition;
        MaskedTextResultHint hint;
        int endPosition = args.AutoCompleteStartPosition + args.AutoCompleteText.Length - 1;

        // When the mask refuses the completion this returns false, and the typed literal then goes
        // through CanReplace like any other character.
        if( !provider.Replace( args.AutoCompleteText, args.AutoCompleteStartPosition, endPosition, out testPosition, out hint ) )
          return false;
      }

      this.Commit( provider, literalPosition + 1 );
      return true;
    }

    protected override void OnPreviewKeyDown( KeyEventArgs e )
    {
      base.OnPreviewKeyDown( e );

      if( e.Handled || m_maskedTextProvider == null || this.IsReadOnly )
        return;

      if( e.Key != Key.Back && e.Key != Key.Delete )
        return;

      e.Handled = true;

      int start = this.SelectionStart;
      int length = this.SelectionLength;

      // Without a selection, Backspace clears the position before the caret and Delete clears the
      // one under it. At the start or end of the text respectively, nothing happens.
      if( length == 0 )
      {
        if( e.Key == Key.Back )
        {
          if( start == 0 )
            return;

          start--;
        }
        else if( start >= m_maskedTextProvider.Length )
        {
          return;
        }

        length = 1;
      }

      var provider = ( MaskedTextProvider )m_maskedTextProvider.Clone();
      for( int i = start; i < start + length && i < provider.Length; i++ )
      {
        // Literals in the range are skipped, so only edit positions become prompts.
        if( provider.IsEditPosition( i ) )
          provider.Replace( provider.PromptChar, i );
      }

      this.Commit( provider, start );
    }

    private void Commit( MaskedTextProvider provider, int caretIndex )
    {
      // The provider is swapped in first, since ForceText does not parse the text back;
      // RefreshValue does that from the new provider at the end.
      m_maskedTextProvider = provider;
      this.ForceText( provider.ToDisplayString(), false );
      // Clamped, since the position past a literal can lie beyond the end of the text.
      this.CaretIndex = Math.Min( caretIndex, this.Text.Length );
      this.RefreshValue();
    }

    private static void OnMaskChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var textBox = ( MaskedTextBox )sender;
      var mask = ( string )e.NewValue;

      // An empty mask drops the provider, and the box falls back to the unmasked behavior of
      // ValueRangeTextBox.
      textBox.m_maskedTextProvider = string.IsNullOrEmpty( mask ) ? null : new MaskedTextProvider( mask, textBox.GetCultureInfo() );
      textBox.RefreshCurrentText( false );
    }

    private MaskedTextProvider m_maskedTextProvider;
  }
}
