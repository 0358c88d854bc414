using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using Xceed.Utils.XmlSerialization;
using System.Drawing.Design;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Validation;

namespace Xceed.Grid
{
  /// <summary>
  /// The style of a visual VisualGridElement.
  /// </summary>
  [Designer( "Xceed.Grid.Design.VisualGridElementStyleDesigner,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
  public class VisualGridElementStyle : StatelessVisualGridElementStyle
  {
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="VisualGridElementStyle"/> class.
    /// </summary>
    public VisualGridElementStyle()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VisualGridElementStyle"/> class based on another instance.
    /// </summary>
    /// <param name="visualGridElementStyle">The instance to base the new instance on.</param>
    protected VisualGridElementStyle( VisualGridElementStyle visualGridElementStyle )
      : base( visualGridElementStyle )
    {
      // The copy gets its own clone of a defined hot style. Otherwise the key is removed, so the
      // copy reads as undefined and its getter builds a fresh default instead of sharing one with
      // the source.
      if( visualGridElementStyle.ShouldSerializeHotVisualStyle() )
        this.Properties[VisualGridElementStyle.HotVisualStylePropertyKey] = ( StatelessVisualGridElementStyle )visualGridElementStyle.HotVisualStyle.Clone();
      else
        this.Properties.Remove( VisualGridElementStyle.HotVisualStylePropertyKey );
    }
    #endregion

    #region Public/Protected Properties

    /// <summary>Represents the style of a VisualGridElement in a hot state.</summary>
    /// <value>
    /// A <see cref="StatelessVisualGridElementStyle"/> that defines the style of a VisualGridElement in a hot state.
    /// </value>
    /// <seealso cref="ResetHotVisualStyle"/>
    /// <seealso cref="IsHotVisualStyleDefined"/>
    /// <seealso cref="DefaultHotVisualStyle"/>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Category( "Appearance" )]
    [Description( "Represents the style of a VisualGridElement in a hot state." )]
    [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
#pragma warning disable 618
    [ApplyToDesigner( false )]
#pragma warning restore 618
    public StatelessVisualGridElementStyle HotVisualStyle
    {
      get
      {
        if( this.Properties.Contains( VisualGridElementStyle.HotVisualStylePropertyKey ) )
          return ( StatelessVisualGridElementStyle )this.Properties[VisualGridElementStyle.HotVisualStylePropertyKey];

        StatelessVisualGridElementStyle defaultStyle = this.DefaultHotVisualStyle;

        // The default is stored, not just returned. Edits made through the returned object, as
        // with the Content designer serialization on this property, then land on this style. A
        // stored default still reads as undefined, since ShouldSerializeHotVisualStyle compares
        // with Equals.
        this.Properties[VisualGridElementStyle.HotVisualStylePropertyKey] = defaultStyle;

        return defaultStyle;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "value", "HotVisualStyle cannot be null." );

        // A value equal to the default resets instead of being stored, so defined status follows
        // content rather than whether the setter ran.
        if( value.Equals( this.DefaultHotVisualStyle ) )
        {
          this.ResetHotVisualStyle();
          return;
        }

        if( this.Properties.Contains( VisualGridElementStyle.HotVisualStylePropertyKey ) )
        {
          if( value.Equals( this.Properties[VisualGridElementStyle.HotVisualStylePropertyKey] ) )
            return;
        }

        // The reference itself is stored, not a copy, so the caller and this style share one
        // instance.
        this.Properties[VisualGridElementStyle.HotVisualStylePropertyKey] = value;

        this.OnHotVisualStyleChanged( EventArgs.Empty );
      }
    }
        
    /// <summary>
    /// Gets the default style for the <see cref="VisualGridElementStyle.HotVisualStyle"/> property.
    /// </summary>
    /// <value>
    /// A <see cref="StatelessVisualGridElementStyle"/> that defines the default style for the <see cref="VisualGridElementStyle.HotVisualStyle"/> property.
    /// The default is an instance of <see cref="Xceed.Grid.StatelessVisualGridElementStyle"/>. 
    /// </value>
    protected virtual StatelessVisualGridElementStyle DefaultHotVisualStyle
    {
      get
      {
        // Returns a new instance on every call. The getter stores what this returns, so an
        // override returning a shared instance would let edits through HotVisualStyle change that
        // shared default.
        return new StatelessVisualGridElementStyle();
      }
    }

    /// <summary>
    /// Gets a value indicating whether the value of 
    /// the <see cref="VisualGridElementStyle.HotVisualStyle"/> property
    /// has been defined.
    /// </summary>
    /// <value>
    /// true if the <see cref="VisualGridElementStyle.HotVisualStyle"/> property has a value
    /// other than <see cref="VisualGridElementStyle.DefaultHotVisualStyle"/>; otherwise false.
    /// </value>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsHotVisualStyleDefined
    {
      get
      {
        return this.ShouldSerializeHotVisualStyle();
      }
    }
    #endregion

    #region Public/Protected Methods

    /// <summary>
    /// Resets the value of the <see cref="VisualGridElementStyle.HotVisualStyle"/> property
    /// to the value returned by <see cref="VisualGridElementStyle.DefaultHotVisualStyle"/>.
    /// </summary>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    public void ResetHotVisualStyle()
    {
      // Only a stored entry that differs from the default is removed. An entry equal to the
      // default, such as one the getter created, stays, and no event is raised.
      if( this.ShouldSerializeHotVisualStyle() )
      {
        this.Properties.Remove( VisualGridElementStyle.HotVisualStylePropertyKey );

        this.OnHotVisualStyleChanged( EventArgs.Empty );
      }
    }
    #endregion

    #region serialization-related Public properties

    /// <summary>
    /// Returns true when the <see cref="VisualGridElementStyle.HotVisualStyle"/> 
    /// property has a value set (when the value != DefaultHotVisualStyle).
    /// </summary>
    /// <value>
    /// true if the <see cref="VisualGridElementStyle.HotVisualStyle"/> 
    /// property has a value set (when the value != DefaultHotVisualStyle);
    /// otherwise false.
    /// </value>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// serialization mechanism when saving and loading this object in XML.
    /// </remarks>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeHotVisualStyle()
    {
      // Contains is tested first because reading HotVisualStyle on an empty bag would store a
      // default entry, so this order keeps the check free of side effects. A stored style that has
      // been edited back to match the default counts as not defined.
      if( this.Properties.Contains( VisualGridElementStyle.HotVisualStylePropertyKey )

        && !this.HotVisualStyle.Equals( this.DefaultHotVisualStyle ) )
      {
        return true;
      }

      return false;
    }
    #endregion

    #region Public Events

    /// <summary>
    /// Raised when the value of the <see cref="VisualGridElementStyle.HotVisualStyle"/> property is changed.
    /// </summary>
    [Description( "Raised when the value of the HotVisualStyle property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler HotVisualStyleChanged;
    #endregion

    #region Protected methods


    /// <summary>
    /// Raises the <see cref="VisualGridElementStyle.HotVisualStyleChanged"/> event.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void OnHotVisualStyleChanged( EventArgs e )
    {
      if( this.HotVisualStyleChanged != null )
        this.HotVisualStyleChanged( this, e );

      // The specific event is raised before the general StyleChanged notification.
      this.OnStyleChanged( e );
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Applies the style's defined property values to a VisualGridElement derived instance.
    /// </summary>
    /// <param name="element">
    /// The VisualGridElement derived instance to which this style will be applied to.
    /// </param>
    /// <remarks>
    /// This method applies only the values that are defined for the style. For example, if only the <see cref="StyleBase.BorderColor"/>
    /// is defined, it is the only property that will be applied. When applying, the properties are cloned.
    /// </remarks>
    public override void Apply( Xceed.Grid.GridElement element )
    {
      base.Apply( element );

      Xceed.Grid.VisualGridElement visualGridElement = element as Xceed.Grid.VisualGridElement;

      if( visualGridElement != null )
      {
        // Cloned so the element and this style never share one hot style instance. An undefined
        // hot style leaves the element's own value untouched.
        if( this.IsHotVisualStyleDefined )
          visualGridElement.HotVisualStyle = ( StatelessVisualGridElementStyle )this.HotVisualStyle.Clone();
      }
    }

    /// <summary>
    /// Clones this object instance.
    /// </summary>
    /// <returns>
    /// The cloned instance.
    /// </returns>
    /// <seealso cref="VisualGridElementStyle"/>
    public override object Clone()
    {
      return new VisualGridElementStyle( this );
    }

    /// <summary>
    /// Determines whether the specified object is equal to this VisualGridElementStyle object.
    /// </summary>
    /// <param name="obj">The specified object to compare with this VisualGridElementStyle.</param>
    /// <returns>
    /// True if the specified object is equal to this VisualGridElementStyle object; otherwise false.
    /// </returns>
    public override bool Equals( object obj )
    {
      VisualGridElementStyle visualGridElementStyle = obj as VisualGridElementStyle;
      if( visualGridElementStyle == null )
        return false;

      // Reading HotVisualStyle on either side stores a default entry where none exists, so Equals
      // can add entries to both styles. A style with no entry equals one holding a default-equal
      // instance.
      if( !this.HotVisualStyle.Equals( visualGridElementStyle.HotVisualStyle ) )
        return false;

      return base.Equals( visualGridElementStyle );
    }

    /// <summary>
    /// Serves as a hash function for a particular type
    /// </summary>
    /// <returns>
    /// A hash code for the current VisualGridElementStyle object.
    /// </returns>
    public override int GetHashCode()
    {
      // Like Equals, this reads HotVisualStyle and may store a default entry.
      return base.GetHashCode() ^ this.HotVisualStyle.GetHashCode();
    }
    #endregion

    #region Private fields

    /// <summary>
    /// The entry is found by this object's identity, and being private and static it is shared by
    /// all instances of this class only.
    /// </summary>
    private static readonly object HotVisualStylePropertyKey = new object();
    #endregion
  }
}
