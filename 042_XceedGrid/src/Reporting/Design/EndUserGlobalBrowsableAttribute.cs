using System;
using System.ComponentModel;

namespace Xceed.Grid.Reporting.Design
{
  /// <summary>
  /// Attribute holding one browsable flag, compared and hashed by that flag only, with true counted
  /// as its default value through IsDefaultAttribute.
  /// </summary>
  [AttributeUsageAttribute( AttributeTargets.All )]
    public class EndUserGlobalBrowsableAttribute : Attribute
  {
    public EndUserGlobalBrowsableAttribute( bool browsable )
    {
      m_browsable = browsable;
    }

    public override bool Equals( object obj )
    {
      if( obj == this )
        return true;

      EndUserGlobalBrowsableAttribute other = obj as EndUserGlobalBrowsableAttribute;

      // Another instance with the same flag is equal even when it is a different object.
      return ( ( other != null ) && ( other.Browsable == m_browsable ) );
    }

    public override int GetHashCode()
    {
      return m_browsable.GetHashCode();
    }

    public override bool IsDefaultAttribute()
    {
      return m_browsable;
    }

    public bool Browsable
    {
      get
      {
        return m_browsable;
      }
    }

    private bool m_browsable;
  }
}
