using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Solribex.Controller;
using Solribex.Desktop.Controls.Converter;
using Solribex.Desktop.Controls.Interfaces;

namespace Solribex.Desktop.Controls
{
  /// <summary>
  /// A titled field editor of the field view: a title above an editor bound two-way to
  /// ContentValue (the model property the view binds it to).
  /// </summary>
  public abstract class TitledBaseControl : UserControl
  {
    public static readonly DependencyProperty TitleProperty =
      DependencyProperty.Register( "Title", typeof( string ), typeof( TitledBaseControl ), new PropertyMetadata( null ) );

    public static readonly DependencyProperty ContentValueProperty =
      DependencyProperty.Register( "ContentValue", typeof( object ), typeof( TitledBaseControl ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );

    protected TitledBaseControl()
    {
      TextBlock title = new TextBlock();
      // Source = this reads the Title of this control rather than the inherited DataContext.
      title.SetBinding( TextBlock.TextProperty, new Binding( "Title" ) { Source = this } );
      DockPanel.SetDock( title, Dock.Top );
      this.Editor = this.CreateEditor();
      DockPanel panel = new DockPanel();
      panel.Children.Add( title );
      // The editor is added last, so the DockPanel's last-child fill gives it the space under the
      // title.
      panel.Children.Add( this.Editor );
      this.Content = panel;
    }

    public string Title
    {
      get { return ( string )this.GetValue( TitleProperty ); }
      set { this.SetValue( TitleProperty, value ); }
    }

    public object ContentValue
    {
      get { return this.GetValue( ContentValueProperty ); }
      set { this.SetValue( ContentValueProperty, value ); }
    }

    internal FrameworkElement Editor { get; private set; }

    protected abstract FrameworkElement CreateEditor();

    /// <summary>An editor whose property is bound two-way to ContentValue, through the converter if any.</summary>
    protected FrameworkElement Bind( FrameworkElement editor, DependencyProperty property, IValueConverter converter = null )
    {
      // PropertyChanged writes back on every keystroke. A text that does not convert yet returns
      // UnsetValue, which leaves ContentValue unchanged.
      editor.SetBinding( property, new Binding( "ContentValue" ) { Source = this, Mode = BindingMode.TwoWay, Converter = converter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged } );
      return editor;
    }
  }

  /// <summary>Text to a value of one type and back (an empty text is null for the nullable editors).</summary>
  internal class TextToValueConverter : IValueConverter
  {
    private readonly Type m_type;
    private readonly bool m_nullable;

    internal TextToValueConverter( Type type, bool nullable )
    {
      m_type = type;
      m_nullable = nullable;
    }

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // Null shows as empty text, which ConvertBack reads back as null or the type's default.
      return ( value == null ) ? string.Empty : System.Convert.ToString( value, culture );
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      string text = value as string;
      if( string.IsNullOrEmpty( text ) )
        return m_nullable ? null : Activator.CreateInstance( m_type );
      try
      {
        return System.Convert.ChangeType( text, m_type, culture );
      }
      catch( FormatException )
      {
        // UnsetValue makes the binding skip the update, so the model keeps its last valid value
        // while the text is only partly typed. Only a FormatException is caught here.
        return DependencyProperty.UnsetValue;
      }
    }
  }

