/*
 * A left-leaning red-black tree of editor data items that keeps each item's Node pointing at the
 * node holding it: CreateNode sets the link and ClearNode removes it. The link lets FindNode find
 * an item's node directly instead of searching. It also lets EnsureNewValue reject an item that
 * already sits in some tree. The optional owner item becomes the Parent of every item stored here.
 */
using System;
using Xceed.Utils.Collections;

namespace Xceed.Wpf.DataGrid
{
	internal sealed class MergedColumnEditorTree : LLRBTree<MergedColumnEditorDataItem>
	{
		internal MergedColumnEditorTree()
			: this( null )
		{
		}

		internal MergedColumnEditorTree( MergedColumnEditorDataItem owner )
		{
			m_owner = owner;
		}

		#region Owner Property

		internal MergedColumnEditorDataItem Owner
		{
			get
			{
				return m_owner;
			}
		}
		#endregion

		protected override LLRBTree<MergedColumnEditorDataItem>.Node CreateNode( MergedColumnEditorDataItem value )
		{
			if( value == null )
				return null;

			var node = new TreeNode( this, value );
			value.Node = node;

			return node;
		}

		protected override void ClearNode( LLRBTree<MergedColumnEditorDataItem>.Node node )
		{
			if( node == null )
				return;

			// Clearing the link lets the item be added to a tree again afterwards.
			node.Value.Node = null;

			base.ClearNode( node );
		}

		protected override LLRBTree<MergedColumnEditorDataItem>.Node FindNode( MergedColumnEditorDataItem value )
		{
			if( value == null )
				return null;

			// Only nodes this tree made are returned; other nodes give null.
			var node = value.Node as TreeNode;

			return ( ( node != null ) && ( node.Tree == this ) ) ? node : null;
		}

		protected override void EnsureValue( MergedColumnEditorDataItem value )
		{
			base.EnsureValue( value );

			if( value == null )
				throw new ArgumentNullException( "value" );
		}

		protected override void EnsureNewValue( MergedColumnEditorDataItem value )
		{
			base.EnsureNewValue( value );

			var currentNode = ( value != null ) ? value.Node as TreeNode : null;
			if( currentNode != null )
				throw new ArgumentException( "The value is already located in a tree.", "value" );
		}

		private sealed class TreeNode : Node, IMergedColumnEditorTreeNode
		{
			internal TreeNode( MergedColumnEditorTree owner, MergedColumnEditorDataItem value )
				: base( owner, value )
			{
			}

			#region Children Property

			/// <summary>
			/// Hides the base Children with the children tree of the held item. It is null when the
			/// node has no item or the item has no children tree.
			/// </summary>
			public new MergedColumnEditorTree Children
			{
				get
				{
					var item = this.Value;

					return ( item != null ) ? item.ChildrenTree : null;
				}
			}
			#endregion
		}

		#region Private Fields
		private readonly MergedColumnEditorDataItem m_owner;
		#endregion

	}
}
