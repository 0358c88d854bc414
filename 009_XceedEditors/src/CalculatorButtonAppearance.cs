/*
 * Holds per-button appearance overrides for one calculator button and mirrors each change onto the
 * WinCalculatorButton it was built for. Each public property reads its entry from a lazily created
 * LightHashtable keyed by a private static object, and falls back to a Default* value when no
 * entry is found. Setters store a value only when it differs from the default, then push it to the
 * button. Assigning the default, where it differs from the stored entry, or calling the matching
 * Reset method removes the entry and restores the button. ShouldSerialize* reports whether an
 * entry is stored, and the table is dropped once its last entry is removed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Xceed.UI;
using Xceed.Utils.Collections;
using System.ComponentModel;

namespace Xceed.Editors
{
	public sealed class CalculatorButtonAppearance
	{
		#region Internals Constructors

		/// <summary>
		/// Starts with no overrides: the table stays null until a setter first stores a value, so
		/// every getter returns its default.
		/// </summary>
		internal CalculatorButtonAppearance( WinCalculatorButton parentWinCalculatorButton )
		{
			if( parentWinCalculatorButton == null )
				throw new ArgumentNullException( "parentWinCalculatorButton" );

			m_parentWinCalculatorButton = parentWinCalculatorButton;
		}

		/// <summary>
		/// Takes the template's overrides into a new table for a different button; a template with
		/// no table leaves this instance's table null, matching the empty state. The button itself
		/// is not touched here.
		/// </summary>
		internal CalculatorButtonAppearance( CalculatorButtonAppearance template, WinCalculatorButton parentWinCalculatorButton )
		{
			if( parentWinCalculatorButton == null )
				throw new ArgumentNullException( "parentWinCalculatorButton" );

			m_parentWinCalculatorButton = parentWinCalculatorButton;

			if( template.m_properties != null )
			{
				m_properties = new LightHashtable( template.m_properties );
			}
		}

		#endregion
		
		#region Public Properties

		[Description( "The background color of the button." )]
		[Category( "Appearance" )]
		public Color BackColor
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.BackColorPropertyKey );

				if( c != null )
					return ( Color )c;

				return this.DefaultBackColor;
			}
			
			set
			{
				// Color.Empty is the default, so assigning it clears any override rather than
				// storing one, and ShouldSerializeBackColor stays false.
				if( value == this.DefaultBackColor )
				{
					this.ResetBackColor();
					return;
				}

				// With nothing stored, GetPropertyValue gives null and Color.Equals(null) is
				// false, so the value is written; the same color already stored returns early.
				if( value.Equals( this.GetPropertyValue( CalculatorButtonAppearance.BackColorPropertyKey ) ) )
					return;

				this.Properties[ CalculatorButtonAppearance.BackColorPropertyKey ] = value;
				m_parentWinCalculatorButton.BackColor = value;
			}
		}

		internal Color DefaultBackColor
		{
			get
			{
				return Color.Empty;
			}
		}

		public void ResetBackColor()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.BackColorPropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.BackColorPropertyKey );
				// Clearing the button to Color.Empty matches DefaultBackColor; nothing happens
				// when no override is stored.
				m_parentWinCalculatorButton.BackColor = Color.Empty;
			}
		}

		/// <summary>
		/// True only while an override entry is stored.
		/// </summary>
		internal bool ShouldSerializeBackColor()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.BackColorPropertyKey );
		}

		[Description( "The foreground color of the button." )]
		[Category( "Appearance" )]
		public Color ForeColor
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.ForeColorPropertyKey );

				if( c != null )
					return ( Color )c;

				return this.DefaultForeColor;
			}
			
			set
			{
				// Assigning the function's own default, e.g. Red on a Clear button, removes the
				// override instead of storing it.
				if( value == this.DefaultForeColor )
				{
					this.ResetForeColor();
					return;
				}

				if( value.Equals( this.GetPropertyValue( CalculatorButtonAppearance.ForeColorPropertyKey ) ) )
					return;

				this.Properties[ CalculatorButtonAppearance.ForeColorPropertyKey ] = value;
				m_parentWinCalculatorButton.ForeColor = value;
			}
		}

		/// <summary>
		/// Chosen from the button's function on every read: Clear and the four memory functions
		/// give Red, the ten digits give RoyalBlue, and any other function gives MidnightBlue; e.g.
		/// a Seven button yields RoyalBlue.
		/// </summary>
		internal Color DefaultForeColor
		{
			get
			{
				Color color;

				switch( this.ParentWinCalculatorButton.Function )
				{
					case CalculatorFunctions.Clear:
					case CalculatorFunctions.MemoryClear:
					case CalculatorFunctions.MemoryEqual:
					case CalculatorFunctions.MemoryAdd:
					case CalculatorFunctions.MemoryRecall:
			
						color = Color.Red;
						break;
			
					case CalculatorFunctions.Seven:
					case CalculatorFunctions.Eight:
					case CalculatorFunctions.Nine:
					case CalculatorFunctions.Four:
					case CalculatorFunctions.Five:
					case CalculatorFunctions.Six:
					case CalculatorFunctions.One:
					case CalculatorFunctions.Two:
					case CalculatorFunctions.Three:
					case CalculatorFunctions.Zero:

						color = Color.RoyalBlue;
						break;

					default:
			
						color = Color.MidnightBlue;
						break;
				}

				return color;
			}
		}

		public void ResetForeColor()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.ForeColorPropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.ForeColorPropertyKey );
				// Removes the override and sets the button's ForeColor to Color.Empty; the getter
				// afterwards returns DefaultForeColor.
				m_parentWinCalculatorButton.ForeColor = Color.Empty;
			}
		}

		internal bool ShouldSerializeForeColor()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.ForeColorPropertyKey );
		}

		[Description( "The font of the button's text." )]
		[Category( "Appearance" )]
		public Font Font
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.FontPropertyKey );

				if( c != null )
					return ( Font )c;

				return this.DefaultFont;
			}
			
			set
			{
				// DefaultFont is null, so assigning null resets; this check also keeps
				// value.Equals below from running on a null value.
				if( value == this.DefaultFont )
				{
					this.ResetFont();
					return;
				}

				if( value.Equals( this.GetPropertyValue( CalculatorButtonAppearance.FontPropertyKey ) ) )
					return;

				this.Properties[ CalculatorButtonAppearance.FontPropertyKey ] = value;

				m_parentWinCalculatorButton.Font = value;
			}
		}

		internal Font DefaultFont
		{
			get
			{
				return null;
			}
		}

		public void ResetFont()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.FontPropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.FontPropertyKey );
				// Sets the button's Font to null, the same value DefaultFont reports.
				m_parentWinCalculatorButton.Font = null;
			}
		}

		internal bool ShouldSerializeFont()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.FontPropertyKey );
		}

		[Description( "The button's foreground image." )]
		[Category( "Appearance" )]
		public Image Image
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.ImagePropertyKey );

				if( c != null )
					return ( Image )c;

				return this.DefaultImage;
			}
			
			set
			{
				// Assigning the image already stored as the override changes nothing.
				if( this.IsPropertyDefined( CalculatorButtonAppearance.ImagePropertyKey )
					&& object.Equals( value, this.GetPropertyValue( CalculatorButtonAppearance.ImagePropertyKey ) ) )
					return;

				// The default is the button's current image, so assigning the image the button
				// already shows, without an override, counts as a reset and is not stored.
				if( value == this.DefaultImage )
				{
					this.ResetImage();
					return;
				}

				this.Properties[ CalculatorButtonAppearance.ImagePropertyKey ] = value;

				m_parentWinCalculatorButton.Image = value;
			}
		}

		/// <summary>
		/// Returns whatever the button currently shows, so this default is not fixed: once an
		/// override is pushed, it equals that override.
		/// </summary>
		internal Image DefaultImage
		{
			get
			{
				return m_parentWinCalculatorButton.Image;
			}
		}

		public void ResetImage()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.ImagePropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.ImagePropertyKey );
				// Unlike the color resets, this delegates to the button's own ResetImage rather
				// than assigning a value.
				m_parentWinCalculatorButton.ResetImage();
			}
		}

		internal bool ShouldSerializeImage()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.ImagePropertyKey );
		}

		[Description( "The alignment of the button's foreground image." )]
		[Category( "Appearance" )]
		public ContentAlignment ImageAlign
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.ImageAlignPropertyKey );

				if( c != null )
					return ( ContentAlignment )c;

				return this.DefaultImageAlign;
			}
			
			set
			{
				// MiddleCenter is the fixed default: setting TopLeft stores and pushes it, then
				// setting MiddleCenter removes the entry and pushes MiddleCenter back.
				if( value == this.DefaultImageAlign )
				{
					this.ResetImageAlign();
					return;
				}

				// The boxed stored enum is compared with Equals; with nothing stored the result is
				// false and the value is written.
				if( value.Equals( this.GetPropertyValue( CalculatorButtonAppearance.ImageAlignPropertyKey ) ) )
					return;

				this.Properties[ CalculatorButtonAppearance.ImageAlignPropertyKey ] = value;

				m_parentWinCalculatorButton.ImageAlign = value;
			}
		}

		internal ContentAlignment DefaultImageAlign
		{
			get
			{
				return ContentAlignment.MiddleCenter;
			}
		}

		public void ResetImageAlign()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.ImageAlignPropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.ImageAlignPropertyKey );
				m_parentWinCalculatorButton.ImageAlign = this.DefaultImageAlign;
			}
		}

		internal bool ShouldSerializeImageAlign()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.ImageAlignPropertyKey );
		}

		[Description( "The button's background image." )]
		[Category( "Appearance" )]
		public Image BackgroundImage
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.BackgroundImagePropertyKey );

				if( c != null )
					return ( Image )c;

				return this.DefaultBackgroundImage;
			}
			
			set
			{
				// Assigning the image already stored as the override changes nothing.
				if( this.IsPropertyDefined( CalculatorButtonAppearance.BackgroundImagePropertyKey )
					&& object.Equals( value, this.GetPropertyValue( CalculatorButtonAppearance.BackgroundImagePropertyKey ) ) )
					return;

				// As with Image, the default is the button's current background image, so
				// assigning what it already shows without an override is a reset, which does
				// nothing when no entry is stored.
				if( value == this.DefaultBackgroundImage )
				{
					this.ResetBackgroundImage();
					return;
				}

				this.Properties[ CalculatorButtonAppearance.BackgroundImagePropertyKey ] = value;
				m_parentWinCalculatorButton.BackgroundImage = value;
			}
		}

		internal Image DefaultBackgroundImage
		{
			get
			{
				return m_parentWinCalculatorButton.BackgroundImage;
			}
		}

		public void ResetBackgroundImage()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.BackgroundImagePropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.BackgroundImagePropertyKey );
				// Clears the button's background image to null rather than restoring an earlier
				// one.
				m_parentWinCalculatorButton.BackgroundImage = null;
			}
		}

		internal bool ShouldSerializeBackgroundImage()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.BackgroundImagePropertyKey );
		}

		[Description( "The alignment of the button's background image." )]
		[Category( "Appearance" )]
		public ContentAlignment BackgroundImageAlignment
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.BackgroundImageAlignmentPropertyKey );

				if( c != null )
					return ( ContentAlignment )c;

				return this.DefaultBackgroundImageAlignment;
			}
			
			set
			{
				// MiddleCenter is the fixed default, so assigning it removes any override.
				if( value == this.DefaultBackgroundImageAlignment )
				{
					this.ResetBackgroundImageAlignment();
					return;
				}

				if( value.Equals( this.GetPropertyValue( CalculatorButtonAppearance.BackgroundImageAlignmentPropertyKey ) ) )
					return;

				this.Properties[ CalculatorButtonAppearance.BackgroundImageAlignmentPropertyKey ] = value;

				m_parentWinCalculatorButton.BackgroundImageAlignment = value;
			}
		}

		internal ContentAlignment DefaultBackgroundImageAlignment
		{
			get
			{
				return ContentAlignment.MiddleCenter;
			}
		}

		public void ResetBackgroundImageAlignment()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.BackgroundImageAlignmentPropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.BackgroundImageAlignmentPropertyKey );
				m_parentWinCalculatorButton.BackgroundImageAlignment = this.DefaultBackgroundImageAlignment;
			}
		}

		internal bool ShouldSerializeBackgroundImageAlignment()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.BackgroundImageAlignmentPropertyKey );
		}

		[Description( "The style of the button's background image." )]
		[Category( "Appearance" )]
		public ImageStyle BackgroundImageStyle
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.BackgroundImageStylePropertyKey );

				if( c != null )
					return ( ImageStyle )c;

				return this.DefaultBackgroundImageStyle;
			}
			
			set
			{
				// Stretch is the fixed default, so assigning it removes any override rather than
				// storing Stretch.
				if( value == this.DefaultBackgroundImageStyle )
				{
					this.ResetBackgroundImageStyle();
					return;
				}

				if( value.Equals( this.GetPropertyValue( CalculatorButtonAppearance.BackgroundImageStylePropertyKey ) ) )
					return;

				this.Properties[ CalculatorButtonAppearance.BackgroundImageStylePropertyKey ] = value;

				m_parentWinCalculatorButton.BackgroundImageStyle = value;
			}
		}

		internal ImageStyle DefaultBackgroundImageStyle
		{
			get
			{
				return ImageStyle.Stretch;
			}
		}

		public void ResetBackgroundImageStyle()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.BackgroundImageStylePropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.BackgroundImageStylePropertyKey );
				m_parentWinCalculatorButton.BackgroundImageStyle = this.DefaultBackgroundImageStyle;
			}
		}

		internal bool ShouldSerializeBackgroundImageStyle()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.BackgroundImageStylePropertyKey );
		}

		[Description( "The appearance of the button." )]
		[Category( "Appearance" )]
		public ButtonType ButtonType
		{
			get
			{
				object c = this.GetPropertyValue( CalculatorButtonAppearance.ButtonTypePropertyKey );

				if( c != null )
					return ( ButtonType )c;

				return this.DefaultButtonType;
			}
			
			set
			{
				// This check must come before the default check: the default is the button's live
				// type, which equals the override once pushed, so swapping them would make
				// re-assigning the override remove it.
				if( value.Equals( this.GetPropertyValue( CalculatorButtonAppearance.ButtonTypePropertyKey ) ) )
					return;

				if( value == this.DefaultButtonType )
				{
					this.ResetButtonType();
					return;
				}

				this.Properties[ CalculatorButtonAppearance.ButtonTypePropertyKey ] = value;

				m_parentWinCalculatorButton.ButtonType = value;
			}
		}

		/// <summary>
		/// Reads the live button's type, so an assigned type equal to what the button already shows
		/// is treated as a reset unless it matches the stored override.
		/// </summary>
		internal ButtonType DefaultButtonType
		{
			get
			{
				return m_parentWinCalculatorButton.ButtonType;
			}
		}

		public void ResetButtonType()
		{
			if( this.IsPropertyDefined( CalculatorButtonAppearance.ButtonTypePropertyKey ) )
			{
				this.RemovePropertyValue( CalculatorButtonAppearance.ButtonTypePropertyKey );
				// Delegates to the button's ResetButtonType to restore its type.
				m_parentWinCalculatorButton.ResetButtonType();
			}
		}

		internal bool ShouldSerializeButtonType()
		{
			return this.IsPropertyDefined( CalculatorButtonAppearance.ButtonTypePropertyKey );
		}

		#endregion
		
		#region Internal Properties
		
		internal WinCalculatorButton ParentWinCalculatorButton
		{
			get
			{
				return m_parentWinCalculatorButton;
			}
		}

		/// <summary>
		/// Creates the table on first access, so only the setters, which index through it,
		/// allocate; readers use GetPropertyValue and IsPropertyDefined, which treat a null table
		/// as empty.
		/// </summary>
		internal IDictionary Properties
		{
			get
			{
				if( m_properties == null )
					m_properties = new LightHashtable();

				return m_properties;
			}
		}
		
		#endregion
		
		#region Internal Methods

		/// <summary>
		/// Pushes the eight Default* values onto the button, ignoring stored overrides; ButtonType
		/// is not assigned. The Image and BackgroundImage defaults are read from the button, so
		/// those two lines write back what it already has.
		/// </summary>
		internal void InitWinButton()
		{
			m_parentWinCalculatorButton.BackColor = this.DefaultBackColor;
			m_parentWinCalculatorButton.ForeColor = this.DefaultForeColor;
			m_parentWinCalculatorButton.Font = this.DefaultFont;
			m_parentWinCalculatorButton.Image = this.DefaultImage;
			m_parentWinCalculatorButton.ImageAlign = this.DefaultImageAlign;
			m_parentWinCalculatorButton.BackgroundImage = this.DefaultBackgroundImage;
			m_parentWinCalculatorButton.BackgroundImageAlignment = this.DefaultBackgroundImageAlignment;
			m_parentWinCalculatorButton.BackgroundImageStyle = this.DefaultBackgroundImageStyle;
		}
		
		/// <summary>
		/// Returns null when no table exists, otherwise the table's entry for the key; a non-null
		/// result is taken by the getters as an override.
		/// </summary>
		internal object GetPropertyValue( object key )
		{
			if( m_properties == null )
				return null;

			return m_properties[ key ];
		}

		/// <summary>
		/// Drops the table when its last entry goes, keeping the rule that a null table means no
		/// overrides, so a copy made from this instance also starts with a null table.
		/// </summary>
		internal void RemovePropertyValue( object key )
		{
			if( m_properties == null )
				return;

			m_properties.Remove( key );
			
			if( m_properties.Count == 0 )
				m_properties = null;
		}

		/// <summary>
		/// Tests for the key with IndexOf, -1 meaning absent; a null table means nothing is
		/// defined.
		/// </summary>
		internal bool IsPropertyDefined( object key )
		{
			if( m_properties == null )
				return false;

			return( m_properties.IndexOf( key ) != -1 );
		}

		#endregion

		/// <summary>
		/// Nine distinct plain objects, one per public property, shared by all instances; no two
		/// keys compare equal.
		/// </summary>
		private static readonly object BackColorPropertyKey = new object();
		private static readonly object ForeColorPropertyKey = new object();
		private static readonly object FontPropertyKey = new object();
		private static readonly object ImagePropertyKey = new object();
		private static readonly object ImageAlignPropertyKey = new object();
		private static readonly object BackgroundImagePropertyKey = new object();
		private static readonly object BackgroundImageAlignmentPropertyKey = new object();
		private static readonly object BackgroundImageStylePropertyKey = new object();
		private static readonly object ButtonTypePropertyKey = new object();
		/// <summary>
		/// Null whenever no override is stored; created by Properties and dropped by
		/// RemovePropertyValue.
		/// </summary>
		private LightHashtable m_properties = null;
		/// <summary>
		/// Assigned only by the constructors, which reject null.
		/// </summary>
		private WinCalculatorButton m_parentWinCalculatorButton = null;
	}
}
