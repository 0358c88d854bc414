/*
 * A RepeatedList of ElementContainer items. Items live in RepeatedSequence objects, each with its
 * own ArrayList and repetition count, and additions go to the base class's current sequence
 * through the AddToSequence and InsertToSequence overrides. The +, * and ++ operators change the
 * left operand in place and return it, so list + c or list * 3 alter that list rather than build a
 * new one.
 */
using System;
using System.Collections;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	internal class ElementContainerList : RepeatedList, ICloneable
	{
		public ElementContainerList()
		{
		}

		public ElementContainerList( ElementContainer value )
		{
			AddToSequence( value );
		}

		public ElementContainerList( params ElementContainer[] values )
		{
			foreach( ElementContainer value in values )
			{
				AddToSequence( value );
			}
		}

		public ElementContainerList( ElementContainerList ElementContainerList )
		{
			//	Add a copy of each sequence

			foreach( RepeatedSequence sequence in ElementContainerList.Sequences )
			{
				// The ArrayList copy is shallow: the new list gets its own sequences and
				// ArrayLists but shares the ElementContainer objects. This is also what Clone
				// returns.
				RepeatedSequence newSequence = new RepeatedSequence( new ArrayList( sequence.List ), sequence.NumRepetitions );

				Add( newSequence );
			}

			//	Adjust our currency

			int index = ElementContainerList.Sequences.IndexOf( ElementContainerList.CurrentSequenceInternal );

			// If the source's current sequence is not found among its Sequences, IndexOf gives -1
			// and CurrentSequenceInternal is left as it is.
			if( index >= 0 )
			{
				CurrentSequenceInternal = (RepeatedSequence)Sequences[ index ];
			}
		}

		public int Add( ElementContainer value )
		{
			return AddToSequence( value );
		}

		public void AddRange( params ElementContainer[] values )
		{
			foreach( ElementContainer value in values )
			{
				AddToSequence( value );
			}
		}

		public void Insert( int index, ElementContainer value )
		{
			InsertToSequence( index, value );
		}

		/// <summary>
		/// Clears only the current sequence; other sequences keep their items.
		/// </summary>
		public void Clear()
		{
			ObtainCurrentSequence().List.Clear();
		}

		public void RemoveAt( int index )
		{
			// Negative indexes are ignored; rejecting an index past the end is left to
			// ArrayList.RemoveAt.
			if( index >= 0 )
			{
				ObtainCurrentSequence().List.RemoveAt( index );
			}
		}

		public ElementContainer this[ int index ]
		{
			get
			{
				return (ElementContainer)( (IList)this )[ index ];
			}
		}

		public void AddNewSequence( params ElementContainer[] values )
		{
			base.AddNewSequence( -1 );

			AddRange( values );
		}

		public void AddNewSequence( int numRepetitions, params ElementContainer[] values )
		{
			base.AddNewSequence( numRepetitions );

			AddRange( values );
		}

		public static implicit operator ElementContainerList( ElementContainer value )
		{
			return new ElementContainerList( value );
		}

		public static ElementContainerList operator +( ElementContainerList ElementContainerList, ElementContainer value )
		{
			ElementContainerList.Add( value );
			return ElementContainerList;
		}

		public static ElementContainerList operator *( ElementContainerList ElementContainerList, int value )
		{
			ElementContainerList.NumRepetitions = value;
			return ElementContainerList;
		}

		public static ElementContainerList operator ++( ElementContainerList ElementContainerList )
		{
			// Calls the params overload with no values, which adds an empty sequence with -1
			// repetitions.
			ElementContainerList.AddNewSequence();
			return ElementContainerList;
		}

		protected override RepeatedSequence CreateSequence()
		{
			return new RepeatedSequence( new ArrayList() );
		}

		protected override int AddToSequence( object value, RepeatedSequence sequence )
		{
			// The cast throws for any object that is not an ElementContainer, before the list is
			// touched.
			ElementContainer containerValue = (ElementContainer)value;
			return sequence.List.Add( containerValue );
		}

		protected override void InsertToSequence( int index, object value, RepeatedSequence sequence )
		{
			ElementContainer containerValue = (ElementContainer)value;
			sequence.List.Insert( index, containerValue );
		}

		public object Clone()
		{
			return new ElementContainerList( this );
		}
	}
}
