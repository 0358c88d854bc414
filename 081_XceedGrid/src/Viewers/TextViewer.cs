/*
 * Renders a grid cell's value as text: it formats the value, optionally replaces every character
 * with a password character, then runs the result through a text mask. The mask lives in a
 * TextMasking instance owned by the viewer, while PasswordChar is kept in the base class's
 * property store and falls back to a virtual default when no entry exists. Both properties raise
 * their Changed events through the base Events list. GetTextCore produces the painted text, while
 * SetControlValueCore, SetControlAppearanceCore and CalculateControlBoundsCore prepare the
 * WinTextBox control. The image members only hide base members from the designer and forward to
 * them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Xceed.Editors;
using Xceed.UI;

namespace Xceed.Grid.Viewers
{
	/// <summary>
	/// Cell viewer that displays the content of a cell as text.
	/// </summary>
	public class TextViewer : CellViewerManager
	{
		// viewer key type
		internal static readonly System.Type TextViewerType = typeof( TextViewer );

        /// <summary>
        /// Holds the current mask. The Mask property reads and writes it directly, and GetTextCore
        /// uses it to format display text; every constructor sets its Mask to DefaultMask and its
        /// PromptChar to a space.
        /// </summary>
        Xceed.Utils.Strings.TextMasking m_mask = new Xceed.Utils.Strings.TextMasking( Int32.MaxValue );

		public TextViewer()
		{
			// DefaultMask is virtual and is called here from the constructor, so a derived
			// override runs before the derived class's own constructor body.
			this.m_mask.Mask = this.DefaultMask;
			this.m_mask.PromptChar = ' ';
        }

		/// <summary>
		/// Repeats the mask setup instead of chaining to the parameterless constructor, because it
		/// must reach the base constructor that takes the control.
		/// </summary>
		public TextViewer( WinTextBox control )
		: base( control, string.Empty )
		{
			this.m_mask.Mask = this.DefaultMask;
			this.m_mask.PromptChar = ' ';
		}

		/// <summary>
		/// Chaining to this() sets the default mask first, so a null or default mask argument goes
		/// through the setter's reset path with nothing to change.
		/// </summary>
		public TextViewer( string mask )
		: this()
		{
			this.Mask = mask;
		}

        #region Mask Property

        private static readonly object MaskPropertyKey = new object();
        /// <summary>
        /// Key that identifies MaskChanged handlers in the base Events list; only its reference
        /// identity matters.
        /// </summary>
        private static readonly object MaskChangedEventKey = new object();

        [Category( "Appearance" )]
        [Description( "The mask used to display the content of a cell." )]
        [Localizable( true )]
        [AmbientValue( null )]
        public string Mask
        {
            get
            {
                return this.m_mask.Mask;
            }
            set
            {
                // Null and the default both go to ResetMask, which stores DefaultMask and raises
                // MaskChanged only if the mask was something else. Example: with an empty default,
                // setting null after "###" resets and fires once; setting null again fires
                // nothing.
                if( ( value == null ) || ( value == this.DefaultMask ) )
                {
                    this.ResetMask();
                }
                else if( value != this.m_mask.Mask )
                {
                    this.m_mask.Mask = value;
                    this.OnMaskChanged( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Derived viewers override this to supply another starting mask. The constructors, the
        /// setter, ResetMask and ShouldSerializeMask all read it, so they agree on what counts as
        /// the default.
        /// </summary>
        protected virtual string DefaultMask
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This method resets the Mask property to its default value.
        /// </summary>
        public void ResetMask()
        {
            string resetMask = this.DefaultMask;

            if( this.m_mask.Mask != resetMask )
            {
                this.m_mask.Mask = resetMask;
                this.OnMaskChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Follows the designer's ShouldSerialize convention: Mask is written out only when it
        /// differs from DefaultMask.
        /// </summary>
        private bool ShouldSerializeMask()
        {
            return ( this.m_mask.Mask != this.DefaultMask );
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the Mask property is changed." )]
        public event EventHandler MaskChanged
        {
            add
            {
                this.Events.AddHandler( TextViewer.MaskChangedEventKey, value );
            }
            remove
            {
                this.Events.RemoveHandler( TextViewer.MaskChangedEventKey, value );
            }
        }

        /// <summary>
        /// An override that does not call the base method stops MaskChanged handlers from being
        /// raised.
        /// </summary>
        protected virtual void OnMaskChanged( EventArgs e )
        {
            this.RaiseEvent( TextViewer.MaskChangedEventKey, e );
        }

        #endregion Mask Property

        #region PasswordChar Property

        private static readonly object PasswordCharPropertyKey = new object();
        private static readonly object PasswordCharChangedEventKey = new object();

        [Category( "Appearance" )]
        [Description( "The character used to mask characters of a password.")]
        [Localizable( true )]
        public char PasswordChar
        {
            get
            {
                // A null entry means no value is stored, so the virtual default applies.
                object value = this.GetPropertyValue( TextViewer.PasswordCharPropertyKey );
                if( value != null )
                {
                    return ( char )value;
                }

                return this.DefaultPasswordChar;
            }
            set
            {
                // Compares against the stored entry from GetPropertyValue, not the getter's
                // fallback value; an equal stored value returns without raising the event.
                if( value.Equals( this.GetPropertyValue( TextViewer.PasswordCharPropertyKey ) ) )
                {
                    return;
                }

                // Even '\0' is stored when set explicitly, so the property stays defined, and
                // ShouldSerializePasswordChar stays true, until ResetPasswordChar removes the
                // entry.
                this.Properties[ TextViewer.PasswordCharPropertyKey ] = value;

                this.OnPasswordCharChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// '\0' means no substitution: GetTextCore leaves the formatted text as it is.
        /// </summary>
        protected virtual char DefaultPasswordChar
        {
            get
            {
                return '\0';
            }
        }

        public void ResetPasswordChar()
        {
            // Raises PasswordCharChanged only when an entry was actually removed; resetting an
            // undefined property does nothing.
            if( this.IsPropertyDefined( TextViewer.PasswordCharPropertyKey ) )
            {
                this.RemovePropertyValue( TextViewer.PasswordCharPropertyKey );

                this.OnPasswordCharChanged( EventArgs.Empty );
            }
        }

        private bool ShouldSerializePasswordChar()
        {
            return this.IsPropertyDefined( TextViewer.PasswordCharPropertyKey );
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the PasswordChar property is changed." )]
        public event EventHandler PasswordCharChanged
        {
            add
            {
                this.Events.AddHandler( TextViewer.PasswordCharChangedEventKey, value );
            }
            remove
            {
                this.Events.RemoveHandler( TextViewer.PasswordCharChangedEventKey, value );
            }
        }

        protected virtual void OnPasswordCharChanged( EventArgs e )
        {
            this.RaiseEvent( TextViewer.PasswordCharChangedEventKey, e );
        }

        #endregion PasswordChar Property

        /// <summary>
        /// Typed view of the base control. The as cast gives null if the base control is not a
        /// WinTextBox, and the Core methods below assume it is one.
        /// </summary>
        [Browsable( false )]
		public new WinTextBox Control
		{
			get
			{
				return base.Control as WinTextBox;
			}
		}

        #region ImageAlignment protperty (hidden)

        /// <summary>
        /// This and the other image properties and events are redeclared with new only to hide them
        /// from the property browser and designer serialization; get, set, add and remove forward
        /// unchanged to the base.
        /// </summary>
        [Category("Appearance")]
        [Browsable(false)]
        [DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
        [Description( "The alignment of the image in the ImageArea." )]
        [Localizable( true )]
        public new ViewerImageAlignment ImageAlignment
        {
            get
            {
                return base.ImageAlignment;
            }
            set
            {
                base.ImageAlignment = value;
            }
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the ImageAlignment property is changed." )]
        [Browsable( false )]
        public new event EventHandler ImageAlignmentChanged
        {
            add
            {
                base.ImageAlignmentChanged += value;
            }
            remove
            {
                base.ImageAlignmentChanged -= value;
            }
        }

        #endregion

        #region ImageArea protperty (hidden)

        [Category("Appearance")]
        [Browsable(false)]
        [DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
        [Description( "The area where the viewer's image is displayed." )]
        public new ImageArea ImageArea
        {
            get
            {
                return base.ImageArea;
            }
            set
            {
                base.ImageArea = value;
            }
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the ImageArea property is changed." )]
        [Browsable( false )]
        public new event EventHandler ImageAreaChanged
        {
            add
            {
                base.ImageAreaChanged += value;
            }
            remove
            {
                base.ImageAreaChanged -= value;
            }
        }

        #endregion

        #region ImagePadding protperty (hidden)

        [Category("Appearance")]
        [Browsable(false)]
        [DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
        [Description( "The padding surrounding the viewer's image." )]
        public new Xceed.UI.Margins ImagePadding
        {
            get
            {
                return base.ImagePadding;
            }
            set
            {
                base.ImagePadding = value;
            }
        }

        [Category( "Property Changed" )]
        [Browsable( false )]
        [Description( "Raised when the value of the ImagePadding property is changed." )]
        public new event EventHandler ImagePaddingChanged
        {
            add
            {
                base.ImagePaddingChanged += value;
            }
            remove
            {
                base.ImagePaddingChanged -= value;
            }
        }

        #endregion

        #region ImageSize protperty (hidden)

        [Category("Appearance")]
        [Browsable(false)]
        [DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
        [Description( "The size of the viewer's image." )]
        public new System.Drawing.Size ImageSize
        {
            get
            {
                return base.ImageSize;
            }
            set
            {
                base.ImageSize = value;
            }
        }

        [Category( "Property Changed" )]
        [Browsable( false )]
        [Description( "Raised when the value of the ImageSize property is changed." )]
        public new event EventHandler ImageSizeChanged
        {
            add
            {
                base.ImageSizeChanged += value;
            }
            remove
            {
                base.ImageSizeChanged -= value;
            }
        }

        #endregion

        #region ImageStyle protperty (hidden)

        [Category("Appearance")]
        [Browsable(false)]
        [DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
        [Description( "Indicates the style with which the image is displayed." )]
        [Localizable( true )]
        public new ImageStyle ImageStyle
        {
            get
            {
                return base.ImageStyle;
            }
            set
            {
                base.ImageStyle = value;
            }
        }

        [Category( "Property Changed" )]
        [Browsable( false )]
        [Description( "Raised when the value of the ImageStyle property is changed." )]
        public new event EventHandler ImageStyleChanged
        {
            add
            {
                base.ImageStyleChanged += value;
            }
            remove
            {
                base.ImageStyleChanged -= value;
            }
        }

        #endregion

        #region PreserveImageAspectRatio protperty (hidden)

        [Category("Appearance")]
        [Browsable(false)]
        [DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
        [Description( "Indicates if the image should preserve its aspect ratio." )]
        public new bool PreserveImageAspectRatio
        {
            get
            {
                return base.PreserveImageAspectRatio;
            }
            set
            {
                base.PreserveImageAspectRatio = value;
            }
        }

        [Category( "Property Changed" )]
        [Browsable( false )]
        [Description( "Raised when the value of the PreserveImageAspectRatio property is changed." )]
        public new event EventHandler PreserveImageAspectRatioChanged
        {
            add
            {
                base.PreserveImageAspectRatioChanged += value;
            }
            remove
            {
                base.PreserveImageAspectRatioChanged -= value;
            }
        }

        #endregion

		/// <summary>
		/// Order matters: format first, then check for null, then substitute password characters,
		/// then apply the mask.
		/// </summary>
		protected override string GetTextCore( object value, Xceed.Grid.CellTextFormatInfo formatInfo, Xceed.Grid.GridElement gridElement )
		{
			string displayValue = Xceed.Grid.VisualGridElement.FormatValue( value, formatInfo );

            // Null, DBNull and the format's NullValue all return NullText directly, so that text
            // is neither hidden by PasswordChar nor masked.
            if( ( value == null ) || ( value == DBNull.Value ) || value.Equals( formatInfo.NullValue ) )
                return formatInfo.NullText;

            if( this.PasswordChar != '\0' )
            {
                // Only the length survives. A formatted "1234" with '*' becomes "****", which then
                // goes through the mask; the length is that of the formatted text, not of the raw
                // value.
                displayValue = new string( this.PasswordChar, displayValue.Length );
            }
            // With the default empty mask, Format receives the text from the steps above.
            return m_mask.Format( displayValue );
		}

		protected override void SetControlValueCore( Cell cell )
		{
			// The control gets the formatted value with no mask and no password substitution, and
			// null is not replaced by NullText here as it is in GetTextCore; hiding in the control
			// relies on the PasswordChar set in SetControlAppearanceCore.
			this.Control.Text = Xceed.Grid.VisualGridElement.FormatValue( cell.Value, Xceed.Grid.CellTextFormatInfo.CreateFromCell( cell ) );
		}

		protected override void SetControlAppearanceCore( Cell cell )
		{
			// The shared TextEditor routine runs first, so the viewer-specific PasswordChar below
			// is applied after it.
			Xceed.Grid.Editors.TextEditor.CommonSetControlAppearance( this.Control, cell );

			WinTextBox control = this.Control;
			control.TextBoxArea.PasswordChar = this.PasswordChar;

			// Padding is set only when there is no border; with a border the padding stays as the
			// shared routine left it.
			if( control.BorderStyle == EnhancedBorderStyle.None )
			{
				control.TextPadding = new Xceed.Editors.Margins( 2, 2, 0, 0 );
			}
		}

		protected override void CalculateControlBoundsCore( Cell cell, ref System.Drawing.Rectangle bounds )
		{
			WinTextBox wwTextBox = this.Control;

			// we need to adjust the rectangle depending on the border style used. This is basic appearance stuff.
			// paint, color and all that is not our business... border is in the bounds.
			if( wwTextBox.BorderStyle == EnhancedBorderStyle.None )
			{
				// Inflate(-1, -1) shrinks each side by one pixel, so bounds at (0,0) sized 100x20
				// become (1,1) sized 98x18.
				bounds.Inflate( -1, -1 );
			}
		}
    }
}
