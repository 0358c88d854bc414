using System;
using System.ComponentModel;

namespace Xceed.Grid.Reporting.Design
{
  /// <summary>
  /// Attribute carrying a single browsable flag; two instances are equal when their flags match,
  /// and the hash comes from the flag alone.
  /// </summary>
  [AttributeUsageAttribute( AttributeTargets.All )]
    public class EndUserBrowsableAttribute : Attribute
  {
    public EndUserBrowsableAttribute( bool browsable )
    {
      m_browsable = browsable;
    }

    public override bool Equals( object obj )
    {
      if( obj == this )
        return true;

      EndUserBrowsableAttribute other = obj as EndUserBrowsableAttribute;

      return ( ( other != null ) && ( other.Browsable == m_browsable ) );
    }

    public override int GetHashCode()
    {
      return m_browsable.GetHashCode();
    }

    public override bool IsDefaultAttribute()
    {
      // True counts as the default, so only a false flag marks the attribute as non-default.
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
