/*
 * Keeps a column collection that accepts only MergedColumn items and links each added column to
 * the owning MergedHeader. On removal, that link is cleared only if it still points to this owner.
 * Public assignment to MainColumn is ignored, so SetMainColumn is the only way to change it.
 */
using System;

namespace Xceed.Wpf.DataGrid
{
   public class MergedColumnCollection : ColumnCollection
   {
      private readonly MergedHeader m_owner;

      internal MergedColumnCollection( MergedHeader owner, ILogicalParent parent )
         : base( parent )
      {
         if( owner == null )
         {
            throw new ArgumentNullException( "owner" );
         }

         m_owner = owner;
      }

      internal MergedColumnCollection( MergedHeader owner )
      {
         if( owner == null )
         {
            throw new ArgumentNullException( "owner" );
         }

         m_owner = owner;
      }

      public override ColumnBase MainColumn
      {
         get
         {
            return base.MainColumn;
         }

         // Assigned values are discarded without an error.
         set
         {
            //Do nothing. Can't set from MergedColumnCollection
         }
      }

      internal void SetMainColumn( ColumnBase column )
      {
         base.MainColumn = column;
      }

      protected override void OnItemAdding( int index, ColumnBase item )
      {
         MergedColumn mergedColumn = item as MergedColumn;

         // A null item also fails this test, so mergedColumn is never null below.
         if( !( item is MergedColumn ) )
            throw new ArgumentException( "Only a MergedColumn can be added to this collection.", "item" );

         mergedColumn.ParentMergedHeader = m_owner;

         base.OnItemAdding( index, item );
      }

      protected override void OnItemRemoved( int index, ColumnBase item )
      {
         MergedColumn mergedColumn = ( MergedColumn )item;
         // A column whose ParentMergedHeader already points to a different header keeps that link.
         if( mergedColumn.ParentMergedHeader == m_owner )
         {
            mergedColumn.ParentMergedHeader = null;
         }

         base.OnItemRemoved( index, item );
      }
   }
}