  /// <summary>Bytes shown and typed as Base64.</summary>
  internal class BinaryToTextConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // Anything other than a byte array, null included, shows as empty text.
      return ( value is byte[] ) ? System.Convert.ToBase64String( ( byte[] )value ) : string.Empty;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      try
      {
        // Empty text becomes null. Text that is not valid Base64, such as text whose length is not
        // a multiple of four, returns UnsetValue and leaves the bytes unchanged.
        return string.IsNullOrEmpty( value as string ) ? null : System.Convert.FromBase64String( ( string )value );
      }
      catch( FormatException )
      {
        return DependencyProperty.UnsetValue;
      }
    }
  }

  public class TitledStringTextBox : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new TextBox(), TextBox.TextProperty ); }
  }

  public class TitledBinaryTextBox : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new TextBox(), TextBox.TextProperty, new BinaryToTextConverter() ); }
  }

  public class TitledIntTextBox : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new TextBox(), TextBox.TextProperty, new TextToValueConverter( typeof( int ), false ) ); }
  }

  public class TitledNullableIntTextBox : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new TextBox(), TextBox.TextProperty, new TextToValueConverter( typeof( int ), true ) ); }
  }

  public class TitledDoubleTextBox : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new TextBox(), TextBox.TextProperty, new TextToValueConverter( typeof( double ), false ) ); }
  }

  public class TitledNullableDoubleTextBox : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new TextBox(), TextBox.TextProperty, new TextToValueConverter( typeof( double ), true ) ); }
  }

  public class TitledBoolCheckBox : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new CheckBox(), ToggleButton.IsCheckedProperty ); }
  }

  public class TitledNullableBoolCheckBox : TitledBaseControl
  {
    /// <summary>
    /// Three states let the user set the value back to null.
    /// </summary>
    protected override FrameworkElement CreateEditor() { return this.Bind( new CheckBox() { IsThreeState = true }, ToggleButton.IsCheckedProperty ); }
  }

  public class TitledDatePicker : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new DatePicker(), DatePicker.SelectedDateProperty ); }
  }

  public class TitledNullableDatePicker : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new DatePicker(), DatePicker.SelectedDateProperty ); }
  }

  /// <summary>A date and time typed as text (no date-time picker in WPF).</summary>
  public class TitledDateTimePicker : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new TextBox(), TextBox.TextProperty, new TextToValueConverter( typeof( DateTime ), false ) ); }
  }

  public class TitledNullableDateTimePicker : TitledBaseControl
  {
    protected override FrameworkElement CreateEditor() { return this.Bind( new TextBox(), TextBox.TextProperty, new TextToValueConverter( typeof( DateTime ), true ) ); }
  }

  /// <summary>
  /// A foreign key editor: a combo box over the unit type's items (through its items provider),
  /// showing the one the association scanner finds for the model; other foreign key boxes it
  /// depends on narrow the items to those whose property matches their selection.
  /// </summary>
  public class TitledForeignKeyComboBox : TitledBaseControl
  {
    public static readonly DependencyProperty SelectedModelProperty =
      DependencyProperty.Register( "SelectedModel", typeof( object ), typeof( TitledForeignKeyComboBox ), new PropertyMetadata( null ) );

    public static readonly DependencyProperty AssociationScannerProperty =
      DependencyProperty.Register( "AssociationScanner", typeof( IValueConverter ), typeof( TitledForeignKeyComboBox ), new PropertyMetadata( null ) );

    private readonly List<KeyValuePair<ModelInfo, string>> m_dependencies = new List<KeyValuePair<ModelInfo, string>>();
    private event SelectedDependencyModelInfoChangedEventHandler SelectedDependencyModelInfoChanged;

    public TitledForeignKeyComboBox( ModelInfo unitTypeModelInfo )
    {
      // This is set after the base constructor has already built the combo box, so CreateEditor
      // cannot see it.
      this.UnitTypeModelInfo = unitTypeModelInfo;
      ComboBox comboBox = ( ComboBox )this.Editor;
      if( unitTypeModelInfo != null )
        comboBox.ItemsSource = unitTypeModelInfo.GetItemsProvider().Cast<object>().ToList();
      // Tells the dependent boxes which unit type changed and what is now selected in it.
      comboBox.SelectionChanged += ( s, e ) =>
      {
        if( this.SelectedDependencyModelInfoChanged != null )
          this.SelectedDependencyModelInfoChanged( this.UnitTypeModelInfo, comboBox.SelectedItem );
      };
    }

    public ModelInfo UnitTypeModelInfo { get; private set; }

    protected override FrameworkElement CreateEditor()
    {
      return this.Bind( new ComboBox(), Selector.SelectedItemProperty );
    }

    public void AddDependencyModelInfo( ModelInfo modelInfo, string propertyName )
    {
      m_dependencies.Add( new KeyValuePair<ModelInfo, string>( modelInfo, propertyName ) );
    }

    public void RegisterOnSelectedDependencyModelInfoChangedEvent( SelectedDependencyModelInfoChangedEventHandler handler )
    {
      // Removing the handler first makes registration idempotent: a handler registered twice is
      // still called once.
      this.SelectedDependencyModelInfoChanged -= handler;
      this.SelectedDependencyModelInfoChanged += handler;
    }

    /// <summary>A box this one depends on changed: keep the unit items whose property equals the selection's key.</summary>
    public void UpdatedDependencyModelInfo( ModelInfo modelInfo, object selectedItem )
    {
      // With no unit type there are no items to narrow.
      if( this.UnitTypeModelInfo == null )
        return;
      ComboBox comboBox = ( ComboBox )this.Editor;
      // Each update starts again from the full item list, so only the filters for the box that
      // just changed apply, and any earlier narrowing by another box is dropped.
      IEnumerable<object> items = this.UnitTypeModelInfo.GetItemsProvider().Cast<object>();
      foreach( KeyValuePair<ModelInfo, string> dependency in m_dependencies.Where( d => d.Key == modelInfo ) )
      {
        object key = ModelAssociationConverter.GetKey( selectedItem );
        // This Where is lazy and runs at the ToList below. Because key is declared inside the
        // loop, each filter keeps its own. A null selection keeps every item, and several
        // dependencies on the same model combine as an AND.
        items = items.Where( item => selectedItem == null || object.Equals( ModelAssociationConverter.GetValue( item, dependency.Value ), key ) );
      }
      comboBox.ItemsSource = items.ToList();
    }
  }

  /// <summary>A category of the field view: an expander titled with the category name.</summary>
  public class CategoryControl : Expander
  {
    public string CategoryName
    {
      // A header that is not a string reads back as null.
      get { return this.Header as string; }
      set { this.Header = value; }
    }
  }

  /// <summary>The category that lists the foreign keys to pick.</summary>
  public class ForeignKeysSelectionView : CategoryControl
  {
  }

  /// <summary>Content with an overlay (the adorner content) shown above it while IsAdornerVisible.</summary>
  public class AdornedControl : ContentControl
  {
    public static readonly DependencyProperty IsAdornerVisibleProperty =
      DependencyProperty.Register( "IsAdornerVisible", typeof( bool ), typeof( AdornedControl ), new PropertyMetadata( false, ( d, e ) => ( ( AdornedControl )d ).UpdateAdorner() ) );

    private ContentAdorner m_adorner;

    public AdornedControl()
    {
      // A control outside a visual tree has no adorner layer, so a visibility set before loading
      // is applied here.
      this.Loaded += ( s, e ) => this.UpdateAdorner();
    }

    public FrameworkElement AdornerContent { get; set; }

    public bool IsAdornerVisible
    {
      get { return ( bool )this.GetValue( IsAdornerVisibleProperty ); }
      set { this.SetValue( IsAdornerVisibleProperty, value ); }
    }

    private void UpdateAdorner()
    {
      AdornerLayer layer = AdornerLayer.GetAdornerLayer( this );
      if( layer == null )
        return;
      // The null check keeps the overlay from being added twice. A null AdornerContent shows
      // nothing. An AdornerContent replaced while the overlay is visible is only used after the
      // overlay is hidden and shown again.
      if( this.IsAdornerVisible && m_adorner == null && this.AdornerContent != null )
        layer.Add( m_adorner = new ContentAdorner( this, this.AdornerContent ) );
      else if( !this.IsAdornerVisible && m_adorner != null )
      {
        layer.Remove( m_adorner );
        m_adorner = null;
      }
    }

    private class ContentAdorner : Adorner
    {
      private readonly FrameworkElement m_child;

      internal ContentAdorner( UIElement adornedElement, FrameworkElement child )
        : base( adornedElement )
      {
        m_child = child;
        // Registering the child as a visual child, together with the count and lookup below, is
        // what makes it render and receive input.
        this.AddVisualChild( child );
      }

      protected override int VisualChildrenCount { get { return 1; } }

      protected override Visual GetVisualChild( int index ) { return m_child; }

      protected override Size ArrangeOverride( Size finalSize )
      {
        // The child is laid out over the whole render size of the adorned element, so the overlay
        // covers it exactly.
        m_child.Arrange( new Rect( this.AdornedElement.RenderSize ) );
        return finalSize;
      }
    }
  }

  /// <summary>The overlay shown while a view loads.</summary>
  public class LoadingWait : ContentControl
  {
    public LoadingWait()
    {
      this.Content = new ProgressBar() { IsIndeterminate = true, Width = 120, Height = 12 };
      this.HorizontalContentAlignment = HorizontalAlignment.Center;
      this.VerticalContentAlignment = VerticalAlignment.Center;
      // Alpha 0x80 gives half-transparent white, so the view underneath shows through dimmed.
      this.Background = new SolidColorBrush( Color.FromArgb( 0x80, 0xFF, 0xFF, 0xFF ) );
    }
  }

  /// <summary>The field view's buttons: insert, edit, delete, confirm, cancel, for the item wrapper bound to it.</summary>
  public class FieldViewActions : UserControl
  {
    public static readonly DependencyProperty ItemWrapperProperty =
      DependencyProperty.Register( "ItemWrapper", typeof( object ), typeof( FieldViewActions ), new PropertyMetadata( null ) );

    public event MouseButtonEventHandler FieldViewActions_InsertEvent;
    public event MouseButtonEventHandler FieldViewActions_EditEvent;
    public event MouseButtonEventHandler FieldViewActions_DeleteEvent;
    public event MouseButtonEventHandler FieldViewActions_ConfirmEvent;
    public event MouseButtonEventHandler FieldViewActions_CancelEvent;

    public FieldViewActions()
    {
      StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
      // The lambdas read the event at click time, so handlers added after construction are still
      // called.
      panel.Children.Add( ActionButton( "Insert", ( s, e ) => Raise( this.FieldViewActions_InsertEvent, s, e ) ) );
      panel.Children.Add( ActionButton( "Edit", ( s, e ) => Raise( this.FieldViewActions_EditEvent, s, e ) ) );
      panel.Children.Add( ActionButton( "Delete", ( s, e ) => Raise( this.FieldViewActions_DeleteEvent, s, e ) ) );
      panel.Children.Add( ActionButton( "Confirm", ( s, e ) => Raise( this.FieldViewActions_ConfirmEvent, s, e ) ) );
      panel.Children.Add( ActionButton( "Cancel", ( s, e ) => Raise( this.FieldViewActions_CancelEvent, s, e ) ) );
      this.Content = panel;
    }

    public object ItemWrapper
    {
      get { return this.GetValue( ItemWrapperProperty ); }
      set { this.SetValue( ItemWrapperProperty, value ); }
    }

    internal static Button ActionButton( string text, MouseButtonEventHandler handler )
    {
      Button button = new Button() { Content = text, Margin = new Thickness( 2 ) };
      // The handler needs MouseButtonEventArgs, so it hangs on the mouse release rather than on
      // Click. Activating a button from the keyboard does not raise these events.
      button.PreviewMouseLeftButtonUp += handler;
      return button;
    }

    internal static void Raise( MouseButtonEventHandler handler, object sender, MouseButtonEventArgs e )
    {
      if( handler != null )
        handler( sender, e );
    }
  }

  /// <summary>The grid view's buttons: details, edit, delete, insert for the selected row.</summary>
  public class SelectorViewActions : UserControl
  {
    public event MouseButtonEventHandler SelectorViewActions_DetailsEvent;
    public event MouseButtonEventHandler SelectorViewActions_EditEvent;
    public event MouseButtonEventHandler SelectorViewActions_DeleteEvent;
    public event MouseButtonEventHandler SelectorViewActions_InsertEvent;

    public SelectorViewActions()
    {
      StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
      panel.Children.Add( FieldViewActions.ActionButton( "Details", ( s, e ) => FieldViewActions.Raise( this.SelectorViewActions_DetailsEvent, s, e ) ) );
      panel.Children.Add( FieldViewActions.ActionButton( "Edit", ( s, e ) => FieldViewActions.Raise( this.SelectorViewActions_EditEvent, s, e ) ) );
      panel.Children.Add( FieldViewActions.ActionButton( "Delete", ( s, e ) => FieldViewActions.Raise( this.SelectorViewActions_DeleteEvent, s, e ) ) );
      panel.Children.Add( FieldViewActions.ActionButton( "Insert", ( s, e ) => FieldViewActions.Raise( this.SelectorViewActions_InsertEvent, s, e ) ) );
      this.Content = panel;
    }
  }

  /// <summary>
  /// Exports the grid to a CSV file: asks for the file name, then lets the view write it
  /// (ConvertToCSVExecuteEvent) between the initialized and finalized events.
  /// </summary>
  public class ConvertToCSVButton : Button
  {
    public delegate void ConvertToCSVInitializedHandler();

    public delegate bool ConvertToCSVExecuteHandler( string fileName );

    public delegate void ConvertToCSVFinalizedHandler( bool success = true, string filePath = "" );

    public static readonly DependencyProperty SelectedModelInfoProperty =
      DependencyProperty.Register( "SelectedModelInfo", typeof( ModelInfo ), typeof( ConvertToCSVButton ), new PropertyMetadata( null ) );

    public event ConvertToCSVInitializedHandler ConvertToCSVInitializedEvent;
    public event ConvertToCSVExecuteHandler ConvertToCSVExecuteEvent;
    public event ConvertToCSVFinalizedHandler ConvertToCSVFinalizedEvent;

    public ConvertToCSVButton()
    {
      this.Content = "CSV";
    }

    public ModelInfo SelectedModelInfo
    {
      get { return ( ModelInfo )this.GetValue( SelectedModelInfoProperty ); }
      set { this.SetValue( SelectedModelInfoProperty, value ); }
    }

    protected override void OnClick()
    {
      // base.OnClick raises Click and runs any command before the dialog opens.
      base.OnClick();
      Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog() { Filter = "CSV (*.csv)|*.csv", FileName = ( this.SelectedModelInfo == null ) ? "export" : this.SelectedModelInfo.ModelName };
      // ShowDialog returns null or false when the user cancels, and nothing is exported then.
      if( dialog.ShowDialog() != true )
        return;
      this.Export( dialog.FileName );
    }

    /// <summary>Runs the export to the file through the view's handlers.</summary>
    public void Export( string fileName )
    {
      if( this.ConvertToCSVInitializedEvent != null )
        this.ConvertToCSVInitializedEvent();
      // A missing execute handler counts as failure. With several handlers, only the last one's
      // return value counts.
      bool success = ( this.ConvertToCSVExecuteEvent != null ) && this.ConvertToCSVExecuteEvent( fileName );
      // Finalized is raised after a failed export too, with success false. An exception from the
      // execute handler skips it.
      if( this.ConvertToCSVFinalizedEvent != null )
        this.ConvertToCSVFinalizedEvent( success, fileName );
    }
  }

  /// <summary>The field view's layout constants.</summary>
  public static class Constants
  {
    public const int GRID_COLUMNSCOUNT = 4;

    /// <summary>A grid of GRID_COLUMNSCOUNT equal columns.</summary>
    public static Grid CreateDefaultGrid()
    {
      Grid grid = new Grid();
      for( int i = 0; i < GRID_COLUMNSCOUNT; i++ )
        grid.ColumnDefinitions.Add( new ColumnDefinition() { Width = new GridLength( 1, GridUnitType.Star ) } );
      return grid;
    }
  }
}

