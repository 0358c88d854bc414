/*
 * Enumerates the element renderers in a list and unwraps border groups along the way. Each list
 * item is followed through its chain of BorderGroupRenderer.MainElementRenderer links until
 * something that is not a border group is reached. Items that do not end in an ElementRenderer are
 * skipped. With a null list, the sequence is empty.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class MainElementRendererEnumerable : IEnumerable 
	{
		public IList List;
		/// <summary>
		/// Set to true by the constructor but not read by the enumerator below.
		/// </summary>
		public bool Deep;

		public MainElementRendererEnumerable(IList list)
		{
			List = list;
			Deep = true;
		}

		public IEnumerator GetEnumerator()
		{
			return new MainElementRendererEnumerator(List);
		}

	}

	internal class MainElementRendererEnumerator : IEnumerator 
	{
		protected ElementRenderer CurrentInternal;
		protected IList ListInternal;
		protected int Index;
		protected int Count;

		public MainElementRendererEnumerator(IList list)
		{
			SetNewList( list );
		}

		/// <summary>
		/// A null list gives Count 0 and Index 0, so the first MoveNext call returns false at once.
		/// </summary>
		public void Reset()
		{
			if ( ListInternal != null )
			{
				this.Count = ListInternal.Count;
				this.Index = -1;
			}
			else
			{
				this.Count = 0;
				this.Index = 0;
			}

			this.CurrentInternal = null;
		}

		public object Current
		{
			get
			{
				return this.CurrentInternal;
			}
		}

		public ElementRenderer CurrentElementRenderer
		{
			get
			{
				return this.CurrentInternal;
			}
		}

		public bool MoveNext()
		{
			// Once Index has reached Count it stays there, so any further calls keep returning
			// false.
			if ( this.Index >= this.Count )
				return false;

			this.Index++;

			bool Result = ( this.Index < this.Count );

			if ( Result )
			{
				object CurrentObject = ListInternal[ this.Index ];

				BorderGroupRenderer CurrentBorderGroup;

				// Nested border groups are unwrapped one level per pass. For example, a border
				// group holding a border group that holds a text renderer yields the text
				// renderer.
				while ( ( CurrentBorderGroup = CurrentObject as BorderGroupRenderer ) != null )
				{
					CurrentObject = CurrentBorderGroup.MainElementRenderer;
				}

				ElementRenderer elementRenderer = CurrentObject as ElementRenderer;

				if( elementRenderer == null )
				{
					// Skips to the next item by recursing, so one level of recursion is used per
					// consecutive item that is not a renderer.
					Result = this.MoveNext();
				}
				else
				{
					this.CurrentInternal = elementRenderer;
				}
			}

			return Result;
		}

		public bool SetNewList( IList list )
		{
			this.ListInternal = list;
			this.Reset();

			return ( list != null );
		}

		public IList List
		{
			get
			{
				return ListInternal;
			}
		}
	}
}
