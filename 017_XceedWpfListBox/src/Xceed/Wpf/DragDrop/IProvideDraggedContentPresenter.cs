/*
 * Creates, prepares and later clears the ContentPresenter that shows the content being dragged.
 */
using System.Windows.Controls;


namespace Xceed.Wpf.DragDrop
{
  public interface IProvideDraggedContentPresenter
  {
    ContentPresenter CreateDraggedContentPresenter();
    void PrepareDraggedContentPresenter( ContentPresenter contentPresenter );
    void ClearDraggedContentPresenter( ContentPresenter contentPresenter );
  }
}
