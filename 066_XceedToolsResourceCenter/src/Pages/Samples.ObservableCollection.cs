/*
 * Defines the item type and the collection for the sample list: a dependency object holding a
 * sample's display name and folder path, and an observable collection of those objects.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// The empty public constructor lets the collection be created from XAML.
  /// </summary>
  public class SampleDataObservableCollection : System.Collections.ObjectModel.ObservableCollection<SampleData>
  {
    public SampleDataObservableCollection()
    {

    }
  }

  public class SampleData : DependencyObject
  {
    public static readonly DependencyProperty NameProperty = DependencyProperty.Register( "Name", typeof( string ), typeof( SampleData ), new UIPropertyMetadata( string.Empty ) );
    /// <summary>
    /// Samples.openSampleClick uses Path both as a folder name and inside the project file name.
    /// Both properties default to the empty string, which that handler treats as no specific
    /// sample.
    /// </summary>
    public static readonly DependencyProperty PathProperty = DependencyProperty.Register( "Path", typeof( string ), typeof( SampleData ), new UIPropertyMetadata( string.Empty ) );

    public string Name
    {
      get
      {
        return ( string )GetValue( NameProperty );
      }
      set
      {
        SetValue( NameProperty, value );
      }
    }

    public string Path
    {
      get
      {
        return ( string )GetValue( PathProperty );
      }
      set
      {
        SetValue( PathProperty, value );
      }
    }
  }
}
