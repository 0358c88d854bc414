/*
 * Implements the search box of a DataGridControl. It registers itself with the parent grid's
 * SearchingManager when the ParentDataGridControl property changes, then forwards typed text,
 * navigation commands and its start delay to that manager. It exposes read-only state flags whose
 * setters are internal. Next, Previous, ClearSearch and CloseSearch are bound per instance, and
 * each CanExecute handler requires an attached grid, which lets the Executed handlers dereference
 * it. Focus and the watermark text are managed through the inner text boxes held in m_textBox and
 * m_watermarkTextBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Controls;
using Xceed.Wpf.DataGrid.Export;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class SearchControl : Control
  {
    /// <summary>
    /// Declared with DataGridCommands as owner type; Next and Previous get F3 and Shift+F3 gestures
    /// at the end of the static constructor.
    /// </summary>
    public static readonly RoutedCommand Next;
    public static readonly RoutedCommand Previous;
    public static readonly RoutedCommand ClearSearch;

    public static readonly DependencyProperty SearchStartDelayProperty;
    public static readonly DependencyProperty WatermarkProperty;
    public static readonly DependencyProperty WatermarkWhenNotFocusedProperty;
    /// <summary>
    /// Read-only properties keep their keys private and expose internal or private Set and Clear
    /// methods instead, so outside code can only read them through the public DependencyProperty.
    /// </summary>
    private static readonly DependencyPropertyKey IsSearchingPropertyKey;
    public static readonly DependencyProperty IsSearchingProperty;
    private static readonly DependencyPropertyKey IsPreviousSearchEndedPropertyKey;
    public static readonly DependencyProperty IsPreviousSearchEndedProperty;
    private static readonly DependencyPropertyKey IsNextSearchEndedPropertyKey;
    public static readonly DependencyProperty IsNextSearchEndedProperty;
    internal static readonly DependencyProperty IsDefaultControlProperty;
    private static readonly DependencyPropertyKey HasSearchTextPropertyKey;
    public static readonly DependencyProperty HasSearchTextProperty;

    /// <summary>
    /// Focus, SetSearchText and the keyboard-focus handlers do nothing when these are null.
    /// </summary>
    private TextBox m_textBox;
    private WatermarkTextBox m_watermarkTextBox;
    /// <summary>
    /// Non-null only while attached to a grid; it is set last in OnParentGridControlChanged and
    /// cleared on detach.
    /// </summary>
    private DataGridControl m_dataGridControl;

    static SearchControl()
    {
      SearchControl.Next =
        new RoutedCommand(
          "Next",
          typeof( DataGridCommands ) );

      SearchControl.Previous =
        new RoutedCommand(
          "Previous",
          typeof( DataGridCommands ) );

      SearchControl.ClearSearch =
        new RoutedCommand(
          "ClearSearch",
          typeof( DataGridCommands ) );

      // The control itself takes no focus; Focus below sends focus to the inner text box instead.
      Control.FocusableProperty.OverrideMetadata( typeof( SearchControl ), new FrameworkPropertyMetadata( false ) );

      // Overriding the metadata of the inherited parent-grid property is how the control learns
      // when it enters or leaves a grid.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata(
        typeof( SearchControl ),
        new FrameworkPropertyMetadata( OnParentGridControlChanged ) );

      // Defaults to 250; OnSearchStartDelayChanged passes each new value to the manager's
      // SetStartDelay, and attaching pushes the current value too.
      SearchControl.SearchStartDelayProperty = DependencyProperty.Register(
        "SearchStartDelay",
        typeof( double ),
        typeof( SearchControl ),
        new PropertyMetadata( 250d, SearchControl.OnSearchStartDelayChanged ) );

      SearchControl.WatermarkProperty = DependencyProperty.Register(
        "Watermark",
        typeof( object ),
        typeof( SearchControl ),
        new PropertyMetadata( "Search" ) );

      // Shown while the control lacks keyboard focus; Watermark replaces it when focus arrives.
      SearchControl.WatermarkWhenNotFocusedProperty = DependencyProperty.Register(
        "WatermarkWhenNotFocused",
        typeof( object ),
        typeof( SearchControl ),
        new PropertyMetadata( "Search (Ctrl+F)" ) );

      SearchControl.IsSearchingPropertyKey = DependencyProperty.RegisterReadOnly(
        "IsSearching",
        typeof( bool ),
        typeof( SearchControl ),
        new PropertyMetadata( false ) );
      SearchControl.IsSearchingProperty = SearchControl.IsSearchingPropertyKey.DependencyProperty;

      SearchControl.IsPreviousSearchEndedPropertyKey = DependencyProperty.RegisterReadOnly(
        "IsPreviousSearchEnded",
        typeof( bool ),
        typeof( SearchControl ),
        new PropertyMetadata( false ) );
      SearchControl.IsPreviousSearchEndedProperty = SearchControl.IsPreviousSearchEndedPropertyKey.DependencyProperty;

      SearchControl.IsNextSearchEndedPropertyKey = DependencyProperty.RegisterReadOnly(
        "IsNextSearchEnded",
        typeof( bool ),
        typeof( SearchControl ),
        new PropertyMetadata( false ) );
      SearchControl.IsNextSearchEndedProperty = SearchControl.IsNextSearchEndedPropertyKey.DependencyProperty;

      // This is a writable dependency property, but its CLR setter is internal.
      SearchControl.IsDefaultControlProperty = DependencyProperty.Register(
        "IsDefaultControl",
        typeof( bool ),
        typeof( SearchControl ),
        new PropertyMetadata( false ) );

      SearchControl.HasSearchTextPropertyKey = DependencyProperty.RegisterReadOnly(
        "HasSearchText",
        typeof( bool ),
        typeof( SearchControl ),
        new PropertyMetadata( false ) );
      SearchControl.HasSearchTextProperty = SearchControl.HasSearchTextPropertyKey.DependencyProperty;

      SearchControl.Next.InputGestures.Add( new KeyGesture( Key.F3 ) );
      SearchControl.Previous.InputGestures.Add( new KeyGesture( Key.F3, ModifierKeys.Shift ) );
    }

    public SearchControl()
    {
      // Bindings are added per instance, so the commands only run where routing reaches this
      // control; each CanExecute handler decides whether its Executed handler may run.
      this.CommandBindings.Add(
          new CommandBinding(
            SearchControl.Next,
            this.OnNextExecuted,
            this.OnNextCanExecute ) );

      this.CommandBindings.Add(
          new CommandBinding(
            SearchControl.Previous,
            this.OnPreviousExecuted,
            this.OnPreviousCanExecute ) );

      this.CommandBindings.Add(
          new CommandBinding(
            SearchControl.ClearSearch,
            this.OnClearSearchExecuted,
            this.OnClearSearchCanExecute ) );

      this.CommandBindings.Add(
          new CommandBinding(
            DataGridCommands.CloseSearch,
            this.OnCloseSearchExecuted,
            this.OnCloseSearchCanExecute ) );
    }

    public double SearchStartDelay
    {
      get { return (double)this.GetValue( SearchStartDelayProperty ); }
      set { this.SetValue( SearchStartDelayProperty, value ); }
    }

    /// <summary>
    /// Ignored until a grid is attached; the attach step pushes the current value at that point.
    /// </summary>
    private static void OnSearchStartDelayChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var searchControl = sender as SearchControl;

      if( searchControl == null || searchControl.m_dataGridControl == null )
        return;

      searchControl.m_dataGridControl.SearchingManager.SetStartDelay( (double)e.NewValue );
    }

    public string Watermark
    {
      get { return (string)this.GetValue( WatermarkProperty ); }
      set { this.SetValue( WatermarkProperty, value ); }
    }

    public string WatermarkWhenNotFocused
    {
      get { return (string)this.GetValue( WatermarkWhenNotFocusedProperty ); }
      set { this.SetValue( WatermarkWhenNotFocusedProperty, value ); }
    }

    public bool IsSearching
    {
      get { return (bool)this.GetValue( IsSearchingProperty ); }
    }

    internal void SetIsSearching( bool value )
    {
      this.SetValue( SearchControl.IsSearchingPropertyKey, value );
    }

    internal void ClearIsSearching()
    {
      this.ClearValue( SearchControl.IsSearchingPropertyKey );
    }

    public bool IsPreviousSearchEnded
    {
      get { return (bool)this.GetValue( IsPreviousSearchEndedProperty ); }
    }

    internal void SetIsPreviousSearchEnded( bool value )
    {
      this.SetValue( SearchControl.IsPreviousSearchEndedPropertyKey, value );
    }

    internal void ClearIsPreviousSearchEnded()
    {
      this.ClearValue( SearchControl.IsPreviousSearchEndedPropertyKey );
    }

    public bool IsNextSearchEnded
    {
      get { return (bool)this.GetValue( IsNextSearchEndedProperty ); }
    }

    internal void SetIsNextSearchEnded( bool value )
    {
      this.SetValue( SearchControl.IsNextSearchEndedPropertyKey, value );
    }

    internal void ClearIsNextSearchEnded()
    {
      this.ClearValue( SearchControl.IsNextSearchEndedPropertyKey );
    }

    public bool IsDefaultControl
    {
      get
      {
        return (bool)this.GetValue( IsDefaultControlProperty );
      }
      internal set
      {
        this.SetValue( IsDefaultControlProperty, value );
      }
    }

    public bool HasSearchText
    {
      get
      {
        return (bool)this.GetValue( HasSearchTextProperty );
      }
    }

    private void SetHasSearchText( bool value )
    {
      this.SetValue( SearchControl.HasSearchTextPropertyKey, value );
    }

    /// <summary>
    /// Hides the base Focus because the control is not focusable; it returns false when there is no
    /// text box.
    /// </summary>
    public bool Focus()
    {
      if( m_textBox == null )
        return false;

      return m_textBox.Focus();
    }

    protected override void OnGotKeyboardFocus( KeyboardFocusChangedEventArgs e )
    {
      base.OnGotKeyboardFocus( e );

      if( this.m_watermarkTextBox == null )
        return;

      // While focused, the plain Watermark shows; losing focus switches back to
      // WatermarkWhenNotFocused.
      this.m_watermarkTextBox.Watermark = this.Watermark;
    }

    protected override void OnLostKeyboardFocus( KeyboardFocusChangedEventArgs e )
    {
      base.OnLostKeyboardFocus( e );

      if( this.m_watermarkTextBox == null )
        return;

      this.m_watermarkTextBox.Watermark = this.WatermarkWhenNotFocused;
    }

    protected internal virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( SearchControl ), FrameworkElement.DefaultStyleKeyProperty );
    }

    /// <summary>
    /// Writes straight to the text box and does nothing before a text box exists.
    /// </summary>
    internal void SetSearchText( string text )
    {
      if( m_textBox == null )
        return;

      m_textBox.Text = text;
    }

    private static void OnParentGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var searchControl = sender as SearchControl;

      if( searchControl == null )
        return;

      searchControl.OnParentGridControlChanged( e.NewValue as DataGridControl );
    }

    private void OnParentGridControlChanged( DataGridControl dataGridControl )
    {
      // Detaches from the previous grid first so its manager no longer points at this control,
      // even when the new value is null.
      if( m_dataGridControl != null )
      {
        m_dataGridControl.SearchingManager.SearchControl = null;
        m_dataGridControl = null;
      }

      if( dataGridControl == null )
        return;

      // The default style depends on the new grid's view, so it is reapplied on every attach.
      this.PrepareDefaultStyleKey( dataGridControl.GetView() );

      var manager = dataGridControl.SearchingManager;

      manager.SearchControl = this;
      // The delay is pushed here because OnSearchStartDelayChanged skips changes made while
      // detached.
      manager.SetStartDelay( this.SearchStartDelay );

      m_dataGridControl = dataGridControl;
    }

    private void OnNextCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      // Both Next and Previous require non-empty text and an attached grid; OnNextExecuted relies
      // on this to dereference m_dataGridControl.
      e.CanExecute = this.HasSearchText == true && m_dataGridControl != null;
    }

    private void OnNextExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      m_dataGridControl.SearchingManager.NextOrPrevious( true );
    }

    private void OnPreviousCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = this.HasSearchText == true && m_dataGridControl != null;
    }

    private void OnPreviousExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      m_dataGridControl.SearchingManager.NextOrPrevious( false );
    }

    private void OnClearSearchCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = this.HasSearchText && m_dataGridControl != null;
    }

    private void OnClearSearchExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      // Empties the manager's text before calling ResetOrClose(true, true), the same arguments
      // CloseSearch uses when text exists and the command came from a SearchControl.
      m_dataGridControl.SearchingManager.SearchText = string.Empty;
      m_dataGridControl.SearchingManager.ResetOrClose( true, true );
    }

    private void OnCloseSearchCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      if( m_dataGridControl == null )
      {
        e.CanExecute = false;
        return;
      }

      // Requires an attached grid, and then either a SearchControl source that holds text or this
      // being the default control. Example: the default control with empty text, fired from
      // elsewhere, gives true.
      e.CanExecute = ( this.HasSearchText && e.Source is SearchControl ) || this.IsDefaultControl;
    }

    private void OnCloseSearchExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      // Both flags are read before the text is cleared, so ResetOrClose sees the state the command
      // started with.
      bool hasSearchText = this.HasSearchText;
      bool isSource = e.Source is SearchControl;

      // Example: text "abc" with a SearchControl source clears the text and calls
      // ResetOrClose(true, true). The default control with text, fired from elsewhere, keeps the
      // text and calls ResetOrClose(true, false).
      if( hasSearchText && isSource )
      {
        m_dataGridControl.SearchingManager.SearchText = string.Empty;
      }

      m_dataGridControl.SearchingManager.ResetOrClose( hasSearchText, isSource );
    }

    private void OnTextBoxTextChanged( object sender, TextChangedEventArgs e )
    {
      string text = m_textBox.Text;
      bool hasSearchText = !string.IsNullOrEmpty( text );

      // Updated before the grid check, so HasSearchText follows the text box even while detached.
      this.SetHasSearchText( hasSearchText );

      if( m_dataGridControl == null )
        return;

      // Empty or null text passes false; for example, clearing the box sends "" with false.
      m_dataGridControl.SearchingManager.StartOrRestartSearch( text, hasSearchText );
    }
  }
}
