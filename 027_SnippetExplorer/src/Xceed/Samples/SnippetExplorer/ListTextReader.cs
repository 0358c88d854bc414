/*
 * Turns key presses on a ListBox or ListView into console-style input and echoes what is read back
 * into that list. The KeyPress handler appends each accepted character to the end of a
 * MemoryStream shared with a StreamReader, and Read waits until the reader has something, takes
 * one character and writes it to the list. ReadLine adds an "Input: " item and lets the base
 * ReadLine call Read up to a line feed. Stream access happens under m_lock, and list updates are
 * sent to the control's thread with BeginInvoke.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace Xceed.Samples.SnippetExplorer
{
  public class ListTextReader : TextReader
  {
    private delegate void AddToListDelegate( string line,
                                             bool updateListIndex );
    private delegate void UpdateItemDelegate( int itemIndex,
                                              string textToAdd );
    private delegate void UnselectItemDelegate();

    /// <summary>
    /// The writer only appends to m_stream while the reader consumes from its own position; the
    /// KeyPress handler stays attached until Dispose.
    /// </summary>
    public ListTextReader( ListView list )
    {
      if( list == null )
        throw new ArgumentNullException( "list" );

      m_reader = new StreamReader( m_stream, Encoding.Unicode );
      m_writer = new StreamWriter( m_stream, Encoding.Unicode );
      m_listView = list;

      m_listView.KeyPress += new KeyPressEventHandler( OnKeyPress );
    }

    public ListTextReader( ListBox list )
    {
      if( list == null )
        throw new ArgumentNullException( "list" );

      m_reader = new StreamReader( m_stream, Encoding.Unicode );
      m_writer = new StreamWriter( m_stream, Encoding.Unicode );
      m_listBox = list;

      m_listBox.KeyPress += new KeyPressEventHandler( OnKeyPress );
    }

    public override int Peek()
    {
      return m_reader.Peek();
    }

    /// <summary>
    /// Blocks until a character is available. On the UI thread it sleeps 100 ms and calls
    /// Application.DoEvents between checks so KeyPress events can still run; on another thread it
    /// checks again at once.
    /// </summary>
    public override int Read()
    {
      ISynchronizeInvoke syncControl;

      if( m_listBox != null )
        syncControl = m_listBox.FindForm();
      else
      {
        syncControl = m_listView.FindForm();
      }

      bool isOnMainThread = ( syncControl.InvokeRequired == false );

      while( true )
      {
        lock( m_lock )
        {
          // The stream position counts bytes the StreamReader has already buffered, so Peek also
          // catches characters buffered but not yet returned.
          if( ( m_stream.Position < m_stream.Length ) || ( m_reader.Peek() != -1 ) )
          {
            int result = m_reader.Read();
            if( result == -1 )
              return -1;

            char charRead = (char)result;

            // Outside ReadLine each character becomes its own "Key pressed: x" item; inside, it is
            // appended to the "Input: " item whose index ReadLine stored.
            if( m_listIndex == -1 ) // We are not in a ReadLine() call.
            {
              string message = "Key pressed: " + (charRead).ToString();
              AddToList( message, false );
            }
            else
            {
              this.UpdateItem( m_listIndex, charRead.ToString() );
            }

            return result;
          }
        }

        if( isOnMainThread )
        {
          Thread.Sleep( 100 );
          Application.DoEvents();
        }
      }
    }

    /// <summary>
    /// The finally block resets m_listIndex and clears the selection even when reading throws, so
    /// later Read calls go back to separate items.
    /// </summary>
    public override string ReadLine()
    {
      this.AddToList( "Input: ", true );
      try
      {
        return base.ReadLine();//calls Read as it's parent version.
      }
      finally
      {
        m_listIndex = -1;
        this.UnselectItem();
      }
    }

    /// <summary>
    /// Closing the reader also closes the shared stream, so the writer's Close may throw and is
    /// ignored. A new delegate on the same method and instance matches the one added, so -=
    /// detaches the handler.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( m_disposed == false )
      {
        if( disposing )
        {
          m_reader.Close();

          try
          {
            m_writer.Close();
          }
          catch
          {
          }
        }

        if( m_listBox != null )
        {
          m_listBox.KeyPress -= new KeyPressEventHandler( OnKeyPress );
          m_listBox = null;
        }

        if( m_listView != null )
        {
          m_listView.KeyPress -= new KeyPressEventHandler( OnKeyPress );
          m_listView = null;
        }

        m_reader = null;
        m_writer = null;
        m_stream = null;

        base.Dispose( disposing );

        m_disposed = true;
      }
    }

    /// <summary>
    /// Enter is stored as "\n" so the base ReadLine sees the end of a line. Tab, backspace and
    /// characters from space upward are stored as typed, and other keys are left to the control;
    /// Handled stops default processing of the accepted ones.
    /// </summary>
    private void OnKeyPress( object sender, KeyPressEventArgs e )
    {
      if( e.KeyChar == '\r' )
      {
        lock( m_lock )
        {
          //Remember the current position in the stream.
          long position = m_stream.Position;

          //Go to the end of the stream.
          m_stream.Seek( 0, SeekOrigin.End );

          //Write a line-feed in the stream: \n
          m_writer.Write( "\n" );
          m_writer.Flush();

          //Go back to the previous position.
          m_stream.Position = position;
        }

        e.Handled = true;
      }
      else if( ( e.KeyChar == '\t' ) || ( e.KeyChar == '\b' ) || ( e.KeyChar >= ' ' ) )
      {
        lock( m_lock )
        {
          //Remember the current position in the stream.
          long position = m_stream.Position;
          m_stream.Seek( 0, SeekOrigin.End );

          //Write the character in the stream.
          m_writer.Write( e.KeyChar );
          m_writer.Flush();

          //Go back to the previous position.
          m_stream.Position = position;
        }
        e.Handled = true;
      }
    }

    /// <summary>
    /// Called off the control's thread, it re-queues itself with BeginInvoke and returns, so the
    /// item and m_listIndex are set later on the UI thread. With updateListIndex the new item is
    /// selected and its index kept for UpdateItem.
    /// </summary>
    private void AddToList( string line, bool updateListIndex )
    {
      if( m_listBox != null )
      {
        if( m_listBox.InvokeRequired )
          m_listBox.BeginInvoke( new AddToListDelegate( AddToList ), new object[] { line, updateListIndex } );
        else
        {
          int index = m_listBox.Items.Add( line );

          if( updateListIndex )
          {
            m_listBox.SelectedIndex = index;
            m_listIndex = index;
          }
        }
      }
      else if( m_listView != null )
      {
        if( m_listView.InvokeRequired )
          m_listView.BeginInvoke( new AddToListDelegate( AddToList ), new object[] { line, updateListIndex } );
        else
        {
          ListViewItem item = m_listView.Items.Add( line );
          item.EnsureVisible();

          if( updateListIndex )
          {
            item.Selected = true;
            m_listIndex = item.Index;
          }
        }
      }
    }

    private void UpdateItem( int itemIndex, string textToAdd )
    {
      if( m_listBox != null )
      {
        if( m_listBox.InvokeRequired )
          m_listBox.BeginInvoke( new UpdateItemDelegate( UpdateItem ), new object[] { itemIndex, textToAdd } );
        else
        {
          m_listBox.Items[ itemIndex ] = m_listBox.Items[ itemIndex ].ToString() + textToAdd;
          m_listBox.SelectedIndex = itemIndex;
        }
      }
      else if( m_listView != null )
      {
        if( m_listView.InvokeRequired )
          m_listView.BeginInvoke( new UpdateItemDelegate( UpdateItem ), new object[] { itemIndex, textToAdd } );
        else
        {
          ListViewItem item = m_listView.Items[ itemIndex ];

          item.Text = item.Text + textToAdd;
          item.EnsureVisible();

          item.Selected = true;
        }
      }
    }

    private void UnselectItem()
    {
      if( m_listBox != null )
      {
        if( m_listBox.InvokeRequired )
          m_listBox.BeginInvoke( new UnselectItemDelegate( UnselectItem ), new object[] { } );
        else
          m_listBox.SelectedIndex = -1;
      }
      else if( m_listView != null )
      {
        if( m_listView.InvokeRequired )
          m_listView.BeginInvoke( new UnselectItemDelegate( UnselectItem ), new object[] { } );
        else
          m_listView.SelectedItems.Clear();
      }
    }

    private ListBox m_listBox;
    private ListView m_listView;
    private StreamReader m_reader = null;
    private StreamWriter m_writer = null;
    private bool m_disposed = false;

    private int m_listIndex = -1;
    private MemoryStream m_stream = new MemoryStream();
    private ArrayList m_fullLines = new ArrayList();
    private StringBuilder m_lastLine = new StringBuilder();
    private object m_lock = new object();
  }
}
