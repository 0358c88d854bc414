using Xceed.Utils.Exceptions;

namespace Xceed.Document.NET
{
    using System.ComponentModel;

    /// <summary>
    /// Represents hyphenation settings, including eligibility for word hyphenation and constraints such as
    /// the hyphenation zone and the maximum number of consecutive hyphens.
    /// </summary>
    /// <remarks>This class implements the INotifyPropertyChanged interface, allowing consumers to monitor
    /// changes to individual hyphenation settings. All properties use nullable types to indicate that a value may not
    /// have been specified; when a value is null, the default behavior for that setting is applied.</remarks>
    public class Hyphenation : INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// IsAutomatic is a plain bool and starts false; the other settings start null, meaning not
        /// specified.
        /// </summary>
        private bool _isAutomatic;
        private bool? _hyphenateCaps;
        private float? _hyphenationZone;
        private short? _consecutiveHyphensLimit;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Every instance checks the license when it is created, before any setting can be changed.
        /// </summary>
        public Hyphenation()
        {
            Licenser.VerifyLicense();
        }

        #endregion Constructors

        /// <summary>
        /// Gets or sets a value indicating whether the process operates in automatic mode.
        /// </summary>
        public bool IsAutomatic
        {
            get { return this._isAutomatic; }
            // Every assignment raises PropertyChanged, even when the new value equals the old one.
            set 
            { 
                this._isAutomatic = value;
                OnPropertyChanged(nameof(IsAutomatic));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether capital letters are hyphenated. <br/>
        /// Hyphenates capitalized words (unenforceable).<br/>
        /// It cannot be assumed or configured that capitalized words are correctly hyphenated<br/>
        /// as doing so could alter proper nouns<br/>
        /// </summary><br/>
        /// <remarks>When HyphenateCaps is enabled, capitalized words such as "London" may be split into "Lon-don".<br/>
        /// This limitation also affects autocorrecting text editors where capitalized words are altered by hyphenation.</remarks>
        public bool? HyphenateCaps
        {
            get { return this._hyphenateCaps; }
            set 
            { 
                this._hyphenateCaps = value;
                OnPropertyChanged(nameof(HyphenateCaps));
            }
        }

        /// <summary>
        /// Gets or sets limit before which no hyphenation should take place.
        /// </summary>
        /// <remarks>When a line is hyphenated, there must be at least one word before the hyphen.<br/>
        /// Hyphenating before the hyphenation zone is not always applied.<br/>
        /// Where the text has a ragged right alignment, it ensures that there is a reasonable amount of uneven space on the right.<br/>
        /// Where the text is right-aligned, it ensures that there is a reasonable amount of unaligned text before the hyphen.<br/>
        /// In justified text, a smaller hyphenation zone means that less stretch is needed between words, <br/> 
        /// and therefore the text will usually look better aligned.</remarks>
        public float? HyphenationZone
        {
            get { return this._hyphenationZone; }
            set 
            { 
                this._hyphenationZone = value;
                OnPropertyChanged(nameof(HyphenationZone));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of consecutive hyphenated lines allowed. (a nonnegative integer indicating the limit on successive hyphens allowed on adjacent lines; a value of 0 is used to specify an unlimited number of consecutive hyphens.)
        /// </summary>
        ///<remarks>
        /// More than two consecutive hyphens can be difficult to read. Many typographers will override the hyphenation engine in text editors and desktop publishing applications to ensure that no more than two consecutive lines end with hyphens.
        /// </remarks>
        public short? ConsecutiveHyphensLimit
        {
            get { return this._consecutiveHyphensLimit; }
            set 
            { 
                // The value is stored as given; no value, including 0 or a negative one, is
                // changed or rejected here.
                this._consecutiveHyphensLimit = value;
                OnPropertyChanged(nameof(ConsecutiveHyphensLimit));
            }
        }

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The nameof arguments in the setters keep the reported names in step with the property
		/// names.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the call is skipped. The handler is read once, so an unsubscribe
			// on another thread cannot make it null between the check and the call.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion INotifyPropertyChanged
	}
}
