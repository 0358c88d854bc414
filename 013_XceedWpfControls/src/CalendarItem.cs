/*
 * Represents one day cell of a calendar as a lightweight DependencyObject that holds a date, a
 * preview flag and optional content with either a template or a template selector. The content
 * properties reuse ContentControl's property identifiers through AddOwner, so bindings and styles
 * written for ContentControl also apply here. A change callback keeps the read-only HasContent
 * flag matched to whether Content is null. Both template properties share one callback that throws
 * when both have a local value, so a caller must clear one before setting the other.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Globalization;

namespace Xceed.Wpf.Controls
{
	public class CalendarItem : DependencyObject
	{
		/// <summary>
		/// Assigning any non-null Content sets HasContent to true through OnContentChanged, and
		/// assigning null sets it back to false.
		/// </summary>
		public static readonly DependencyProperty ContentProperty = ContentControl.ContentProperty.AddOwner( typeof( CalendarItem ), new PropertyMetadata( OnContentChanged ) );
		/// <summary>
		/// The template and the selector both route to OnContentTemplateChanged, which rejects the
		/// pair once both are set locally.
		/// </summary>
		public static readonly DependencyProperty ContentTemplateProperty = ContentControl.ContentTemplateProperty.AddOwner( typeof( CalendarItem ), new PropertyMetadata( OnContentTemplateChanged ) );
		public static readonly DependencyProperty ContentTemplateSelectorProperty = ContentControl.ContentTemplateSelectorProperty.AddOwner( typeof( CalendarItem ), new PropertyMetadata( OnContentTemplateChanged ) );

		/// <summary>
		/// The key stays private so only this class can write HasContent; other code reads it
		/// through HasContentProperty and cannot set it.
		/// </summary>
		private static readonly DependencyPropertyKey HasContentPropertyKey = DependencyProperty.RegisterReadOnly( "HasContent", typeof( bool ), typeof( CalendarItem ), new PropertyMetadata( false ) );
		public static readonly DependencyProperty HasContentProperty = HasContentPropertyKey.DependencyProperty; 

		internal CalendarItem( DateTime calendarDate )
			: this( calendarDate, false )
		{
		}

		/// <summary>
		/// padding becomes IsPreview. The automation id is the day of month formatted with the
		/// current culture, so a preview 30 and a current 30 receive the same id.
		/// </summary>
		internal CalendarItem( DateTime calendarDate, bool padding )
		{
			AutomationProperties.SetAutomationId( this, calendarDate.Day.ToString() );

			this.Date = calendarDate;
			this.IsPreview = padding;
		}

		public object Content
		{
			get
			{
				return this.GetValue( ContentProperty );
			}
			set
			{
				this.SetValue( ContentProperty, value );
			}
		}

		private static void OnContentChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			CalendarItem owner = sender as CalendarItem;
			if( null == owner )
				return;

			// Only null counts as empty; an empty string or any other object still sets HasContent
			// to true.
			owner.HasContent = ( null != e.NewValue );
		}

		public DataTemplate ContentTemplate
		{
			get
			{
				return ( DataTemplate )this.GetValue( ContentTemplateProperty );
			}
			set
			{
				this.SetValue( ContentTemplateProperty, value );
			}
		}

		private static void OnContentTemplateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			CalendarItem owner = sender as CalendarItem;
			if( null == owner )
				return;

			owner.CheckTemplateAndTemplateSelector( ContentTemplateProperty, ContentTemplateSelectorProperty );
		}

		public DataTemplateSelector ContentTemplateSelector
		{
			get
			{
				return ( DataTemplateSelector )this.GetValue( ContentTemplateSelectorProperty );
			}
			set
			{
				this.SetValue( ContentTemplateSelectorProperty, value );
			}
		}

		public bool HasContent
		{
			get
			{
				return ( bool )this.GetValue( HasContentProperty );
			}
			private set
			{
				this.SetValue( HasContentPropertyKey, value );
			}
		}

		public bool IsPreview
		{
			get;
			private set;
		}

		public DateTime Date
		{
			get;
			private set;
		}

		public bool IsToday
		{
			get
			{
				// Recomputed from the local clock on every read, and the time part of Date is
				// ignored, so an item dated today at 23:59 still counts as today.
				return this.Date.Date == DateTime.Now.Date;
			}
		}

		public override string ToString()
		{
			// For example, a preview item for the 3rd gives Preview-3 and a regular one gives 3,
			// always with invariant digits.
			if( this.IsPreview )
				return "Preview-" + this.Date.Day.ToString( CultureInfo.InvariantCulture );
			else
				return this.Date.Day.ToString( CultureInfo.InvariantCulture );
		}

		private static bool IsTemplateSelectorDefined( DependencyObject obj, DependencyProperty templateSelectorProperty )
		{
			// ReadLocalValue sees only a value set directly on this object, so a value that comes
			// from a style setter is not counted, and neither is a local null.
			object value = obj.ReadLocalValue( templateSelectorProperty );

			//it is undefined when we get DependencyProperty.UnsetValue
			return ( null != value ) && ( value != DependencyProperty.UnsetValue );
		}

		private static bool IsTemplateDefined( DependencyObject obj, DependencyProperty templateProperty )
		{
			object value = obj.ReadLocalValue( templateProperty );

			//it is undefined when we get DependencyProperty.UnsetValue
			return ( null != value ) && ( value != DependencyProperty.UnsetValue );
		}

		private void CheckTemplateAndTemplateSelector( DependencyProperty templateProperty, DependencyProperty templateSelectorProperty )
		{
			// Runs after either property has changed, so the exception surfaces from the SetValue
			// call that left both values defined.
			if( IsTemplateSelectorDefined( this, templateSelectorProperty ) && IsTemplateDefined( this, templateProperty ) )
			{
				throw new InvalidOperationException( "Cannot define both a Template and a TemplateSelector." );
			}
		}
	}
}
