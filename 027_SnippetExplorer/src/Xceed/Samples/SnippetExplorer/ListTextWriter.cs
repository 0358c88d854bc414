/*
 * Sends text written to it into a ListBox or ListView, one item per line. Characters collect in
 * m_cache until a line feed, carriage returns are dropped, and each completed line is added on the
 * control's thread through BeginInvoke.
 */
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Drawing;

namespace Xceed.Samples.SnippetExplorer
{
  public class ListTextWriter : TextWriter
  {
    private delegate void AddToListDelegate( string line );

    public ListTextWriter( ListView list )
    {
      if( list == null )
        throw new System.ArgumentNullException( "list" );

      m_listView = list;
    }

    public ListTextWriter( ListBox list )
    {
      if( list == null )
        throw new System.ArgumentNullException( "list" );

      m_listBox = list;
    }

    public override Encoding Encoding
    {
      get
      {
        return Encoding.Unicode;
      }
    }

    /// <summary>
    /// The other TextWriter write overloads end up here one character at a time, so "\r\n" yields
    /// one item and an empty line yields an empty item.
    /// </summary>
    public override void Write( char value )
    {
      if( value == '\n' )
      {
        this.WriteToList();
      }
      else if( value != '\r' )
      {
        this.CacheChar( value );
      }
    }

    /// <summary>
    /// Adds any partial line as an item; nothing is added when the cache is empty.
    /// </summary>
    public override void Flush()
    {
      if( m_cache.Length > 0 )
        this.WriteToList();
    }

    protected override void Dispose( bool disposing )
    {
      if( m_disposed == false )
      {
        m_listBox = null;
        m_listView = null;
        m_cache = null;

        base.Dispose( disposing );
        m_disposed = true;
      }
    }

    private void WriteToList()
    {
      this.AddToList( m_cache.ToString() );
      m_cache = new StringBuilder();
    }

    private void CacheChar( char value )
    {
      //Record the character.
      m_cache.Append( value );
    }

    /// <summary>
    /// For a ListView, column 0 is widened to the measured text width when a line is wider, so the
    /// column only grows.
    /// </summary>
    private void AddToList( string line )
    {
      if( m_listBox != null )
      {
        if( m_listBox.InvokeRequired )
          m_listBox.BeginInvoke( new AddToListDelegate( AddToList ), new object[] { line } );
        else
        {
          int index = m_listBox.Items.Add( line );
          m_listBox.SelectedIndex = index;
          m_listBox.Refresh();
        }
      }
      else if( m_listView != null )
      {
        if( m_listView.InvokeRequired )
          m_listView.BeginInvoke( new AddToListDelegate( AddToList ), new object[] { line } );
        else
        {
          using( Graphics graphics = m_listView.CreateGraphics() )
          {
            int width = (int)graphics.MeasureString( line, m_listView.Font ).Width;
            if( width > m_listView.Columns[ 0 ].Width )
              m_listView.Columns[ 0 ].Width = width;
          }

          m_listView.Items.Add( line ).EnsureVisible();
          m_listView.Refresh();
        }
      }
    }

    private ListBox m_listBox;
    private ListView m_listView;
    private bool m_disposed = false;
    private StringBuilder m_cache = new StringBuilder();
  }
}
