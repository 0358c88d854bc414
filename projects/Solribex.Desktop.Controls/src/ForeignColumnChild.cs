using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Solribex.Reflection;
using Solribex.UI;

namespace Solribex.Desktop.Controls
{
  /// <summary>Raised by DataGridForeignColumnChild's Update: the foreign properties checked and unchecked since it opened.</summary>
  public delegate void UpdateForeignChildrenEventHandler( object sender, IList<ForeignColumnChild> childrenToInsert, IList<ForeignColumnChild> childrenToRemove );

  /// <summary>
  /// A displayed property of a foreign (associated) model, which the grid can show as a column
  /// beside the foreign key column once it is checked.
  /// </summary>
  public class ForeignColumnChild : SpecializedNotifyPropertyChanged
  {
    private bool m_isChecked;

    public ForeignColumnChild( PropertyInfoAndAttribute<DisplayAttribute> property, Type foreignType )
    {
      this.ForeignType = foreignType;
      this.PropertyName = property.PropertyInfo.Name;
      this.PropertyHeader = ( property.Attribute == null ) ? property.PropertyInfo.Name : ( property.Attribute.GetLocalizedDisplayName() ?? property.PropertyInfo.Name );
    }

    public Type ForeignType { get; private set; }

    public string PropertyName { get; private set; }

    public string PropertyHeader { get; private set; }

    public bool IsChecked
    {
      get
      {
        return m_isChecked;
      }
      set
      {
        if( m_isChecked == value )
          return;
        m_isChecked = value;
        this.SetChanged( "IsChecked" );
      }
    }

    public override string ToString()
    {
      return this.PropertyHeader;
    }
  }
}

namespace Solribex.Desktop.Controls.Helpers
{
  /// <summary>Searches of the visual tree.</summary>
  public static class VisualHelpers
  {
    /// <summary>The nearest ancestor of the type (visual parents, else logical ones), or null.</summary>
    public static T FindParent<T>( DependencyObject child ) where T : DependencyObject
    {
      DependencyObject parent = child;
      while( parent != null )
      {
        parent = ( parent is Visual ) ? VisualTreeHelper.GetParent( parent ) ?? LogicalTreeHelper.GetParent( parent ) : LogicalTreeHelper.GetParent( parent );
        if( parent is T )
          return ( T )parent;
      }
      return null;
    }

    /// <summary>The first descendant of the type, breadth first, or null.</summary>
    public static T FindChild<T>( DependencyObject parent ) where T : DependencyObject
    {
      Queue<DependencyObject> queue = new Queue<DependencyObject>();
      if( parent != null )
        queue.Enqueue( parent );
      while( queue.Count > 0 )
      {
        DependencyObject element = queue.Dequeue();
        for( int i = 0, count = VisualTreeHelper.GetChildrenCount( element ); i < count; i++ )
        {
          DependencyObject child = VisualTreeHelper.GetChild( element, i );
          if( child is T )
            return ( T )child;
          queue.Enqueue( child );
        }
      }
      return null;
    }
  }
}
