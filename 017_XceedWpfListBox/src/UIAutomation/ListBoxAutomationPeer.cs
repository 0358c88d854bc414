/*
 * Exposes a list box to UI Automation as a List, whose children are found by walking the visual
 * tree below the owner. Items outside the viewport are skipped together with everything inside
 * them. Among sibling group headers whose group matches the sticky header's data path, only the
 * first is kept. An element that has no peer, is offscreen or yields a ScrollViewer peer is not
 * listed itself, and the walk descends into it to find peers further down.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using Xceed.Wpf.Utils;
using Xceed.Wpf.Toolkit.Core.UIAutomation;

namespace Xceed.Wpf.ListBox.UIAutomation
{
  public class ListBoxAutomationPeer : GenericAutomationPeer
  {
    public ListBoxAutomationPeer( ListBox owner )
      : base( owner )
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.List;
    }

    protected override List<AutomationPeer> GetChildrenCore()
    {
      List<AutomationPeer> list = new List<AutomationPeer>();
      this.GetChildPeers( this.Owner, list );

      return list;
    }

    /// <summary>
    /// Recursive walk. hasFoundStickyInScope is local to each call, so duplicate headers are
    /// filtered only among siblings at the same level.
    /// </summary>
    private void GetChildPeers( UIElement element, List<AutomationPeer> list )
    {
      ListBox owner = (ListBox)this.Owner;

      bool hasFoundStickyInScope = false;
      ListBoxContainer stickyHeader = ( (ListBox)this.Owner ).Panel.LayoutManager.StickyHeader;

      int count = VisualTreeHelper.GetChildrenCount( element );
      for( int i = 0; i < count; i++ )
      {
        FrameworkElement child = VisualTreeHelper.GetChild( element, i ) as FrameworkElement;
        if( child == null )
        {
          continue;
        }

        ListBoxItem childItem = child as ListBoxItem;
        // The visibility test is delegated to the panel's layout manager.
        if( childItem != null && owner.Panel.LayoutManager.IsContainerOutOfViewport( childItem, true ) )
          continue;

        ListBoxGroupHeader groupHeaderSibling = child as ListBoxGroupHeader;

        if( groupHeaderSibling != null && stickyHeader != null )
        {
          GroupDataContext stickyContext = stickyHeader.Content as GroupDataContext;
          GroupDataContext scopeContext = groupHeaderSibling.Content as GroupDataContext;

          // Both headers must carry a GroupDataContext. The header whose data path equals the
          // sticky one is kept the first time and skipped after that.
          if( stickyContext != null && scopeContext != null
              && stickyContext.DataPath.Equals( scopeContext.DataPath ) )
          {
            if( hasFoundStickyInScope )
              continue;

            hasFoundStickyInScope = true;
          }
        }

        AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement( child );
        // A peer that qualifies is added once, and its subtree is left to that peer. Otherwise the
        // walk continues into the child.
        if( ( peer != null ) && ( !( peer.IsOffscreen() || peer is ScrollViewerAutomationPeer ) ) )
        {
          if( !list.Contains( peer ) )
          {
            list.Add( peer );
          }
        }
        else
        {
          GetChildPeers( child, list );
        }
      }
    }
  }
}
