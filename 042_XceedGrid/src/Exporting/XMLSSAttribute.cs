/*
 * Describes one XML attribute by prefix, local name, namespace and value, with the "ss" prefix and
 * a null namespace as defaults. It writes itself onto an XmlWriter whose element start tag is
 * still open, and only its value can change after construction.
 */
using System;
using System.Xml;

namespace Xceed.Grid.Exporting
{
  public class XMLSSAttribute
  {
    public const string DefaultPrefix = "ss";
    public const string DefaultNameSpace = null;

    private string m_prefix;
    private string m_localName;
    private string m_nameSpace;
    private string m_value;

    #region Constructors

    public XMLSSAttribute(string localName, string value)
      : this(DefaultPrefix, localName, null, value)
    {
    }

    public XMLSSAttribute(string prefix, string localName, string nameSpace, string value)
    {
      m_prefix = prefix;
      m_localName = localName;
      m_nameSpace = nameSpace;
      m_value = value;
    }

    #endregion Constructors

    #region Properties

    public string Prefix
    {
      get
      {
        return m_prefix;
      }
    }

    public string LocalName
    {
      get
      {
        return m_localName;
      }
    }

    public string NameSpace
    {
      get
      {
        return m_nameSpace;
      }
    }

    public string Value
    {
      set
      {
        m_value = value;
      }
      get
      {
        return m_value;
      }
    }

    #endregion Properties

    internal void WriteWith(XmlWriter xmlWriter)
    {
      if (xmlWriter == null)
        throw new ArgumentNullException("xmlWriter");

      // WriteState.Element holds only while a start tag is open and attributes can still be added
      // to it.
      if (xmlWriter.WriteState != WriteState.Element)
        throw new InvalidOperationException("Cannot write an attribute outside of an element tag.");

      // With a null namespace the writer looks the prefix up, so "ss" must already be declared on
      // this element or an enclosing one.
      xmlWriter.WriteAttributeString(m_prefix, m_localName, m_nameSpace, m_value);
    }
  }
}
