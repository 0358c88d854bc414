/*
 * Holds an ID, a title and a growable list of sub-sections. The list is created with each instance
 * and has no setter, so callers fill it in place rather than replacing it.
 */
using System.Collections;

namespace Xceed.Grid.Samples
{
  public class Section
  {
    public Section()
    {
    }

    public string ID
    {
      get
      {
        return m_ID;
      }
      set
      {
        m_ID = value;
      }
    }

    public string Title
    {
      get
      {
        return m_title;
      }
      set
      {
        m_title = value;
      }
    }

    public ArrayList SubSections
    {
      get
      {
        return m_subSections;
      }
    }

    string m_ID;
    string m_title;
    ArrayList m_subSections = new ArrayList();
  }
}