namespace Solribex.Desktop.Controls.Validation
{
  /// <summary>A required field: no null and no empty text.</summary>
  public class NotNullValidationRules : ValidationRule
  {
    public override ValidationResult Validate( object value, CultureInfo cultureInfo )
    {
      // Among texts only the empty string fails; whitespace passes.
      if( value == null || ( value is string && ( ( string )value ).Length == 0 ) )
        return new ValidationResult( false, "A value is required." );
      return ValidationResult.ValidResult;
    }
  }

  public static class Validator
  {
    /// <summary>Validates the control's bound value (ContentValue of a titled editor): false when a rule fails.</summary>
    public static bool IsValid( Control control )
    {
      // A control without a ContentValue binding counts as valid.
      BindingExpression expression = BindingOperations.GetBindingExpression( control, TitledBaseControl.ContentValueProperty );
      if( expression == null )
        return true;
      // Pushing the current value to the source runs the binding's validation rules, so HasError
      // reflects the value now shown.
      expression.UpdateSource();
      return !System.Windows.Controls.Validation.GetHasError( control );
    }
  }
}

namespace Solribex.Desktop.Controls.Interfaces
{
  /// <summary>Raised when the foreign model a combo box depends on changes its selection.</summary>
  public delegate void SelectedDependencyModelInfoChangedEventHandler( Solribex.Controller.ModelInfo modelInfo, object selectedItem );
}
