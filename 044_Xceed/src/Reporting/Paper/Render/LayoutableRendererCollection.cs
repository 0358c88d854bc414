/*
 * Keeps an ordered list of layoutable renderers on top of CollectionBase. It adds helpers that
 * ignore null, an add that skips duplicates, insertion at a position chosen by a comparer, and
 * sorting of the underlying list. Changes made through List pass through CollectionBase's
 * validation and change hooks. The ICollection constructor and AddRange write InnerList directly,
 * so they bypass those hooks and add items without any null or type check.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
   internal class LayoutableRendererCollection
      : CollectionBase
   {
      #region Constructors

      public LayoutableRendererCollection()
      {
      }

      public LayoutableRendererCollection( ILayoutableRenderer item )
      {
         this.Add( item );
      }

      public LayoutableRendererCollection( ICollection items )
      {
         this.InnerList.AddRange( items );
      }

      #endregion constructors

      #region Public properties

      /// <summary>
      /// An empty collection has Count 0, which is the only way this returns true.
      /// </summary>
      public bool IsEmpty
      {
         get
         {
            return ( this.Count <= 0 );
         }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Returns the new index, or -1 when the item is null and is skipped.
      /// </summary>
      public int Add( ILayoutableRenderer item )
      {
         if( item == null )
            return -1;

         return this.List.Add( item );
      }

      /// <summary>
      /// Returns -1 without adding when the item is null or an equal item is already present.
      /// </summary>
      public int AddUnique( ILayoutableRenderer item )
      {
         if( item == null || this.List.Contains( item ) )
            return -1;

         return this.List.Add( item );
      }

      public void AddRange( ICollection items )
      {
         this.InnerList.AddRange( items );
      }


      public void Remove( ILayoutableRenderer item )
      {
         if( item == null )
            return;

         this.List.Remove( item );
      }
      public void Insert( int index, ILayoutableRenderer item )
      {
         if( item == null )
            return;

         this.List.Insert( index, item );
      }

      /// <summary>
      /// Scans backward from the end, stepping past every element that compares greater than item,
      /// and inserts right after the first one that does not. Equal items therefore land after
      /// existing ones, and an already sorted list stays sorted. For example, inserting 4 into
      /// [1,3,5] starts at index 2; 5 is greater, so it moves to 1; 3 is not greater, so 4 goes in
      /// at index 2. A null item is not inserted, and Count - 1 is returned.
      /// </summary>
      public int Insert( ILayoutableRenderer item, IComparer comparer )
      {
         int listIndex = this.List.Count - 1;
         if( item != null )
         {
            // Linear search
            while( listIndex >= 0 && comparer.Compare( item, this[ listIndex ] ) < 0 )
               --listIndex;

            ++listIndex;

            this.List.Insert( listIndex, item );
         }

         return listIndex;
      }

      public virtual void Sort( IComparer comparer )
      {
         this.InnerList.Sort( comparer );
      }

      public virtual void Sort( int index, int count, IComparer comparer )
      {
         this.InnerList.Sort( index, count, comparer );
      }

      #endregion

      #region Public properties

      public ILayoutableRenderer this[ int index ]
      {
         get
         {
            return ( ILayoutableRenderer )this.List[ index ];
         }
         set
         {
            this.List[ index ] = value;
         }
      }

      #endregion

      #region Public methods

      public int IndexOf( ILayoutableRenderer item )
      {
         return this.List.IndexOf( item );
      }

      /// <summary>
      /// The ILayoutable and IRenderer overloads still look items up by the list's object equality.
      /// </summary>
      public int IndexOf( ILayoutable item )
      {
         return this.List.IndexOf( item );
      }

      public bool Contains( ILayoutableRenderer value )
      {
         return this.List.Contains( value );
      }

      public bool Contains( IRenderer value )
      {
         return this.List.Contains( value );
      }

      #endregion
   }
}
