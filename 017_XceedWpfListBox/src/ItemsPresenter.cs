/*
 * Hosts the list box's items panel and forwards scrolling to it.
 * InitializeAndLoadItemsPanelTemplate finds the enclosing ListBox, takes its ItemsPanel or else a
 * default vertical StackPanel template parsed from XAML, instantiates the panel and makes it the
 * Content. Every IScrollInfo member then passes straight through to that panel, so none of them
 * may be used before the panel is loaded.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Xceed.Wpf.ListBox
{
  public sealed class ItemsPresenter : ContentControl, IScrollInfo
  {
    /// <summary>
    /// The presenter itself takes no keyboard focus, and with TabNavigation Once, Tab treats its
    /// contents as a single stop.
    /// </summary>
    public ItemsPresenter()
    {
      this.IsTabStop = false;
      this.SetValue( KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Once );
    }

    #region private fields

    /// <summary>
    /// Set only by InitializeAndLoadItemsPanelTemplate; m_panelIScrollInfo is the same object seen
    /// as IScrollInfo.
    /// </summary>
    private PanelBase m_panel;
    private IScrollInfo m_panelIScrollInfo;

    //default items panel
    static private string DefaultItemsPanelTemplateString = "<sllb:ItemsPanelTemplate "
      +"xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" "
    + "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" "
    + "xmlns:sllb=\"http://schemas.components.example/wpf/xaml/listbox\">"
    + "<sllb:StackPanel Orientation=\"Vertical\"/>"
    + "</sllb:ItemsPanelTemplate>";

    #endregion

    #region private methods

    /// <summary>
    /// Needs the presenter to already sit in the logical tree; throws ListBoxInternalException when
    /// it has no FrameworkElement parent, and ListBoxException when the template root is not a
    /// PanelBase.
    /// </summary>
    internal void InitializeAndLoadItemsPanelTemplate()
    {
      //locate the listbox
      var parentObject = this.Parent as FrameworkElement;
      while( parentObject != null )
      {
        // Stops at the topmost FrameworkElement, whose logical parent is null or not a FrameworkElement.
        var nextParent = parentObject.Parent as FrameworkElement;
        if( nextParent == null )
          break;
        parentObject = nextParent;
      }

      if( parentObject == null )
        throw new ListBoxInternalException( "The ItemsPresenter has no parent." );

      // The ListBox is looked for as the visual parent of the topmost logical element, since in a
      // control template the root's visual parent is the templated control.
      var listboxParent = VisualTreeHelper.GetParent( parentObject ) as ListBox;

      ItemsPanelTemplate template = null;

      //from listbox, search for the panelTemplate
      if( listboxParent != null )
      {
        // A null ItemsPanel falls through to the default template below.
        template = listboxParent.ItemsPanel;
      }

      //if no succeed, use the default one (the StackPanel)
      if( template == null )
        template = XamlReader.Load( System.Xml.XmlReader.Create( new System.IO.StringReader( ItemsPresenter.DefaultItemsPanelTemplateString ) ) ) as ItemsPanelTemplate; //via format template string

      //load the ItemsPanelTemplate Content (xaml)
      m_panel = template.LoadContent() as PanelBase;

      // The panel must derive from PanelBase because it is also the target of all forwarded
      // IScrollInfo calls.
      if( m_panel == null )
        throw new ListBoxException( "The ItemsPanelTemplate root element must be a class derived from PanelBase." );

      m_panelIScrollInfo = m_panel;

      //assign new panel to ItemsPresenter.Content
      //v1.0.3 : or it may fails at rendering when visiting the panel with VisualTreeHelper.GetChildrenCount
      this.Content = m_panel;

    }
    #endregion

    #region IScrollInfo Members

    /// <summary>
    /// The ScrollViewer talks to the presenter, but all scroll state, offsets, extents and
    /// viewport, lives in the panel.
    /// </summary>
    bool IScrollInfo.CanHorizontallyScroll
    {
      get
      {
        return m_panelIScrollInfo.CanHorizontallyScroll;
      }
      set
      {
        m_panelIScrollInfo.CanHorizontallyScroll = value;
      }
    }

    bool IScrollInfo.CanVerticallyScroll
    {
      get
      {
        return m_panelIScrollInfo.CanVerticallyScroll;
      }
      set
      {
        m_panelIScrollInfo.CanVerticallyScroll = value;
      }
    }

    double IScrollInfo.ExtentHeight
    {
      get
      {
        return m_panelIScrollInfo.ExtentHeight;
      }
    }

    double IScrollInfo.ExtentWidth
    {
      get
      {
        return m_panelIScrollInfo.ExtentWidth;
      }
    }

    double IScrollInfo.HorizontalOffset
    {
      get
      {
        return m_panelIScrollInfo.HorizontalOffset;
      }
    }

    void IScrollInfo.LineDown()
    {
      m_panelIScrollInfo.LineDown();
    }

    void IScrollInfo.LineLeft()
    {
      m_panelIScrollInfo.LineLeft();
    }

    void IScrollInfo.LineRight()
    {
      m_panelIScrollInfo.LineRight();
    }

    void IScrollInfo.LineUp()
    {
      m_panelIScrollInfo.LineUp();
    }

    /// <summary>
    /// The panel decides how to bring the visual into view and returns the rectangle it reports as
    /// shown.
    /// </summary>
    Rect IScrollInfo.MakeVisible( Visual visual, Rect rectangle )
    {
      return m_panelIScrollInfo.MakeVisible( visual, rectangle );
    }

    void IScrollInfo.MouseWheelDown()
    {
      m_panelIScrollInfo.MouseWheelDown();
    }

    void IScrollInfo.MouseWheelLeft()
    {
      m_panelIScrollInfo.MouseWheelLeft();
    }

    void IScrollInfo.MouseWheelRight()
    {
      m_panelIScrollInfo.MouseWheelRight();
    }

    void IScrollInfo.MouseWheelUp()
    {
      m_panelIScrollInfo.MouseWheelUp();
    }

    void IScrollInfo.PageDown()
    {
      m_panelIScrollInfo.PageDown();
    }

    void IScrollInfo.PageLeft()
    {
      m_panelIScrollInfo.PageLeft();
    }

    void IScrollInfo.PageRight()
    {
      m_panelIScrollInfo.PageRight();
    }

    void IScrollInfo.PageUp()
    {
      m_panelIScrollInfo.PageUp();
    }

    /// <summary>
    /// Handing the owner to the panel lets the panel signal the ScrollViewer when its extent or
    /// offsets change.
    /// </summary>
    ScrollViewer IScrollInfo.ScrollOwner
    {
      get
      {
        return m_panelIScrollInfo.ScrollOwner;
      }
      set
      {
        m_panelIScrollInfo.ScrollOwner = value;
      }
    }

    /// <summary>
    /// Offsets are passed on as given; clamping, if any, happens in the panel or its view.
    /// </summary>
    void IScrollInfo.SetHorizontalOffset( double offset )
    {
      m_panelIScrollInfo.SetHorizontalOffset( offset );
    }

    void IScrollInfo.SetVerticalOffset( double offset )
    {
      m_panelIScrollInfo.SetVerticalOffset( offset );
    }

    double IScrollInfo.VerticalOffset
    {
      get
      {
        return m_panelIScrollInfo.VerticalOffset;
      }
    }

    double IScrollInfo.ViewportHeight
    {
      get
      {
        return m_panelIScrollInfo.ViewportHeight;
      }
    }

    double IScrollInfo.ViewportWidth
    {
      get
      {
        return m_panelIScrollInfo.ViewportWidth;
      }
    }

    #endregion

  }
}
