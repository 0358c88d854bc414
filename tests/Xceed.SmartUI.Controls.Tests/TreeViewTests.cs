using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Controls.OptionList;
using Xceed.SmartUI.Controls.TreeView;
using Xunit;
using Node = Xceed.SmartUI.Controls.TreeView.Node;

namespace Xceed.SmartUI.Controls.Tests
{
  public class TreeViewTests
  {
    [Fact]
    public void S4_NodesExpandAndCollapseByCodeKeysAndPlusMinusAndSort()
    {
      SmartTreeView tree = new SmartTreeView();
      tree.Dock = DockStyle.Fill;
      Node documents = new Node( "Documents" );
      Node reports = new Node( "Reports" );
      Node year = new Node( "2026" );
      reports.Items.Add( year );
      documents.Items.AddRange( new SmartItem[] { new Node( "Letters" ), reports } );
      Node music = new Node( "Music" );
      tree.Items.AddRange( new SmartItem[] { music, documents } );

      using( Form form = Harness.Show( tree ) )
      {
        // collapsed: the children take no room; the box at the left of a top-level node expands it: they
        // show indented under their node
        Assert.Equal( 0, reports.Bounds.Height );
        Rectangle row = documents.Bounds;
        // 8 pixels in from a top-level row's left edge is where its expand box lies.
        Harness.Click( tree, new Point( row.Left + 8, row.Top + row.Height / 2 ) );
        Assert.True( documents.Expanded, "top-level box" );
        Assert.True( reports.Bounds.Top >= documents.Bounds.Bottom, "below" );
        Assert.True( reports.Bounds.Left > documents.Bounds.Left, "indented" );

        // Right expands the selected node, Left collapses it; Down walks the shown nodes
        tree.Focus();
        reports.Selected = true;
        // The selection is pumped through before any key is sent.
        Harness.Pump();
        Harness.Key( "Right" );
        Assert.True( reports.Expanded, "right" );
        Harness.Key( "Down" );
        Assert.Same( year, tree.SelectedItem );
        // year is the last shown node (Music, Documents, Letters, Reports, 2026), so End keeps it
        // selected.
        Harness.Key( "End" );
        Assert.Same( year, tree.SelectedItem );
        Harness.Key( "Home" );
        Assert.Same( music, tree.SelectedItem );

        // the plus/minus box left of a node toggles it
        Rectangle bounds = reports.Bounds;
        // A child's box lies 8 pixels left of its bounds, outside the item itself.
        Harness.Click( tree, new Point( bounds.Left - 8, bounds.Top + bounds.Height / 2 ) );
        Assert.False( reports.Expanded, "minus" );
        using( Bitmap bitmap = Harness.Draw( tree ) )
        {
          // The box must draw inside the 10-pixel strip starting 12 pixels left of the node.
          Assert.True( Harness.Inked( bitmap, new Rectangle( bounds.Left - 12, bounds.Top, 10, bounds.Height ) ) > 5, "box drawn" );
          Assert.True( Harness.Inked( bitmap, new Rectangle( row.Left + 1, row.Top, 16, row.Height ) ) > 5, "top-level box drawn" );
          // Music has no children, so its box area must stay blank.
          Assert.Equal( 0, Harness.Inked( bitmap, new Rectangle( music.Bounds.Left + 1, music.Bounds.Top, 16, music.Bounds.Height ) ) );
        }

        // a collapsed node takes the selection from its hidden child
        year.Selected = true;
        // Collapsing a grandparent of the selected node must move the selection to the collapsed
        // node.
        documents.Expanded = false;
        Assert.Same( documents, tree.SelectedItem );

        tree.Sorted = true;
        // Sorted orders by text, putting "Documents" before "Music".
        Assert.Same( documents, tree.Items[ 0 ] );
      }
    }

    // End selects the last node shown: a collapsed last node, not a child hidden under it.
    [Fact]
    public void S4_EndStopsAtACollapsedLastNode()
    {
      SmartTreeView tree = new SmartTreeView();
      tree.Dock = DockStyle.Fill;
      Node music = new Node( "Music" );
      Node documents = new Node( "Documents" );
      documents.Items.Add( new Node( "Letters" ) );
      tree.Items.AddRange( new SmartItem[] { music, documents } );

      using( Form form = Harness.Show( tree ) )
      {
        tree.Focus();
        music.Selected = true;
        Harness.Pump();
        Harness.Key( "End" );
        Assert.Same( documents, tree.SelectedItem );
      }
    }

    [Fact]
    public void S5_OptionListChecksBoxesAndKeepsOneRadioButtonOfAGroup()
    {
      SmartOptionList list = new SmartOptionList();
      list.Dock = DockStyle.Fill;
      CheckBoxNode wrap = new CheckBoxNode( "Wrap" );
      RadioButtonNode small = new RadioButtonNode( "Small" );
      RadioButtonNode large = new RadioButtonNode( "Large" );
      Xceed.SmartUI.Controls.OptionList.Node size = new Xceed.SmartUI.Controls.OptionList.Node( "Size" );
      size.Items.AddRange( new SmartItem[] { small, large } );
      list.Items.AddRange( new SmartItem[] { wrap, size } );
      size.Expanded = true;

      using( Form form = Harness.Show( list ) )
      {
        // Captured before the click; it is disposed only after the comparison.
        Bitmap before = Harness.Draw( list );
        Harness.Click( wrap );
        Assert.True( wrap.Checked, "checked" );
        using( Bitmap after = Harness.Draw( list ) )
          Assert.NotEqual( Harness.Inked( before, wrap.Bounds ), Harness.Inked( after, wrap.Bounds ) );
        before.Dispose();
        list.Focus();
        wrap.Selected = true;
        // Space toggles the selected box, turning it back off.
        Harness.Key( "space" );
        Assert.False( wrap.Checked, "space" );

        Harness.Click( small );
        // Radio buttons under the same node form one group: checking Large unchecks Small.
        Harness.Click( large );
        Assert.True( large.Checked, "large" );
        Assert.False( small.Checked, "small" );
        // Clicking the checked radio button again leaves it checked.
        large.DoClick( ClickSource.Keyboard );
        Assert.True( large.Checked, "stays" );

        // The option list does not take Office2003 and must refuse it.
        Assert.Throws<ArgumentException>( () => list.UIStyle = Xceed.SmartUI.UIStyle.UIStyle.Office2003 );
      }
    }
  }
}
