using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Hosts one toast as a visual child on an adorner layer so it draws above the adorned element.
  /// </summary>
  public class MaterialToastAdorner : Adorner
  {
    private MaterialToast _toast;

    public MaterialToastAdorner( UIElement adornedElement )
      : base( adornedElement )
    {
      Licenser.VerifyLicense();
    }

    public MaterialToast Toast
    {
      get
      {
        return _toast;
      }
      set
      {
        _toast = value;

        if( _toast != null )
        {
          // Detaches the toast from any existing parent first, because AddVisualChild fails on an
          // element that already has a visual parent.
          var parent = _toast.Parent;
          if( parent != null )
          {
            //We need to remove the toast from the parent because a control 
            //can be the child of one element only (in this case, the adorner layer or the AdornedElement)
            if( parent is Panel )
            {
              ( (Panel)parent ).Children.Remove( _toast );
            }
            if( parent is ContentControl )
            {
              ( (ContentControl)parent ).Content = null;
            }
            if( parent is Decorator )
            {
              ( (Decorator)parent ).Child = null;
            }
          }
          AddVisualChild( _toast );
        }
      }
    }

    protected override int VisualChildrenCount
    {
      get
      {
        // The count stays at 1 even before Toast is set, so measure, arrange and GetVisualChild
        // assume Toast was assigned first.
        return 1;//We return 1 to indicate that we have one visual child because we add a visual child manually
      }
    }

    protected override Visual GetVisualChild( int index )
    {
      return _toast;
    }

    protected override Size MeasureOverride( Size constraint )
    {
      _toast.Measure( constraint );
      return _toast.DesiredSize;
    }

    protected override Size ArrangeOverride( Size finalSize )
    {
      // Offsetting by the negative left and top margin cancels the margin, so the toast's own
      // position logic decides where it sits.
      _toast.Arrange( new Rect( new Point( -_toast.Margin.Left, -_toast.Margin.Top ), finalSize ) );
      return new Size( _toast.ActualWidth, _toast.ActualHeight );
    }

    internal void RemoveToast()
    {
      this.RemoveVisualChild( Toast );
    }
  }
}
