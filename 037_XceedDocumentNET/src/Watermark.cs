/*
 * Base for watermarks kept in headers. It tracks the ids of the shapes belonging to a watermark,
 * the sections and scope it applies to, and three change flags. The content and scope flags start
 * as true, so a new watermark counts as modified until a subclass calls SetAsExisting after
 * reading it from XML. Setters and section edits then raise the flags again only on real changes.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace  Xceed.Document.NET
{
  public abstract class Watermark
  {
    #region Protected fields

    protected List<string> m_ids = new List<string>();
    protected bool m_isModified = true;
    private bool m_scopeModified = true;
    private bool m_sectionsModified;

    private HashSet<int> m_sections = new HashSet<int>();
    internal SectionScope m_sectionScope = SectionScope.AllPages;

    #endregion Protected fields

    #region Public methods

    /// <summary>
    /// Determina si un watermark es igual a otro
    /// </summary>
    public abstract bool Equals( Watermark other );

    public abstract Watermark Clone();

    internal abstract bool RemoveInHeader(XElement header);

    protected Watermark()
    {

    }
    #endregion Public methods
    #region Internal Properties

    internal bool IsModified
    {
      // True when the content, the sections or the scope changed since the last SetAsExisting
      // call.
      get { return (m_isModified || m_sectionsModified || m_scopeModified); }
    }

    internal bool IsScopeModified
    {
      get { return m_scopeModified; }
    }

    internal bool IsSectionsModified
    {
      get { return m_sectionsModified; }
    }

    #endregion Internal Properties

    #region Internal Methods

    protected void SetAsExisting()
    {
      m_isModified = false;
      m_scopeModified = false;
      m_sectionsModified = false;
    }
    #endregion Internal Methods

    #region Public Properties

    public HashSet<int> Sections
    {
      get { return m_sections; }
    }

    public SectionScope Scope
    {
      get { return m_sectionScope;  }
      set
      {
        if ( m_sectionScope != value )
          m_scopeModified = true;
        m_sectionScope = value;
      }
    }

    #endregion Public Properties

    #region Public methods

    public bool HasScope( SectionScope scopeToCheck )
    {
      // Bitwise test that is true only when every bit of scopeToCheck is set in Scope. For
      // example, Scope 0b011 checked against 0b001 ANDs to 0b001, so the result is true.
      return (Scope & scopeToCheck) == scopeToCheck;
    }

    public void SelectSections( params int[] index )
    {
      foreach ( int i in index )
      {
        // Negative indexes are skipped, and adding an index already present does not mark the
        // sections modified.
        if ( i >= 0 )
          if ( m_sections.Add(i) )
            m_sectionsModified = true;
      }
    }

    public void RemoveSection( params int[] index )
    {
      foreach ( int i in index )
      {
        if ( i >= 0 )
          if ( m_sections.Remove(i) )
            m_sectionsModified = true;
      }
    }

    /// <summary>
    /// Combines the ids and sections of another watermark without touching any change flag. Ids can
    /// repeat because m_ids is a list. Returns false only for null.
    /// </summary>
    internal bool Merge( Watermark other )
    {
      if ( other == null ) return false;
      foreach ( string s in other.m_ids )
        m_ids.Add(s);
      m_sections.UnionWith(other.m_sections);
      return true;
    }

    #endregion Public methods

  }
}
