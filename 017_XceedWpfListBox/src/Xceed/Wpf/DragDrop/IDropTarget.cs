/*
 * Drop-target contract in which every call receives the same DragDropContext. CanDropElement
 * decides whether the element is accepted, and enter, over, leave and drop callbacks follow, with
 * DragOver also receiving the mouse Point.
 */
using System.Windows.Controls;


namespace Xceed.Wpf.DragDrop
{
  public interface IDropTarget
  {
    bool CanDropElement( DragDropContext dragContext );
    void DragEnter( DragDropContext dragContext );
    void DragOver( DragDropContext dragContext, System.Windows.Point mousePosition );
    void DragLeave( DragDropContext dragContext );
    void Drop( DragDropContext dragContext );
  }
}
