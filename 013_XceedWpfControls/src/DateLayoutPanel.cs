/*
 * Lays out date-entry children in a single row, in the order given by the current culture's short
 * date pattern. Each child is tagged with the attached DateComponent value. During measure the
 * panel creates one non-focusable separator presenter per date separator in the pattern.
 * ArrangeOverride reads the pattern token by token and places the matching child or separator for
 * each token. While arranging, it records the first focusable child, which receives focus entering
 * the panel from outside, and it marks the last placed child. The class handler for the
 * query-move-focus event reads that mark to stop automatic focus advance after the final field.
 */
namespace Xceed.Wpf.Controls
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Primitives;

  public class DateLayoutPanel : Panel
  {
    static DateLayoutPanel()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( DateLayoutPanel ), new FrameworkPropertyMetadata( typeof( DateLayoutPanel ) ) );
      EventManager.RegisterClassHandler( typeof( DateLayoutPanel ), AutoSelectTextBox.QueryMoveFocusEvent, new QueryMoveFocusEventHandler( OnQueryMoveFocus ) );
    }

    /// <summary>
    /// Within each list the longer token comes first, so "dd" is consumed whole instead of being
    /// read as two single "d" tokens.
    /// </summary>
    static readonly string[] YearFormatStrings = { "yyyyy", "yyyy", "yyy", "yy", "y" };
    static readonly string[] MonthFormatStrings = { "MM", "M" };
    static readonly string[] DayFormatStrings = { "dd", "d" };

    /// <summary>
    /// Children tag themselves with this value to claim a slot in the pattern; an untagged child
    /// keeps Unknown and is placed only in leftover positions.
    /// </summary>
    public static readonly DependencyProperty DateComponentProperty = DependencyProperty.RegisterAttached(
      "DateComponent",
      typeof( DateComponent ),
      typeof( DateLayoutPanel ),
      new PropertyMetadata( DateComponent.Unknown ) );

    public static DateComponent GetDateComponent( DependencyObject obj )
    {
      return ( DateComponent )obj.GetValue( DateComponentProperty );
    }

    public static void SetDateComponent( DependencyObject obj, DateComponent value )
    {
      obj.SetValue( DateComponentProperty, value );
    }



    /// <summary>
    /// This flag is private to the panel; it is set during arrange and read only by
    /// OnQueryMoveFocus.
    /// </summary>
    static readonly DependencyProperty IsLastDateComponentProperty = DependencyProperty.RegisterAttached(
      "IsLastDateComponent",
      typeof( bool ),
      typeof( DateLayoutPanel ),
      new UIPropertyMetadata( false ) );

    static bool GetIsLastDateComponent( DependencyObject obj )
    {
      return ( bool )obj.GetValue( IsLastDateComponentProperty );
    }

    static void SetIsLastDateComponent( DependencyObject obj, bool value )
    {
      obj.SetValue( IsLastDateComponentProperty, value );
    }

    public static readonly DependencyProperty SeparatorTemplateProperty = DependencyProperty.Register( "SeparatorTemplate",
                                                                                                       typeof( DataTemplate ), typeof( DateLayoutPanel ),
                                                                                                       new PropertyMetadata( SeparatorTemplateChanged ) );

    public DataTemplate SeparatorTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( SeparatorTemplateProperty );
      }
      set
      {
        this.SetValue( SeparatorTemplateProperty, value );
      }
    }

    /// <summary>
    /// Only raises a flag and requests a new measure; the separator presenters are rebuilt in
    /// MeasureOverride, not here.
    /// </summary>
    static void SeparatorTemplateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var datePanel = sender as DateLayoutPanel;
      if( datePanel == null )
        return;

      datePanel.m_separatorTemplateChanged = true;
      datePanel.InvalidateMeasure();
    }

    readonly List<UIElement> m_separatorList = new List<UIElement>();
    /// <summary>
    /// Starts as true, so the first measure pass also creates the separators.
    /// </summary>
    bool m_separatorTemplateChanged = true;

    /// <summary>
    /// Counts the occurrences of the culture's date separator in the short date pattern; for a
    /// pattern such as "M/d/yyyy" with "/" as the separator it returns 2.
    /// </summary>
    int SeparatorCount
    {
      get
      {
        string dateFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        string separator = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
        int separatorIndex = dateFormat.IndexOf( separator );

        int separatorCount = 0;
        while( separatorIndex >= 0 )
        {
          separatorCount++;
          // The search restarts one character after the last hit, so adjacent separators are each
          // counted.
          separatorIndex = dateFormat.IndexOf( separator, separatorIndex + 1 );
        }

        return separatorCount;
      }
    }

    protected override Size MeasureOverride( Size availableSize )
    {
      // Old separators are removed from the children before new ones are added, so the number of
      // separators always matches the current pattern.
      if( m_separatorTemplateChanged )
      {
        lock( this.InternalChildren.SyncRoot )
        {
          foreach( UIElement item in m_separatorList )
          {
            this.InternalChildren.Remove( item );
          }
          m_separatorList.Clear();

          int separatorCount = SeparatorCount;
          for( int i = 0; i < separatorCount; i++ )
          {
            var separator = new ContentPresenter() { ContentTemplate = this.SeparatorTemplate, Focusable = false };
            m_separatorList.Add( separator );
            this.InternalChildren.Add( separator );
          }
          m_separatorTemplateChanged = false;
        }
      }

      double width = 0;
      double height = 0;

      // The desired size is the row of all children: the widths add up and the height is that of
      // the tallest child.
      foreach( UIElement child in this.InternalChildren )
      {
        child.Measure( availableSize );
        if( child.DesiredSize.Height > height )
        {
          height = child.DesiredSize.Height;
        }
        width += child.DesiredSize.Width;
      }

      return new Size( width, height );
    }

    /// <summary>
    /// For "M/d/yyyy" the tokens come out as Month, Separator, Day, Separator and Year. A token
    /// with no matching child is skipped while the pattern still has text; once the pattern is
    /// empty, each pass places an untagged child or the first child left. This keeps the loop
    /// running until every child is placed.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      string shortDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
      var childenUIElementsList = new List<UIElement>( this.InternalChildren.Cast<UIElement>() );
      double xPos = 0;
      // Reset on every arrange, so the first focusable element is always the first one in the
      // current layout order.
      m_firstFocusable = null;

      var childRect = new Rect( finalSize );
      UIElement lastUIElement = null;

      while( childenUIElementsList.Count > 0 )
      {
        InternalDateComponent nextFormat = GetNextDateComponent( ref shortDatePattern );
        UIElement nextElement = GetNextElement( nextFormat, childenUIElementsList );
        if( nextElement == null && shortDatePattern.Length == 0 )
        {
          // Children left unmatched once the pattern is used up are placed at the end.
          nextElement = childenUIElementsList[ 0 ];
          childenUIElementsList.RemoveAt( 0 );
        }
        if( nextElement != null )
        {
          SetIsLastDateComponent( nextElement, false );

          childRect.X = xPos;
          childRect.Width = nextElement.DesiredSize.Width;
          // Each child is at least as tall as the panel, so fields of different heights line up.
          childRect.Height = Math.Max( nextElement.DesiredSize.Height, finalSize.Height );
          nextElement.Arrange( childRect );

          if( ( nextElement.Focusable ) && ( m_firstFocusable == null ) )
          {
            m_firstFocusable = nextElement;
          }

          xPos = childRect.Right;
          lastUIElement = nextElement;
        }
      }

      if( lastUIElement != null )
      {
        // Every placed element was first set to false, so at most one element carries the flag
        // after arrange.
        SetIsLastDateComponent( lastUIElement, true );
      }

      return finalSize;
    }

    UIElement m_firstFocusable;

    /// <summary>
    /// When focus comes from outside the panel, it is redirected to the first focusable field in
    /// layout order, whichever child was clicked or tabbed to. Before the first arrange,
    /// m_firstFocusable is null and nothing is redirected.
    /// </summary>
    protected override void OnPreviewGotKeyboardFocus( KeyboardFocusChangedEventArgs e )
    {
      base.OnPreviewGotKeyboardFocus( e );

      if( e.Handled || this.IsKeyboardFocusWithin )
        return;

      if( m_firstFocusable != null && e.OriginalSource != m_firstFocusable )
      {
        e.Handled = true;
        m_firstFocusable.Focus();
      }
    }

    /// <summary>
    /// Takes one token off the front of the pattern and returns its kind; the caller's string is
    /// shortened through ref. Separators are checked first, then day, month and year strings; any
    /// other character is dropped one at a time as Unknown.
    /// </summary>
    static InternalDateComponent GetNextDateComponent( ref string format )
    {
      if( format.Length == 0 )
        return InternalDateComponent.Unknown;

      string separator = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
      if( format.StartsWith( separator ) )
      {
        format = format.Substring( separator.Length );
        return InternalDateComponent.Separator;
      }

      foreach( string dayFormat in DayFormatStrings )
      {
        if( format.StartsWith( dayFormat ) )
        {
          format = format.Substring( dayFormat.Length );
          return InternalDateComponent.Day;
        }
      }

      foreach( string monthFormat in MonthFormatStrings )
      {
        if( format.StartsWith( monthFormat ) )
        {
          format = format.Substring( monthFormat.Length );
          return InternalDateComponent.Month;
        }
      }

      foreach( string yearFormat in YearFormatStrings )
      {
        if( format.StartsWith( yearFormat ) )
        {
          format = format.Substring( yearFormat.Length );
          return InternalDateComponent.Year;
        }
      }

      format = format.Substring( 1 );
      return InternalDateComponent.Unknown;
    }

    /// <summary>
    /// Removes the returned element from the list, so each child is placed only once. The cast
    /// compares the attached value with the internal kind by its underlying enum number.
    /// </summary>
    UIElement GetNextElement( InternalDateComponent component, IList<UIElement> collection )
    {
      if( component == InternalDateComponent.Separator )
      {
        // get a separator
        foreach( UIElement separator in m_separatorList )
        {
          if( collection.Contains( separator ) )
          {
            collection.Remove( separator );
            return separator;
          }
        }
      }
      else if( component == InternalDateComponent.Unknown )
      {
        // get any other element
        foreach( UIElement item in collection )
        {
          if( ( DateComponent )item.GetValue( DateComponentProperty ) == DateComponent.Unknown )
          {
            collection.Remove( item );
            return item;
          }
        }
      }
      else
      {
        foreach( UIElement item in collection )
        {
          if( ( InternalDateComponent )item.GetValue( DateComponentProperty ) == component )
          {
            collection.Remove( item );
            return item;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Class handler for the query-move-focus event. It marks the event handled only for text boxes
    /// that are direct children of this panel. If the box is the last field in the layout and has
    /// reached its maximum length, it clears CanMoveFocus, so a full last field does not move focus
    /// out of the panel.
    /// </summary>
    static void OnQueryMoveFocus( object sender, QueryMoveFocusEventArgs e )
    {
      var datePanel = sender as DateLayoutPanel;
      if( datePanel == null )
        return;

      var textBox = e.OriginalSource as AutoSelectTextBox;
      if( textBox == null )
        return;

      if( datePanel.InternalChildren.Contains( textBox ) )
      {
        e.Handled = true;

        if( GetIsLastDateComponent( textBox ) && e.ReachedMaxLength )
        {
          e.CanMoveFocus = false;
        }
      }
    }
  }
}
