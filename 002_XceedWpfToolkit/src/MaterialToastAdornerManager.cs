/*
 * Hosts each toast in an adorner over its owner and groups those adorners by owner and location,
 * so toasts sharing a corner slide together. CreateAdorner picks the adorner layer and adds the
 * adorner to a group; RemoveAdorner takes it out of the group and the layer and unhooks the
 * handler. ShowToast and HideToast shift the toasts in the new or hidden toast's group by that
 * toast's size plus its margins. SetToastsFinalPosition then settles the same toasts HideToast
 * moved. The nested list is the only shared state, and the show and hide calls do nothing for a
 * toast that CreateAdorner never added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Xceed.Wpf.Toolkit
{
  internal class MaterialToastAdornerManager
  {
    /// <summary>
    /// Each inner list holds the adorners whose toasts share Location and Owner, in the order they
    /// were added; an inner list is dropped once it is empty.
    /// </summary>
    private List<List<MaterialToastAdorner>> _adornerList;

    internal MaterialToastAdornerManager()
    {
      _adornerList = new List<List<MaterialToastAdorner>>();
    }

    internal void CreateAdorner( MaterialToast toast )
    {
      MaterialToastAdorner adorner = null;
      // For a Window owner the adorner goes on the window's content rather than on the window
      // itself.
      if( toast.GetOwner() is Window )
      {
        Window windowOwner = (Window)toast.GetOwner();
        if( windowOwner.Content == null )
        {
          //We need to add something non-constraining if the Window is empty
          windowOwner.Content = new Grid();
          // Laying out the window again puts the new Grid in the visual tree before its adorner
          // layer is looked up.
          windowOwner.UpdateLayout();
        }
        var layer = AdornerLayer.GetAdornerLayer( windowOwner.Content as Visual );
        if( layer == null )
        {
          // The toast is then never added to a group, so later show, hide and remove calls find
          // nothing for it.
          return;
        }
        // RemoveEventHandlers undoes this subscription.
        windowOwner.SizeChanged += toast.WindowOwner_SizeChanged;

        adorner = new MaterialToastAdorner( windowOwner.Content as UIElement )
        {
          Toast = toast
        };
        layer.Add( adorner );
      }
      else
      {
        var layer = AdornerLayer.GetAdornerLayer( toast.GetOwner() );
        if( layer == null )
        {
          return;
        }
        // The owner is clipped to its size at this moment and the adorner clips too, so a toast
        // sliding past the owner's edges is not drawn outside it.
        toast.GetOwner().Clip = new RectangleGeometry( new Rect( 0, 0, toast.GetOwner().ActualWidth, toast.GetOwner().ActualHeight ) );

        adorner = new MaterialToastAdorner( toast.GetOwner() )
        {
          Toast = toast,
          IsClipEnabled = true
        };
        layer.Add( adorner );
      }
      AddAdornerToList( adorner );
      toast.UpdateLayout();
    }

    internal void RemoveAdorner( MaterialToast toast )
    {
      // The handler is removed even when no adorner is found for the toast.
      RemoveEventHandlers( toast );

      MaterialToastAdorner adorner = GetAdorner( toast );
      if( adorner != null )
      {
        RemoveAdornerFromList( adorner );
        // Same element CreateAdorner adorned, so the lookup finds the same layer.
        Visual Vownern = toast.GetOwner() is Window ? ( (Window)toast.GetOwner() ).Content as Visual : toast.GetOwner();
        AdornerLayer layer = AdornerLayer.GetAdornerLayer( Vownern );
        if( layer != null )
        {
          layer.Remove( adorner );
        }
        // Detaches the toast from the adorner's visual children so it can be given another parent.
        adorner.RemoveToast();
        adorner = null;
      }
    }

    internal void ShowToast( MaterialToast toastToShow, Storyboard storyboard )
    {
      List<MaterialToastAdorner> adorners = GetAdornerList( toastToShow );

      if( adorners == null )
      {
        return;
      }
      foreach( MaterialToastAdorner adorner in adorners )
      {
        //Calculate an offset for elements that are already in the same alignement
        if( toastToShow.SlidingDirection == Orientation.Horizontal )
        {
          // Example: a toast 300 wide with margins of 10 on each side shifts every toast in the
          // group by 320, including toastToShow itself once CreateAdorner has added it.
          adorner.Toast.MoveToast( toastToShow.ActualWidth + toastToShow.Margin.Left + toastToShow.Margin.Right, true, storyboard );
        }
        else
        {
          adorner.Toast.MoveToast( toastToShow.ActualHeight + toastToShow.Margin.Bottom + toastToShow.Margin.Top, true, storyboard );
        }
      }
    }

    internal void HideToast( MaterialToast toastToHide, Storyboard storyboard )
    {
      List<MaterialToastAdorner> adorners = GetAdornerList( toastToHide );

      if( adorners == null )
      {
        return;
      }
      //Find all the toast from this alignment that are newer than this oneand move those toasts in a way that the overlapping is removed 
      //(Example: toasts from top left window corner in Horizontal sliding direction will be moved closer to the elementToast, if elementToast is removed, the other 'newer' toasts will animate to left;
      //if elementToast is removed, the other newer toasts will animate to left)
      int indexToast2Remove = adorners.FindIndex( x => object.Equals( x.Toast, toastToHide ) );
      // Only indexes 0 through the hidden toast's index move back, which are the toasts added to
      // the group no later than it; later ones stay put.
      for( int i = 0; i <= indexToast2Remove; i++ )
      {
        var toast = adorners[i].Toast;
        if( toastToHide.SlidingDirection == Orientation.Horizontal )
        {
          toast.MoveToast( toastToHide.ActualWidth + toastToHide.Margin.Left + toastToHide.Margin.Right, false, storyboard );
        }
        else
        {
          toast.MoveToast( toastToHide.ActualHeight + toastToHide.Margin.Bottom + toastToHide.Margin.Top, false, storyboard );
        }
      }
    }

    internal void SetToastsFinalPosition( MaterialToast toastToHide )
    {
      List<MaterialToastAdorner> adorners = GetAdornerList( toastToHide );

      if( adorners == null )
      {
        return;
      }
      // Uses the same index range as HideToast, so it settles exactly the toasts that were moved
      // there.
      int indexToast2Remove = adorners.FindIndex( x => object.Equals( x.Toast, toastToHide ) );
      for( int i = 0; i <= indexToast2Remove; i++ )
      {
        adorners[i].Toast.SetFinalPosition();
      }
    }

    private void AddAdornerToList( MaterialToastAdorner newAdorner )
    {
      foreach( List<MaterialToastAdorner> adorners in _adornerList )
      {
        // A group is matched on its first adorner only; object.Equals also lets two null owners
        // match.
        if( adorners.Count > 0 && adorners[0].Toast.Location == newAdorner.Toast.Location
            && object.Equals( adorners[0].Toast.Owner, newAdorner.Toast.Owner ) )
        {
          adorners.Add( newAdorner );
          return;
        }
      }

      var newAdornersForEachToast = new List<MaterialToastAdorner>();
      newAdornersForEachToast.Add( newAdorner );

      _adornerList.Add( newAdornersForEachToast );
    }

    private void RemoveAdornerFromList( MaterialToastAdorner adornerToRemove )
    {
      if( adornerToRemove == null )
      {
        return;
      }
      foreach( List<MaterialToastAdorner> adorners in _adornerList )
      {
        if( adorners.Count > 0 && adorners[0].Toast.Location == adornerToRemove.Toast.Location
            && object.Equals( adorners[0].Toast.Owner, adornerToRemove.Toast.Owner ) )
        {
          adorners.Remove( adornerToRemove );
          if( adorners.Count == 0 )
          {
            // Removing the empty list keeps GetAdornerList and AddAdornerToList from matching a
            // group with no adorners.
            _adornerList.Remove( adorners );
          }
          return;
        }
      }
    }

    /// <summary>
    /// Returns the whole group containing the toast, or null when the toast is in no group.
    /// </summary>
    private List<MaterialToastAdorner> GetAdornerList( MaterialToast toast )
    {
      foreach( List<MaterialToastAdorner> value in _adornerList )
      {
        foreach( MaterialToastAdorner adorner in value )
        {
          if( object.Equals( adorner.Toast, toast ) )
          {
            return value;
          }
        }
      }
      return null;
    }

    private MaterialToastAdorner GetAdorner( MaterialToast toast )
    {
      foreach( List<MaterialToastAdorner> value in _adornerList )
      {
        foreach( MaterialToastAdorner temp in value )
        {
          if( object.Equals( temp.Toast, toast ) )
          {
            return temp;
          }
        }
      }
      return null;
    }

    private void RemoveEventHandlers( MaterialToast toast )
    {
      // Only Window owners were subscribed in CreateAdorner.
      if( toast.GetOwner() is Window )
      {
        ( (Window)toast.GetOwner() ).SizeChanged -= toast.WindowOwner_SizeChanged;
      }
    }
  }
}
