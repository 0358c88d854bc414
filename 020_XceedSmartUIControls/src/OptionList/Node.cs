/*
 * Adapts the tree-view node for the option list by naming its preferred children: plain
 * option-list nodes, check-box nodes and radio-button nodes. The four constructors forward text
 * and image index to the tree-view base unchanged.
 */
using System;
using System.ComponentModel;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls.TreeView;

namespace Xceed.SmartUI.Controls.OptionList
{
	[
	Description( "Represents a SmartItem designed to be used as a node for the SmartOptionList SmartControl." )
	]
	public class Node : Xceed.SmartUI.Controls.TreeView.Node
	{
		#region Construtors

		public Node()
			: base()
		{
		}

		public Node( string text )
			: base( text )
		{
		}

		public Node( int imageIndex )
			: base( imageIndex )
		{
		}

		public Node( string text, int imageIndex )
			: base( text, imageIndex )
		{
		}

		#endregion Construtors

		#region Insertion And Removal Methods

		protected override Type[] PreferredSmartItemTypes
		{
			get
			{
				return new Type[] { typeof( Node ),
									typeof( CheckBoxNode ),
									typeof( RadioButtonNode ) };
			}
		}

		protected override Type[] ExcludedSmartItemTypes
		{
			get
			{
				return null;
			}
		}

		#endregion Insertion And Removal Methods
	}// Node
}
