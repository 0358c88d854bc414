/*
 * Plain holder that pairs an arbitrary value with an integer image index; the constructor sets
 * both, and either can be read or replaced freely.
 */
namespace Xceed.Grid.Editors
{
  public class ImageMap
  {
    public object Value
    {
      get
      {
        return m_value;
      }
      set
      {
        m_value = value;
      }
    }

    public int ImageIndex
    {
      get
      {
        return m_imageIndex;
      }
      set
      {
        m_imageIndex = value;
      }
    }

    public ImageMap( object value, int imageindex )
    {
      m_value = value;
      m_imageIndex = imageindex;
    }

    private object m_value;
    private int m_imageIndex = -1;
  }
}
