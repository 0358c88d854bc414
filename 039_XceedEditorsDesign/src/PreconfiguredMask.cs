/*
 * Plain data classes for XML-serialized mask presets. PreconfiguredMask holds a name, a mask and
 * an example, each written as an XML attribute. PreconfiguredMaskList wraps an array of them under
 * a Masks element. The parameterless constructors let XmlSerializer create both types.
 */
using System;
using System.Xml.Serialization;

namespace Xceed.Editors.Design
{
  [Serializable]
  public class PreconfiguredMask
  {
    public PreconfiguredMask()
    {
    }

    public PreconfiguredMask( string maskName, string mask, string example )
    {
      m_maskName = maskName;
      m_mask = mask;
      m_example = example;
    }

    [XmlIgnore]
    private string m_maskName;
    [XmlIgnore]
    private string m_mask;
    [XmlIgnore]
    private string m_example;

    [XmlAttribute]
    public string MaskName
    {
      get { return m_maskName; }
      set { m_maskName = value; }
    }
    [XmlAttribute]
    public string Mask
    {
      get { return m_mask; }
      set { m_mask = value; }
    }
    [XmlAttribute]
    public string Example
    {
      get { return m_example; }
      set { m_example = value; }
    }

    /// <summary>
    /// MaskName "Zip" with Example "12345" gives "Zip ( 12345 ) ", trailing space included.
    /// </summary>
    public override string ToString()
    {
      return MaskName + " ( " + Example + " ) ";
    }
  }

  [Serializable]
  public class PreconfiguredMaskList
  {
    public PreconfiguredMaskList( PreconfiguredMask[] preconfiguredMaskList )
    {
      // The array is stored by reference, not copied.
      m_preconfiguredMaskList = preconfiguredMaskList;
    }

    public PreconfiguredMaskList()
    {
    }

    private PreconfiguredMask[] m_preconfiguredMaskList;

    [XmlArray( ElementName = "Masks" )]
    public PreconfiguredMask[] PreconfiguredMasks
    {
      get
      {
        return m_preconfiguredMaskList;
      }
      set
      {
        m_preconfiguredMaskList = value;
      }
    }
  }
}
