using System;
using System.ComponentModel;

namespace Xceed.Grid.Reporting.Design
{
  /// <summary>
  /// Wraps an existing PropertyDescriptor and forwards its type, read-only state and every value
  /// operation to it; only DisplayName changes. A static flag is shared by all instances and
  /// switched by SetEndUserMode and ResetEndUserMode. While it is set, the text of an
  /// EndUserDisplayName attribute replaces the normal display name.
  /// </summary>
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class EndUserPropertyDescriptor : PropertyDescriptor
  {
    /// <summary>
    /// The base constructor copies the wrapped descriptor's name and attributes, which the
    /// DisplayName getter reads.
    /// </summary>
    public EndUserPropertyDescriptor( PropertyDescriptor baseDescriptor )
      : base( baseDescriptor )
    {
      m_baseDescriptor = baseDescriptor;
    }

    /// <summary>
    /// The flag affects every instance at once, so a caller switching it on should call
    /// ResetEndUserMode afterwards.
    /// </summary>
    public static void SetEndUserMode()
    {
      s_endUserMode = true;
    }

    public static void ResetEndUserMode()
    {
      s_endUserMode = false;
    }

    public override string DisplayName
    {
      get
      {
        if( s_endUserMode )
        {
          // Falls back to the base name when the attribute is absent or its name is empty.
          EndUserDisplayNameAttribute endUserAttribute = ( EndUserDisplayNameAttribute )Attributes[ typeof( EndUserDisplayNameAttribute ) ];

          if( ( endUserAttribute != null ) && ( endUserAttribute.DisplayName.Length > 0 ) )
          {
            return endUserAttribute.DisplayName;
          }
        }

        return base.DisplayName;
      }
    }

    public override Type ComponentType
    {
      get
      {
        return m_baseDescriptor.ComponentType;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return m_baseDescriptor.IsReadOnly;
      }
    }

    public override Type PropertyType
    {
      get
      {
        return m_baseDescriptor.PropertyType;
      }
    }

    public override object GetValue( object component )
    {
      return m_baseDescriptor.GetValue( component );
    }

    public override void SetValue( object component, object value )
    {
      m_baseDescriptor.SetValue( component, value );
    }

    public override bool CanResetValue( object component )
    {
      return m_baseDescriptor.CanResetValue( component );
    }

    public override void ResetValue( object component )
    {
      m_baseDescriptor.ResetValue( component );
    }

    public override bool ShouldSerializeValue( object component )
    {
      return m_baseDescriptor.ShouldSerializeValue( component );
    }

    /// <summary>
    /// Static, so all descriptors in the process share one mode.
    /// </summary>
    private static bool s_endUserMode = false;
    private PropertyDescriptor m_baseDescriptor;
  }
}
