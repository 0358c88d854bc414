/*
 * Matches a value when its text contains the searched string, ignoring case. The setter caches a
 * lowercase copy of the searched string, so each IsMatch call only lowercases the value's ToString
 * result and looks for that copy in it.
 */
using System;
using System.Diagnostics;


namespace Xceed.Wpf.DataGrid.SearchCriteria
{
  [DebuggerDisplay( "Contains( {SearchedString} )" )]
  internal sealed class ContainsSearchCriterion

  {
    #region SearchedString Property

    internal string SearchedString
    {
      get { return m_searchedString; }
      set
      {
        if( value != m_searchedString )
        {
          m_searchedString = value;

          if( string.IsNullOrEmpty( m_searchedString ) )
          {
            m_lowerCaseSearchedString = string.Empty;
          }
          else
          {
            m_lowerCaseSearchedString = m_searchedString.ToLower();
          }
        }
      }
    }

    private string m_searchedString = null;
    #endregion SearchedString Property


    private string m_lowerCaseSearchedString = null;
    internal bool IsMatch( object value )
    {
      if( value == null )
        return false;

      if( m_searchedString == null )
        return false;
      // An empty search string never matches anything; it does not match every value.
      if( m_lowerCaseSearchedString.Length == 0 )
        return false;

      return value.ToString().ToLower().Contains( m_lowerCaseSearchedString );
    }
  }
}
