/*
 * Describes one slide: an element to show in Item and caption text in Description. Both are
 * dependency properties, so they can be bound or styled.
 */
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
  public class SlideShowItem : UIElement
  {
    public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
        "Item",
        typeof( UIElement ),
        typeof( SlideShowItem ),
        new FrameworkPropertyMetadata( default( UIElement ) ) );

    public UIElement Item
    {
      get
      {
        return ( UIElement )this.GetValue( ItemProperty );
      }
      set
      {
        this.SetValue( ItemProperty, value );
      }
    }

    public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
        "Description",
        typeof( string ),
        typeof( SlideShowItem ),
        new FrameworkPropertyMetadata( default( string ) ) );

    public string Description
    {
      get
      {
        return ( string )this.GetValue( DescriptionProperty );
      }
      set
      {
        this.SetValue( DescriptionProperty, value );
      }
    }

    /// <summary>
    /// Returns Description as the item's text form; this is null when no description was set.
    /// </summary>
    public override string ToString()
    {
      return this.Description;
    }
  }
}
