// Stand-in: the AvalonDock core (docking manager, layout model, themes) is in no folder. A plain stand-in with only
// the members that 010, 018/019 and Solribex's ModelsTreeView (032) call: a layout tree of panes and documents, the
// manager's layout, active content and theme. No docking, floating or layout rendering.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Themes;

namespace Xceed.Wpf.AvalonDock.Layout
{
  /// <summary>A node of the layout tree.</summary>
  public abstract class LayoutElement
  {
    public LayoutElement Parent { get; internal set; }

    internal virtual IEnumerable<LayoutElement> ChildElements
    {
      get { yield break; }
    }
  }

  /// <summary>A layout node holding children of one kind (their Parent follows the collection).</summary>
  public abstract class LayoutGroup<T> : LayoutElement where T : LayoutElement
  {
    protected LayoutGroup()
    {
      this.Children = new ObservableCollection<T>();
      this.Children.CollectionChanged += ( s, e ) =>
      {
        if( e.OldItems != null )
          foreach( T child in e.OldItems )
            child.Parent = null;
        if( e.NewItems != null )
          foreach( T child in e.NewItems )
            child.Parent = this;
      };
    }

    public ObservableCollection<T> Children { get; private set; }

    internal override IEnumerable<LayoutElement> ChildElements
    {
      get { return this.Children; }
    }
  }

  /// <summary>Content shown in a pane, with its title.</summary>
  public abstract class LayoutContent : LayoutElement
  {
    public object Content { get; set; }

    public string Title { get; set; }
  }

  public class LayoutDocument : LayoutContent
  {
  }

  public class LayoutAnchorable : LayoutContent
  {
  }

  /// <summary>The documents' tab pane.</summary>
  public class LayoutDocumentPane : LayoutGroup<LayoutContent>
  {
  }

  /// <summary>A row or column of panes.</summary>
  public class LayoutPanel : LayoutGroup<LayoutElement>
  {
  }

  /// <summary>Root of a docking manager's layout: one panel, holding a document pane to begin with.</summary>
  public class LayoutRoot : LayoutElement
  {
    public LayoutRoot()
    {
      this.RootPanel = new LayoutPanel();
      this.RootPanel.Parent = this;
      this.RootPanel.Children.Add( new LayoutDocumentPane() );
    }

    public LayoutPanel RootPanel { get; private set; }

    internal override IEnumerable<LayoutElement> ChildElements
    {
      get { yield return this.RootPanel; }
    }
  }

  public static class LayoutElementExtensions
  {
    /// <summary>Every node under the element, depth first.</summary>
    public static IEnumerable<LayoutElement> Descendents( this LayoutElement element )
    {
      foreach( LayoutElement child in element.ChildElements )
      {
        yield return child;
        foreach( LayoutElement descendent in child.Descendents() )
          yield return descendent;
      }
    }
  }
}

namespace Xceed.Wpf.AvalonDock.Themes
{
  /// <summary>A docking theme: the resource dictionary the manager merges.</summary>
  public abstract class Theme : DependencyObject
  {
    public abstract Uri GetResourceUri();
  }
}

namespace Xceed.Wpf.AvalonDock
{
  /// <summary>
  /// The docking manager: its layout, the active content (a LayoutContent) and its theme, whose
  /// dictionary it merges into its resources.
  /// </summary>
  public class DockingManager : Control
  {
    private Theme m_theme;
    private ResourceDictionary m_themeResources;

    public DockingManager()
    {
      this.Layout = new LayoutRoot();
    }

    public LayoutRoot Layout { get; set; }

    public object ActiveContent { get; set; }

    public Theme Theme
    {
      get
      {
        return m_theme;
      }
      set
      {
        if( m_themeResources != null )
          this.Resources.MergedDictionaries.Remove( m_themeResources );

        m_theme = value;
        m_themeResources = ( value == null ) ? null : new ResourceDictionary() { Source = value.GetResourceUri() };

        if( m_themeResources != null )
          this.Resources.MergedDictionaries.Add( m_themeResources );
      }
    }

    /// <summary>
    /// Closes the content: the LayoutContent given, or the one whose Content it is, or else the
    /// active content; it leaves its pane.
    /// </summary>
    public void CloseActiveContent( object content )
    {
      LayoutContent layoutContent = content as LayoutContent;
      if( layoutContent == null )
      {
        foreach( LayoutElement element in this.Layout.Descendents() )
        {
          LayoutContent candidate = element as LayoutContent;
          if( candidate != null && object.ReferenceEquals( candidate.Content, content ) )
            layoutContent = candidate;
        }
      }

      if( layoutContent == null )
        layoutContent = this.ActiveContent as LayoutContent;

      LayoutDocumentPane pane = ( layoutContent == null ) ? null : layoutContent.Parent as LayoutDocumentPane;
      if( pane != null )
        pane.Children.Remove( layoutContent );

      if( object.ReferenceEquals( this.ActiveContent, layoutContent ) )
        this.ActiveContent = null;
    }
  }
}
