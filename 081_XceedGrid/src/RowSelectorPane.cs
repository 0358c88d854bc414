/*
 * Defines a grid margin that draws row selectors and keeps its appearance and behavior settings in
 * the property store inherited from its base, not in instance fields. Most settings follow the
 * same cycle. The getter reads the store and falls back to a virtual Default value when nothing is
 * stored. The setter stores the value, repaints and raises a change event through keyed handlers.
 * A Reset method removes the entry so the default shows again. The static object fields at the end
 * are the identity keys for both the stored values and the handlers, and the painting overrides
 * send the background to the theme's row header drawing unless UI styling is overridden.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Grid
{
	/// <summary>
	/// Represents a group margin who can display RowSelectors when
	/// it is included in a TableView.
	/// </summary>
	public class RowSelectorPane : GroupMargin
	{
		/// <summary>
		/// Creates a pane with nothing stored, so every property reports its Default value until it
		/// is assigned.
		/// </summary>
		public RowSelectorPane()
		{
		}

		/// <summary>
		/// Copy constructor reached through CreateInstance. This class declares no instance fields,
		/// because its settings live in the base property store, so it passes the template and the
		/// new parent group to the base constructor and adds nothing.
		/// </summary>
		protected RowSelectorPane( RowSelectorPane template, GroupBase parentGroup ) : base( template, parentGroup )
		{
		}

		#region CurrentImageIndex Property

		/// <summary>
		/// Index into ImageList for the current row's selector. AmbientValue int.MinValue matches
		/// the setter's sentinel: assigning int.MinValue resets the property instead of storing it,
		/// which lets the designer put it back to its default.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The index of the image to use to represent the current row." )]
		[Localizable( true )]
		[AmbientValue( int.MinValue )]
		[TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
		public int CurrentImageIndex
		{
			get
			{
				// When no entry exists, GetPropertyValue yields the PropertyNotSetObject marker,
				// compared here by reference. The getter then returns the virtual default, which
				// is -2 unless a subclass overrides it.
				object value = this.GetPropertyValue( RowSelectorPane.CurrentImageIndexPropertyKey );

				if( value != PropertyNotSetObject )
					return ( int )value;
				else
					return this.DefaultCurrentImageIndex;
			}

			set
			{
				// int.MinValue is never stored. It is treated as a reset, which removes the entry
				// and raises the change event only if a value was stored.
				if( value == int.MinValue )
				{
					this.ResetCurrentImageIndex();
					return;
				}

				// The no-change check runs only when a value is already stored. With nothing
				// stored, assigning a value equal to the default, for example -2, still stores it,
				// repaints and raises the event, and from then on ShouldSerializeCurrentImageIndex
				// reports true.
				if( this.IsPropertyDefined( RowSelectorPane.CurrentImageIndexPropertyKey ) )
				{
					// Equals compares the int with the boxed stored object. Only ints are stored
					// under this key, so an equal value returns early with no repaint and no
					// event.
					if( value.Equals( this.GetPropertyValue( RowSelectorPane.CurrentImageIndexPropertyKey ) ) )
						return;
				}

				// The value is stored before Invalidate and the event, so the repaint and any
				// handler read the new value through the getter.
				this.SetPropertyValue( RowSelectorPane.CurrentImageIndexPropertyKey, value );
				this.Invalidate();

				// Raise the associated event.
				this.OnCurrentImageIndexChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// The getter returns this whenever nothing is stored. It is virtual so a derived pane can
		/// supply another starting index.
		/// </summary>
		protected virtual int DefaultCurrentImageIndex
		{
			get
			{
				return -2;
			}
		}

		/// <summary>
		/// Does nothing when no value is stored, so repeated resets raise no repeated events.
		/// </summary>
		public void ResetCurrentImageIndex()
		{
			if( this.IsPropertyDefined( RowSelectorPane.CurrentImageIndexPropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.CurrentImageIndexPropertyKey );
				this.Invalidate();

				// Raise the associated event.
				this.OnCurrentImageIndexChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// The WinForms designer finds this method by name and writes the property out only when a
		/// value is stored locally, even if that value equals the default.
		/// </summary>
		private bool ShouldSerializeCurrentImageIndex()
		{
			return this.IsPropertyDefined( RowSelectorPane.CurrentImageIndexPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the CurrentImageIndex property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the CurrentImageIndex property is changed." )]
		public event EventHandler CurrentImageIndexChanged
		{
			add
			{
				// Handlers go into the base's keyed handler store under a static key, so the pane
				// declares no delegate field for the event.
				this.AddHandler( RowSelectorPane.CurrentImageIndexChangedEventKey, value );
			}

			remove
			{
				this.RemoveHandler( RowSelectorPane.CurrentImageIndexChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the CurrentImageIndexChanged event.
		/// </summary>
		/// <param name="e">A EventArgs that contains event data.</param>
		protected virtual void OnCurrentImageIndexChanged( EventArgs e )
		{
			// Dispatches the handlers registered under the same key that add and remove use. An
			// override that skips this base call leaves subscribers unnotified.
			this.RaiseEvent( RowSelectorPane.CurrentImageIndexChangedEventKey, e );
		}

		#endregion CurrentImageIndex Property

		#region DefaultImageIndex Property

		/// <summary>
		/// Same store, sentinel, no-change check and event cycle as CurrentImageIndex, using its
		/// own pair of keys. Assigning int.MinValue resets it.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The index of the image to use by default." )]
		[Localizable( true )]
		[AmbientValue( int.MinValue )]
		[TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
		public int DefaultImageIndex
		{
			get
			{
				object value = this.GetPropertyValue( RowSelectorPane.DefaultImageIndexPropertyKey );

				if( value != PropertyNotSetObject )
					return ( int )value;
				else
					return this.DefaultDefaultImageIndex;
			}

			set
			{
				// Sentinel reset, as in the other image index setters: int.MinValue is routed to
				// ResetDefaultImageIndex and never reaches the store.
				if( value == int.MinValue )
				{
					this.ResetDefaultImageIndex();
					return;
				}

				if( this.IsPropertyDefined( RowSelectorPane.DefaultImageIndexPropertyKey ) )
				{
					if( value.Equals( this.GetPropertyValue( RowSelectorPane.DefaultImageIndexPropertyKey ) ) )
						return;
				}

				// Order kept as elsewhere: store, then Invalidate, then raise, so handlers observe
				// the stored value.
				this.SetPropertyValue( RowSelectorPane.DefaultImageIndexPropertyKey, value );

				this.Invalidate();

				// Raise the associated event.
				this.OnDefaultImageIndexChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Returns -2, like each of the six image index defaults in this class. The
		/// DefaultImageIndex getter reports it until a value is stored.
		/// </summary>
		protected virtual int DefaultDefaultImageIndex
		{
			get
			{
				return -2;
			}
		}

		/// <summary>
		/// Removes the stored entry only if present. The event fires only when something actually
		/// changed.
		/// </summary>
		public void ResetDefaultImageIndex()
		{
			if( this.IsPropertyDefined( RowSelectorPane.DefaultImageIndexPropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.DefaultImageIndexPropertyKey );
				this.Invalidate();

				// Raise the associated event.
				this.OnDefaultImageIndexChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeDefaultImageIndex()
		{
			return this.IsPropertyDefined( RowSelectorPane.DefaultImageIndexPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the DefaultImageIndex property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the DefaultImageIndex property is changed." )]
		public event EventHandler DefaultImageIndexChanged
		{
			add
			{
				this.AddHandler( RowSelectorPane.DefaultImageIndexChangedEventKey, value );
			}

			remove
			{
				this.RemoveHandler( RowSelectorPane.DefaultImageIndexChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the DefaultImageIndexChanged event.
		/// </summary>
		/// <param name="e">A EventArgs that contains event data.</param>
		protected virtual void OnDefaultImageIndexChanged( EventArgs e )
		{
			this.RaiseEvent( RowSelectorPane.DefaultImageIndexChangedEventKey, e );
		}

		#endregion DefaultImageIndex Property

		#region EditImageIndex Property

		/// <summary>
		/// Index of the selector image for a row being edited. It follows the same cycle as the
		/// other image indexes, including the int.MinValue reset sentinel and the -2 fallback.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The index of the image to use to represent the row being edited." )]
		[Localizable( true )]
		[AmbientValue( int.MinValue )]
		[TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
		public int EditImageIndex
		{
			get
			{
				object value = this.GetPropertyValue( RowSelectorPane.EditImageIndexPropertyKey );

				if( value != PropertyNotSetObject )
					return ( int )value;
				else
					return this.DefaultEditImageIndex;
			}

			set
			{
				if( value == int.MinValue )
				{
					this.ResetEditImageIndex();
					return;
				}

				// Equality is checked only against a stored value, so the first assignment always
				// stores, repaints and notifies, even when it matches the default.
				if( this.IsPropertyDefined( RowSelectorPane.EditImageIndexPropertyKey ) )
				{
					if( value.Equals( this.GetPropertyValue( RowSelectorPane.EditImageIndexPropertyKey ) ) )
						return;
				}

				this.SetPropertyValue( RowSelectorPane.EditImageIndexPropertyKey, value );
				this.Invalidate();

				// Raise the associated event.
				this.OnEditImageIndexChanged( EventArgs.Empty );
			}
		}

		protected virtual int DefaultEditImageIndex
		{
			get
			{
				return -2;
			}
		}

		/// <summary>
		/// Clearing the entry makes the getter fall back to DefaultEditImageIndex, and the pane
		/// repaints so the change is visible.
		/// </summary>
		public void ResetEditImageIndex()
		{
			if( this.IsPropertyDefined( RowSelectorPane.EditImageIndexPropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.EditImageIndexPropertyKey );
				this.Invalidate();

				// Raise the associated event.
				this.OnEditImageIndexChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeEditImageIndex()
		{
			return this.IsPropertyDefined( RowSelectorPane.EditImageIndexPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the EditImageIndex property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the EditImageIndex property is changed." )]
		public event EventHandler EditImageIndexChanged
		{
			add
			{
				this.AddHandler( RowSelectorPane.EditImageIndexChangedEventKey, value );
			}

			remove
			{
				this.RemoveHandler( RowSelectorPane.EditImageIndexChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the EditImageIndexChanged event.
		/// </summary>
		/// <param name="e">A EventArgs that contains event data.</param>
		protected virtual void OnEditImageIndexChanged( EventArgs e )
		{
			this.RaiseEvent( RowSelectorPane.EditImageIndexChangedEventKey, e );
		}

		#endregion EditImageIndex Property

		#region SelectedImageIndex Property

		/// <summary>
		/// Index of the image for a selected row. The setter, reset and serialization rules are
		/// identical to the other image index properties.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "Gets or sets the index of the image displayed when a Row is selected." )]
		[Localizable( true )]
		[AmbientValue( int.MinValue )]
		[TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
		public int SelectedImageIndex
		{
			get
			{
				object value = this.GetPropertyValue( RowSelectorPane.SelectedImageIndexPropertyKey );

				if( value != PropertyNotSetObject )
					return ( int )value;
				else
					return this.DefaultSelectedImageIndex;
			}

			set
			{
				// int.MinValue comes from the designer's ambient-value convention and is turned
				// into a reset rather than stored.
				if( value == int.MinValue )
				{
					this.ResetSelectedImageIndex();
					return;
				}

				if( this.IsPropertyDefined( RowSelectorPane.SelectedImageIndexPropertyKey ) )
				{
					if( value.Equals( this.GetPropertyValue( RowSelectorPane.SelectedImageIndexPropertyKey ) ) )
						return;
				}

				this.SetPropertyValue( RowSelectorPane.SelectedImageIndexPropertyKey, value );
				this.Invalidate();

				// Raise the associated event.
				this.OnSelectedImageIndexChanged( EventArgs.Empty );
			}
		}

		protected virtual int DefaultSelectedImageIndex
		{
			get
			{
				return -2;
			}
		}

		/// <summary>
		/// No event when nothing was stored, which keeps designer resets from raising spurious
		/// notifications.
		/// </summary>
		public void ResetSelectedImageIndex()
		{
			if( this.IsPropertyDefined( RowSelectorPane.SelectedImageIndexPropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.SelectedImageIndexPropertyKey );
				this.Invalidate();

				// Raise the associated event.
				this.OnSelectedImageIndexChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeSelectedImageIndex()
		{
			return this.IsPropertyDefined( RowSelectorPane.SelectedImageIndexPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the SelectedImageIndex property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the SelectedImageIndex property is changed." )]
		public event EventHandler SelectedImageIndexChanged
		{
			add
			{
				this.AddHandler( RowSelectorPane.SelectedImageIndexChangedEventKey, value );
			}

			remove
			{
				this.RemoveHandler( RowSelectorPane.SelectedImageIndexChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the SelectedImageIndexChanged event.
		/// </summary>
		/// <param name="e">A EventArgs that contains event data.</param>
		protected virtual void OnSelectedImageIndexChanged( EventArgs e )
		{
			this.RaiseEvent( RowSelectorPane.SelectedImageIndexChangedEventKey, e );
		}

		#endregion SelectedImageIndex Property

		#region ErrorImageIndex Property

		/// <summary>
		/// Index of the image for a row that holds an error. It has the same store-or-default
		/// getter and the same sentinel and event handling as the other indexes.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "Gets or sets the index of the image displayed when a row contains an error." )]
		[Localizable( true )]
		[AmbientValue( int.MinValue )]
		[TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
		public int ErrorImageIndex
		{
			get
			{
				object value = this.GetPropertyValue( RowSelectorPane.ErrorImageIndexPropertyKey );

				if( value != PropertyNotSetObject )
					return ( int )value;
				else
					return this.DefaultErrorImageIndex;
			}

			set
			{
				if( value == int.MinValue )
				{
					this.ResetErrorImageIndex();
					return;
				}

				if( this.IsPropertyDefined( RowSelectorPane.ErrorImageIndexPropertyKey ) )
				{
					if( value.Equals( this.GetPropertyValue( RowSelectorPane.ErrorImageIndexPropertyKey ) ) )
						return;
				}

				// Stored as a boxed int under its own key, so it never collides with the other
				// index settings even though they share one store.
				this.SetPropertyValue( RowSelectorPane.ErrorImageIndexPropertyKey, value );
				this.Invalidate();

				// Raise the associated event.
				this.OnErrorImageIndexChanged( EventArgs.Empty );
			}
		}

		protected virtual int DefaultErrorImageIndex
		{
			get
			{
				return -2;
			}
		}

		/// <summary>
		/// Reset repaints and raises ErrorImageIndexChanged only if a value had been stored.
		/// </summary>
		public void ResetErrorImageIndex()
		{
			if( this.IsPropertyDefined( RowSelectorPane.ErrorImageIndexPropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.ErrorImageIndexPropertyKey );
				this.Invalidate();

				// Raise the associated event.
				this.OnErrorImageIndexChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeErrorImageIndex()
		{
			return this.IsPropertyDefined( RowSelectorPane.ErrorImageIndexPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the ErrorImageIndex property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ErrorImageIndex property is changed." )]
		public event EventHandler ErrorImageIndexChanged
		{
			add
			{
				this.AddHandler( RowSelectorPane.ErrorImageIndexChangedEventKey, value );
			}

			remove
			{
				this.RemoveHandler( RowSelectorPane.ErrorImageIndexChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the ErrorImageIndexChanged event.
		/// </summary>
		/// <param name="e">A EventArgs that contains event data.</param>
		protected virtual void OnErrorImageIndexChanged( EventArgs e )
		{
			this.RaiseEvent( RowSelectorPane.ErrorImageIndexChangedEventKey, e );
		}

		#endregion ErrorImageIndex Property

		#region InsertImageIndex Property

		/// <summary>
		/// Index of the image for the insertion row. It is handled exactly like the other image
		/// indexes, with -2 returned until something is stored.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The index of the image to use to represent the insertion row." )]
		[Localizable( true )]
		[AmbientValue( int.MinValue )]
		[TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
		public int InsertImageIndex
		{
			get
			{
				object value = this.GetPropertyValue( RowSelectorPane.InsertImageIndexPropertyKey );

				if( value != PropertyNotSetObject )
					return ( int )value;
				else
					return this.DefaultInsertImageIndex;
			}

			set
			{
				if( value == int.MinValue )
				{
					this.ResetInsertImageIndex();
					return;
				}

				if( this.IsPropertyDefined( RowSelectorPane.InsertImageIndexPropertyKey ) )
				{
					if( value.Equals( this.GetPropertyValue( RowSelectorPane.InsertImageIndexPropertyKey ) ) )
						return;
				}

				this.SetPropertyValue( RowSelectorPane.InsertImageIndexPropertyKey, value );
				this.Invalidate();

				// Raise the associated event.
				this.OnInsertImageIndexChanged( EventArgs.Empty );
			}
		}

		protected virtual int DefaultInsertImageIndex
		{
			get
			{
				return -2;
			}
		}

		/// <summary>
		/// Removing the entry lets the getter return DefaultInsertImageIndex again, and
		/// ShouldSerializeInsertImageIndex then reports false.
		/// </summary>
		public void ResetInsertImageIndex()
		{
			if( this.IsPropertyDefined( RowSelectorPane.InsertImageIndexPropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.InsertImageIndexPropertyKey );
				this.Invalidate();

				// Raise the associated event.
				this.OnInsertImageIndexChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeInsertImageIndex()
		{
			return this.IsPropertyDefined( RowSelectorPane.InsertImageIndexPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the InsertImageIndex property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the InsertImageIndex property is changed." )]
		public event EventHandler InsertImageIndexChanged
		{
			add
			{
				this.AddHandler( RowSelectorPane.InsertImageIndexChangedEventKey, value );
			}

			remove
			{
				this.RemoveHandler( RowSelectorPane.InsertImageIndexChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the InsertImageIndexChanged event.
		/// </summary>
		/// <param name="e">A EventArgs that contains event data.</param>
		protected virtual void OnInsertImageIndexChanged( EventArgs e )
		{
			this.RaiseEvent( RowSelectorPane.InsertImageIndexChangedEventKey, e );
		}

		#endregion InsertImageIndex Property

		#region AllowRowResize Property

		/// <summary>
		/// Behavior flag that defaults to true. Unlike the image indexes, its setter has no reset
		/// sentinel, since any bool is a valid value, and it does not call Invalidate.
		/// </summary>
		[Category( "Behavior" )]
		[Description( "Indicates if the rows can be resized using the row selectors." )]
		public bool AllowRowResize
		{
			get
			{
				object value = this.GetPropertyValue( RowSelectorPane.AllowRowResizePropertyKey );

				if( value != PropertyNotSetObject )
					return ( bool )value;
				else
					return this.DefaultAllowRowResize;
			}

			set
			{
				if( this.IsPropertyDefined( RowSelectorPane.AllowRowResizePropertyKey ) )
				{
					if( value.Equals( this.GetPropertyValue( RowSelectorPane.AllowRowResizePropertyKey ) ) )
						return;
				}

				// No Invalidate here. A change is reported only through AllowRowResizeChanged.
				this.SetPropertyValue( RowSelectorPane.AllowRowResizePropertyKey, value );

				// Raise the associated event.
				this.OnAllowRowResizeChanged( EventArgs.Empty );
			}
		}

		protected virtual bool DefaultAllowRowResize
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Removes the stored flag and raises the event. It does not repaint, matching the setter.
		/// </summary>
		public void ResetAllowRowResize()
		{
			if( this.IsPropertyDefined( RowSelectorPane.AllowRowResizePropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.AllowRowResizePropertyKey );

				// Raise the associated event.
				this.OnAllowRowResizeChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeAllowRowResize()
		{
			return this.IsPropertyDefined( RowSelectorPane.AllowRowResizePropertyKey );
		}

		/// <summary>
		/// Raised when the value of the AllowRowResize property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the AllowRowResize property is changed." )]
		public event EventHandler AllowRowResizeChanged
		{
			add
			{
				this.AddHandler( RowSelectorPane.AllowRowResizeChangedEventKey, value );
			}

			remove
			{
				this.RemoveHandler( RowSelectorPane.AllowRowResizeChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the AllowRowResizeChanged event.
		/// </summary>
		/// <param name="e">A EventArgs that contains event data.</param>
		protected virtual void OnAllowRowResizeChanged( EventArgs e )
		{
			this.RaiseEvent( RowSelectorPane.AllowRowResizeChangedEventKey, e );
		}

		#endregion AllowRowResize Property

		#region HotTracking Property

		/// <summary>
		/// Has no change event. Setting and resetting only store or remove the value and repaint.
		/// </summary>
		[Category( "Behavior" )]
		[Description( "Indicates if hot tracking is enabled for the grid element." )]
		public bool HotTracking
		{
			get
			{
				object value = this.GetPropertyValue( RowSelectorPane.HotTrackingPropertyKey );

				if( value != PropertyNotSetObject )
					return ( bool )value;
				else
				{
					// With nothing stored, IsHotTrackingAmbient is true by its own definition, so
					// the ambient branch is taken. The else branch is reached only when a subclass
					// overrides IsHotTrackingAmbient. Both branches yield true here, because
					// AmbientHotTracking falls back to DefaultHotTracking.
					if( this.IsHotTrackingAmbient )
						return this.AmbientHotTracking;

					else
						return this.DefaultHotTracking;
				}
			}

			set
			{
				if( this.IsPropertyDefined( RowSelectorPane.HotTrackingPropertyKey ) )
				{
					if( value.Equals( this.GetPropertyValue( RowSelectorPane.HotTrackingPropertyKey ) ) )
						return;
				}

				// Unlike the image indexes, no change event follows the store; only a repaint is
				// requested.
				this.SetPropertyValue( RowSelectorPane.HotTrackingPropertyKey, value );
				this.Invalidate();
			}
		}

		/// <summary>
		/// Hook for an inherited value. Here it simply returns DefaultHotTracking, so the ambient
		/// and default results agree unless a subclass overrides one of them.
		/// </summary>
		protected virtual bool AmbientHotTracking
		{
			get
			{
				return this.DefaultHotTracking;
			}
		}

		/// <summary>
		/// Derived from whether a value is stored, so it is hidden from the property grid and from
		/// designer serialization.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public virtual bool IsHotTrackingAmbient
		{
			get
			{
				return ( !this.IsPropertyDefined( RowSelectorPane.HotTrackingPropertyKey ) );
			}
		}

		protected virtual bool DefaultHotTracking
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Removing the entry makes the getter take the ambient path again. No event is raised
		/// because HotTracking declares none.
		/// </summary>
		public void ResetHotTracking()
		{
			if( this.IsPropertyDefined( RowSelectorPane.HotTrackingPropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.HotTrackingPropertyKey );
				this.Invalidate();
			}
		}

		private bool ShouldSerializeHotTracking()
		{
			return this.IsPropertyDefined( RowSelectorPane.HotTrackingPropertyKey );
		}

		#endregion HotTracking Property

		#region ImageList Property

		/// <summary>
		/// RefreshProperties.All tells the property grid to refresh every displayed property after
		/// this one changes.
		/// </summary>
		[Category( "Appearance" )]
		[Description( "The list of images that will be used by each RowSelector when needed." )]
		[RefreshProperties( RefreshProperties.All )]
		public ImageList ImageList
		{
			get
			{
				object value = this.GetPropertyValue( RowSelectorPane.ImageListPropertyKey );

				if( value != PropertyNotSetObject )
					return ( ImageList )value;
				else
					return this.DefaultImageList;
			}

			set
			{
				if( this.IsPropertyDefined( RowSelectorPane.ImageListPropertyKey ) )
				{
					// Reference comparison: assigning the same ImageList instance returns early,
					// but a different instance holding identical images counts as a change. With
					// nothing stored, assigning null still stores null, repaints and raises the
					// event.
					if( this.GetPropertyValue( RowSelectorPane.ImageListPropertyKey ) == value )
						return;
				}

				this.SetPropertyValue( RowSelectorPane.ImageListPropertyKey, value );
				this.Invalidate();

				// Raise the associated event.
				this.OnImageListChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Null unless a subclass overrides it, and the getter passes that null through, so code
		/// that reads ImageList must handle null.
		/// </summary>
		protected virtual ImageList DefaultImageList
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Reset drops the stored reference, so the getter returns DefaultImageList again.
		/// </summary>
		public void ResetImageList()
		{
			if( this.IsPropertyDefined( RowSelectorPane.ImageListPropertyKey ) )
			{
				this.RemovePropertyValue( RowSelectorPane.ImageListPropertyKey );
				this.Invalidate();

				// Raise the associated event.
				this.OnImageListChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeImageList()
		{
			return this.IsPropertyDefined( RowSelectorPane.ImageListPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the ImageList property is changed.
		/// </summary>
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the ImageList property is changed." )]
		public event EventHandler ImageListChanged
		{
			add
			{
				this.AddHandler( RowSelectorPane.ImageListChangedEventKey, value );
			}

			remove
			{
				this.RemoveHandler( RowSelectorPane.ImageListChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the ImageListChanged event.
		/// </summary>
		/// <param name="e">A EventArgs that contains event data.</param>
		protected virtual void OnImageListChanged( EventArgs e )
		{
			this.RaiseEvent( RowSelectorPane.ImageListChangedEventKey, e );
		}

		#endregion ImageList Property

		#region Public Methods

		/// <summary>
		/// Builds a new ImageList from three icons embedded in the assembly that defines
		/// RowSelector, added in the order insertion, edition, current. With all three present they
		/// sit at indexes 0, 1 and 2. A missing resource is skipped without error and shifts later
		/// images down: if only the edition icon is absent, the current icon lands at index 1. The
		/// caller receives a new list that is not assigned to any pane.
		/// </summary>
		public static ImageList GetDefaultImageList()
		{
			ImageList imageList = new ImageList();

			String imageName = string.Empty;

			imageName = "Xceed.Grid.Bitmaps.Insertion.ico";

			// GetManifestResourceStream returns null when the assembly has no resource of that
			// name, hence the null check. The using block closes the stream after each load.
			using( Stream stream = RowSelector.RowSelectorType.Assembly.GetManifestResourceStream( imageName ) )
			{
				if( stream != null )
				{
					// The loaded image is copied into a new Bitmap so the list entry does not
					// depend on the stream, which is disposed when the using block ends.
					imageList.Images.Add( new Bitmap( Image.FromStream( stream ) ) );
				}
			}

			imageName = "Xceed.Grid.Bitmaps.Edition.ico";

			using( Stream stream = RowSelector.RowSelectorType.Assembly.GetManifestResourceStream( imageName ) )
			{
				if( stream != null )
				{
					imageList.Images.Add( new Bitmap( Image.FromStream( stream ) ) );
				}
			}

			imageName = "Xceed.Grid.Bitmaps.Current.ico";

			using( Stream stream = RowSelector.RowSelectorType.Assembly.GetManifestResourceStream( imageName ) )
			{
				if( stream != null )
				{
					imageList.Images.Add( new Bitmap( Image.FromStream( stream ) ) );
				}
			}

			return imageList;
		}

		#endregion Public Methods

		/// <summary>
		/// The getter ignores whatever the base would report and always returns Borders.Empty.
		/// </summary>
		public override Borders Borders
		{
			get
			{
				// Row selectors don't need a Border.
				return Borders.Empty;
			}
		}

		/// <summary>
		/// Used as the back color when none is set: the system control color.
		/// </summary>
		protected override Color DefaultBackColor
		{
			get
			{
				return SystemColors.Control;
			}
		}

		/// <summary>
		/// Returns a RowSelectorPane, not a plain GroupMargin, by passing this pane as the template
		/// for the given parent group. A derived pane that does not override this produces a
		/// RowSelectorPane copy and loses its own type.
		/// </summary>
		protected internal override GroupMargin CreateInstance( GroupBase parentGroup )
		{
			return new RowSelectorPane( this, parentGroup );
		}


		/// <summary>
		/// Reported false unconditionally, so the pane never counts its back color as inherited.
		/// </summary>
		public override bool IsBackColorAmbient
		{
			get
			{
				return false;
			}
		}

		protected internal override void PaintBackground( GridPaintEventArgs e )
		{
			// By default, RowSelectorPanes are always styled using the built-in RowHeader painting method.
			if( this.OverrideUIStyle )
			{
				// With OverrideUIStyle set on this pane, the base background painting runs instead
				// of the theme and nothing more is drawn here.
				base.PaintBackground( e );
				return;
			}

			// The theme path still takes its colors from the resolved display style, so ForeColor
			// and BackColor settings affect the themed header.
			Theme.PaintRowHeaderPane( e.Graphics, e.DisplayRectangle, e.DisplayVisualStyle.ForeColor, e.DisplayVisualStyle.BackColor, 1d );
		}

		/// <summary>
		/// The decision reads OverrideUIStyle from the display style in the event args, not from
		/// the pane's own property as PaintBackground does. Without that override no hot state is
		/// painted at all.
		/// </summary>
		protected internal override void PaintHotState( GridPaintEventArgs e )
		{
			// By default, RowSelectorPanes are not painting the hot-state of the Row they are displaying
			// with a RowSelector.  This is to prevent the row selector from changing its repaint color.
			if( e.DisplayVisualStyle.OverrideUIStyle )
				base.PaintHotState( e );
		}

		/// <summary>
		/// Internal slot for the row currently targeted by a resize, kept in the property store. It
		/// raises no event and requests no repaint.
		/// </summary>
		internal Row RowToResize
		{
			get
			{
				if ( this.IsPropertyDefined( RowSelectorPane.RowToResizePropertyKey ) )
					return ( Row )this.GetPropertyValue( RowSelectorPane.RowToResizePropertyKey );

				return null;
			}
			set
			{
				// Null removes the entry instead of storing null, so the getter's
				// IsPropertyDefined check alone decides whether a resize target exists.
				if ( value == null )
				{
					this.RemovePropertyValue( RowSelectorPane.RowToResizePropertyKey );
					return;
				}

				this.SetPropertyValue( RowSelectorPane.RowToResizePropertyKey, value );
			}
		}

		// PropertyKeys
		private static readonly object CurrentImageIndexPropertyKey = new object();
		/// <summary>
		/// Each event has its own key object, distinct from the property key with the same name.
		/// Entries are told apart by object identity, and the keys are static, so they are shared
		/// by every pane while the values stay per instance.
		/// </summary>
		private static readonly object CurrentImageIndexChangedEventKey = new object();
		private static readonly object DefaultImageIndexPropertyKey = new object();
		private static readonly object DefaultImageIndexChangedEventKey = new object();
		private static readonly object EditImageIndexPropertyKey = new object();
		private static readonly object EditImageIndexChangedEventKey = new object();
		private static readonly object SelectedImageIndexPropertyKey = new object();
		private static readonly object SelectedImageIndexChangedEventKey = new object();
		private static readonly object ErrorImageIndexPropertyKey = new object();
		private static readonly object ErrorImageIndexChangedEventKey = new object();
		private static readonly object InsertImageIndexPropertyKey = new object();
		private static readonly object InsertImageIndexChangedEventKey = new object();
		private static readonly object AllowRowResizePropertyKey = new object();
		private static readonly object AllowRowResizeChangedEventKey = new object();
		/// <summary>
		/// HotTracking has only a property key because it declares no change event.
		/// </summary>
		private static readonly object HotTrackingPropertyKey = new object();
		private static readonly object ImageListPropertyKey = new object();
		private static readonly object ImageListChangedEventKey = new object();
		/// <summary>
		/// Backs the internal RowToResize property. Like HotTracking, it has no paired event key.
		/// </summary>
		private static readonly object RowToResizePropertyKey = new object();
	}
}
