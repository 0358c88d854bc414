/*
 * Pools reusable objects through weak references, so the garbage collector may reclaim pooled
 * items at any time. AcquireObject pops entries until it finds a live target, resets it and
 * returns it. If none is live, it calls CreateObject. ReleaseObject pushes a new weak reference. A
 * single lock guards the stack.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Xceed.Utils.Collections
{
	abstract internal class ObjectCache<T>:IDisposable where T : class
	{
		public ObjectCache()
		{
			m_lock = new object();
			m_objects = new Stack<WeakReference>();
		}

		~ObjectCache()
		{
			Dispose( false );
		}

		#region IDisposable interface

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		#endregion

		protected abstract T CreateObject();

		/// <summary>
		/// Only an explicit Dispose disposes the pooled objects that are still alive; the finalizer
		/// path does nothing.
		/// </summary>
		protected virtual void Dispose( bool explicitDispose )
		{
			if( explicitDispose )
			{
				lock( this.m_lock )
				{
					foreach( var wr in this.m_objects )
					{
						object o = wr.Target;

						if( o != null )
						{
							IDisposable d = this.ToIDisposable( o );

							if( d != null )
								d.Dispose();
						}
					}

					this.m_objects.Clear();
				}
			}
		}
		public T AcquireObject()
		{
			T o = default( T );

			WeakReference wr;

			// Entries whose targets were collected are discarded, and the loop continues until a
			// live object is found or the stack is empty.
			do
			{
				wr = null;

				lock( this.m_lock )
				{
					if( this.m_objects.Count > 0 )
						wr = this.m_objects.Pop();
				}

				if( wr != null )
					o = wr.Target as T;

			} while( ( wr != null ) && ( o == null ) );

			if( o != null )
			{
				this.ResetObject( o );
			}
			else
			{
				o = this.CreateObject();
			}

			return o;
		}

		/// <summary>
		/// Null is ignored. Releasing the same object twice leaves two entries for it.
		/// </summary>
		public void ReleaseObject( T o )
		{
			if( o != null )
			{
				WeakReference wr = new WeakReference( o );

				lock( this.m_lock )
				{
					this.m_objects.Push( wr );
				}
			}
		}

		protected virtual void ResetObject( T o )
		{
		}

		protected virtual IDisposable ToIDisposable( object o )
		{
			return ( o as IDisposable );
		}

		// Private fields
		private Object m_lock;
		private Stack<WeakReference> m_objects;
	}
}
