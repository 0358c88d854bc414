/*
 * Holds a background image type and a button image type, both set once in the constructor with no
 * setters. Two instances are equal when both values match, and GetHashCode combines the same two
 * values so equal instances hash alike.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Xceed.Editors
{
	[TypeConverter( "Xceed.Editors.Design.ButtonTypeConverter,Xceed.Editors.Design" )]
	[Editor( "Xceed.Editors.Design.ButtonTypeUIEditor,Xceed.Editors.Design", typeof( UITypeEditor ) )]
	public class ButtonType
	{
		public ButtonType( ButtonBackgroundImageType backgroundImageType, ButtonImageType buttonImageType )
		{
			m_backgroundType = backgroundImageType;
			m_buttonImageType = buttonImageType;
		}

		[NotifyParentProperty( true )]
		[DefaultValue( ButtonBackgroundImageType.Standard )]
		public ButtonBackgroundImageType BackgroundImageType
		{
			get
			{
				return m_backgroundType;
			}
		}

		[NotifyParentProperty( true )]
		[DefaultValue( ButtonImageType.User )]
		public ButtonImageType ImageType
		{
			get
			{
				return m_buttonImageType;
			}
		}
		
		public override bool Equals( object obj )
		{
			ButtonType typeToTest = obj as ButtonType;
			if( typeToTest == null )
				return false;

			if( ( m_backgroundType == typeToTest.m_backgroundType ) && ( m_buttonImageType == typeToTest.m_buttonImageType ) )
				return true;
			else
				return false;
		}

		public override int GetHashCode()
		{
			// The background value goes into the upper 16 bits and is XORed with the image value;
			// for example 1 and 2 give 65536 ^ 2 = 65538.
			return ( ( ( ( int )m_backgroundType ) << 16 ) ^ ( ( int )m_buttonImageType ) );
		}

		private ButtonImageType m_buttonImageType;
		/// <summary>
		/// The field initializer runs before the constructor body, which always replaces this
		/// value.
		/// </summary>
		private ButtonBackgroundImageType m_backgroundType = ButtonBackgroundImageType.Standard;
	}
}
