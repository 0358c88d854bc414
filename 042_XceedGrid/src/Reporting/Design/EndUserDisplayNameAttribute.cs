using System;
using System.ComponentModel;

namespace Xceed.Grid.Reporting.Design
{
  /// <summary>
  /// Attribute carrying a display name that EndUserPropertyDescriptor shows in place of the normal
  /// name while end-user mode is on. Equality and hash depend only on the name.
  /// </summary>
  [AttributeUsageAttribute( AttributeTargets.All )]
  public class EndUserDisplayNameAttribute : Attribute
  {
    public EndUserDisplayNameAttribute( string displayName )
    {
      // Null is stored as empty, so Length and GetHashCode below never see null.
      m_displayName = ( displayName != null ) ? displayName : string.Empty;
    }

    public override bool Equals( object obj )
    {
      if( obj == this )
        return true;

      EndUserDisplayNameAttribute other = obj as EndUserDisplayNameAttribute;

      return ( ( other != null ) && ( other.DisplayName == m_displayName ) );
    }

    public override int GetHashCode()
    {
      return m_displayName.GetHashCode();
    }

    public override bool IsDefaultAttribute()
    {
      // An empty name is the default, and the descriptor ignores it.
      return ( m_displayName.Length == 0 );
    }

    public string DisplayName
    {
      get
      {
        return m_displayName;
      }
    }

    private string m_displayName;
  }
}
