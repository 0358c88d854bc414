/*
 * Base for printing views, holding page layout settings (page style, header and footer templates,
 * print order), per-page state flags and progress window appearance, all as dependency properties.
 * The header and footer collections are read-only properties that the constructor fills with a
 * fresh collection per instance, so callers add templates rather than replace the list. No paging
 * logic lives here; the values are only stored and exposed.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Print;

namespace Xceed.Wpf.DataGrid.Views
{
  /// <summary>
  /// Silences the CA1724 analyzer naming rule, which flags a type name that matches a namespace
  /// name.
  /// </summary>
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming","CA1724")]
  public abstract class PrintViewBase : ViewBase
  {
    public static readonly DependencyProperty PageStyleProperty = DependencyProperty.Register( "PageStyle", typeof( Style ), typeof( PrintViewBase ), new UIPropertyMetadata( null ) );

    /// <summary>
    /// Registered read-only with a null default, so only this class can set it, through the private
    /// key, as the constructor does. A non-null collection given as the metadata default would be
    /// one instance shared by every view, which is why the collection is assigned per instance
    /// instead.
    /// </summary>
    private static readonly DependencyPropertyKey PageHeadersPropertyKey = DependencyProperty.RegisterReadOnly( "PageHeaders", typeof( ObservableCollection<DataTemplate> ), typeof( PrintViewBase ), new UIPropertyMetadata( null ) );
    public static readonly DependencyProperty PageHeadersProperty = PageHeadersPropertyKey.DependencyProperty;

    /// <summary>
    /// Same pattern as PageHeaders: a private key for writing and a public property for reading.
    /// </summary>
    private static readonly DependencyPropertyKey PageFootersPropertyKey = DependencyProperty.RegisterReadOnly( "PageFooters", typeof( ObservableCollection<DataTemplate> ), typeof( PrintViewBase ), new UIPropertyMetadata( null ) );
    public static readonly DependencyProperty PageFootersProperty = PageFootersPropertyKey.DependencyProperty;

    /// <summary>
    /// Defaults to Horizontal when not set.
    /// </summary>
    public static readonly DependencyProperty PagePrintOrderProperty = DependencyProperty.Register( "PagePrintOrder", typeof( PagePrintOrder ), typeof( PrintViewBase ), new UIPropertyMetadata( PagePrintOrder.Horizontal ) );

    /// <summary>
    /// CurrentPageNumber starts at 0 and, like the two flags after it, is tagged with
    /// ViewPropertyMode.ViewOnly; all three have public setters.
    /// </summary>
    [ViewProperty( ViewPropertyMode.ViewOnly )]
    public static readonly DependencyProperty CurrentPageNumberProperty = DependencyProperty.Register( "CurrentPageNumber", typeof( int ), typeof( PrintViewBase ), new UIPropertyMetadata( 0 ) );

    /// <summary>
    /// Stored independently of IsPrintingLastPage; nothing here keeps the two flags consistent with
    /// each other or with CurrentPageNumber.
    /// </summary>
    [ViewProperty( ViewPropertyMode.ViewOnly )]
    public static readonly DependencyProperty IsPrintingFirstPageProperty = DependencyProperty.Register( "IsPrintingFirstPage", typeof( bool ), typeof( PrintViewBase ), new PropertyMetadata( false ) );

    [ViewProperty( ViewPropertyMode.ViewOnly )]
    public static readonly DependencyProperty IsPrintingLastPageProperty = DependencyProperty.Register( "IsPrintingLastPage", typeof( bool ), typeof( PrintViewBase ), new PropertyMetadata( false ) );

    /// <summary>
    /// Typed as object, so any content can serve as the description, unlike the title below, which
    /// is typed as string.
    /// </summary>
    public static readonly DependencyProperty ProgressWindowDescriptionProperty = DependencyProperty.Register( "ProgressWindowDescription", typeof( object ), typeof( PrintViewBase ), new UIPropertyMetadata( null ) );
    public static readonly DependencyProperty ProgressWindowTitleProperty = DependencyProperty.Register( "ProgressWindowTitle", typeof( string ), typeof( PrintViewBase ), new UIPropertyMetadata( null ) );
    public static readonly DependencyProperty ProgressWindowStyleProperty = DependencyProperty.Register( "ProgressWindowStyle", typeof( Style ), typeof( PrintViewBase ), new UIPropertyMetadata( null ) );
    /// <summary>
    /// Registered without metadata, so its default is null like the other progress-window
    /// properties.
    /// </summary>
    public static readonly DependencyProperty ProgressWindowContentTemplateProperty = DependencyProperty.Register( "ProgressWindowContentTemplate", typeof( DataTemplate ), typeof( PrintViewBase ) );

    /// <summary>
    /// Protected, so only derived views can be created. Each instance gets its own empty header and
    /// footer collections here; without this step the PageHeaders and PageFooters getters would
    /// return null.
    /// </summary>
    protected PrintViewBase()
    {
      this.SetValue( PrintViewBase.PageHeadersPropertyKey, new ObservableCollection<DataTemplate>() );
      this.SetValue( PrintViewBase.PageFootersPropertyKey, new ObservableCollection<DataTemplate>() );
    }

    public Style PageStyle
    {
      get
      {
        return ( Style )this.GetValue( PrintViewBase.PageStyleProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.PageStyleProperty, value );
      }
    }

    public ObservableCollection<DataTemplate> PageHeaders
    {
      get
      {
        // Returns the collection set in the constructor; templates are added to it, since the
        // property has no setter.
        return ( ObservableCollection<DataTemplate> )this.GetValue( PrintViewBase.PageHeadersProperty );
      }
    }

    public ObservableCollection<DataTemplate> PageFooters
    {
      get
      {
        return ( ObservableCollection<DataTemplate> )this.GetValue( PrintViewBase.PageFootersProperty );
      }
    }

    public PagePrintOrder PagePrintOrder
    {
      get
      {
        return ( PagePrintOrder )this.GetValue( PrintViewBase.PagePrintOrderProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.PagePrintOrderProperty, value );
      }
    }

    public int CurrentPageNumber
    {
      get
      {
        return ( int )this.GetValue( PrintViewBase.CurrentPageNumberProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.CurrentPageNumberProperty, value );
      }
    }

    public bool IsPrintingFirstPage
    {
      get
      {
        return ( bool )this.GetValue( PrintViewBase.IsPrintingFirstPageProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.IsPrintingFirstPageProperty, value );
      }
    }

    public bool IsPrintingLastPage
    {
      get
      {
        return ( bool )this.GetValue( PrintViewBase.IsPrintingLastPageProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.IsPrintingLastPageProperty, value );
      }
    }

    public object ProgressWindowDescription
    {
      get
      {
        // No cast is needed because the property is registered as object.
        return this.GetValue( PrintViewBase.ProgressWindowDescriptionProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.ProgressWindowDescriptionProperty, value );
      }
    }

    public string ProgressWindowTitle
    {
      get
      {
        return ( string )this.GetValue( PrintViewBase.ProgressWindowTitleProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.ProgressWindowTitleProperty, value );
      }
    }

    public Style ProgressWindowStyle
    {
      get
      {
        return ( Style )this.GetValue( PrintViewBase.ProgressWindowStyleProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.ProgressWindowStyleProperty, value );
      }
    }

    public DataTemplate ProgressWindowContentTemplate
    {
      get
      {
        return ( DataTemplate )this.GetValue( PrintViewBase.ProgressWindowContentTemplateProperty );
      }
      set
      {
        this.SetValue( PrintViewBase.ProgressWindowContentTemplateProperty, value );
      }
    }
  }
}
