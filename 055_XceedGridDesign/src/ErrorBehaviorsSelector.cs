using System;
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Drop-down checklist listing each ErrorBehaviors flag except Default, combined into one value
  /// by bitwise OR.
  /// </summary>
  internal class ErrorBehaviorsSelector : Control
  {
    private CheckedListBox m_checkedListBox;

    public ErrorBehaviorsSelector()
    {
      m_checkedListBox = new CheckedListBox();
      m_checkedListBox.BorderStyle = BorderStyle.None;
      m_checkedListBox.Dock = DockStyle.Fill;
      m_checkedListBox.CheckOnClick = true;
      m_checkedListBox.IntegralHeight = false;

      // Populate the list with all the enumerator items minus the default value.
      m_checkedListBox.Items.Clear();
      foreach( string item in Enum.GetNames( typeof( ErrorBehaviors ) ) )
      {
        // Ignore the Default value.
        if( ( ErrorBehaviors )Enum.Parse( typeof( ErrorBehaviors ), item, true ) != ErrorBehaviors.Default )
          m_checkedListBox.Items.Add( item, false );
      }

      this.Height = m_checkedListBox.PreferredHeight;
      this.Controls.Add( m_checkedListBox );
    }

    public ErrorBehaviors ErrorBehaviors
    {
      get
      {
        // With nothing checked, the result is 0.
        ErrorBehaviors errorBehavior = ( ErrorBehaviors )0;

        // Reverse order because we are looking for the presence of a bit in the Integer
        // value.
        for( int i = m_checkedListBox.Items.Count - 1; i >= 0; i-- )
        {
          string item = ( string )m_checkedListBox.Items[ i ];

          // If the item is checked, we or the current value.
          if( m_checkedListBox.GetItemChecked( i ) )
          {
            errorBehavior |= ( ErrorBehaviors ) Enum.Parse( typeof( ErrorBehaviors ), item, false );
          }
        }

        return errorBehavior;
      }
      set
      {
        for( int i = m_checkedListBox.Items.Count - 1; i >= 0; i-- )
        {
          string item = ( string )m_checkedListBox.Items[ i ];

          // A name is checked when any of its bits is set in the value, so a combined name is
          // checked if any one of its bits is present.
          if( ( value & ( ErrorBehaviors )Enum.Parse( typeof( ErrorBehaviors ), item, false ) ) != ( ErrorBehaviors )0 )
          {
            m_checkedListBox.SetItemChecked( i, true );
          }
          else
          {
            m_checkedListBox.SetItemChecked( i, false );
          }
        }
      }
    }
  }
}
