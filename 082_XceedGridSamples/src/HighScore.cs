using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The high-score table: lists the entries of HighScoreData and, through Show( score, level ),
  /// asks the player's name and inserts a new high score.
  /// </summary>
  public class HighScore : Form
  {
    public HighScore()
    {
      this.InitializeComponent();
      // Loaded once; the list shows the table as it is until Show inserts a score.
      m_highScoreData = HighScoreData.LoadHighScore();
      this.FillList();
    }

    // A score is new when it beats the lowest entry of the table.
    public bool IsNewHighScore( int score )
    {
      // True when a free slot or a lower score exists. A tie with the last entry is not a new high
      // score.
      return this.GetInsertIndex( score ) >= 0;
    }

    // Inserts the score, asks the player's name, saves the table and shows it.
    public void Show( int score, DifficultyLevelEnum difficultyLevel )
    {
      int index = this.GetInsertIndex( score );

      if( index < 0 )
        return;

      HighScoreInfo[] entries = m_highScoreData.HighScoreEntries;

      // Copies from the bottom up so each entry moves before it is overwritten. The last entry
      // drops out.
      for( int i = entries.Length - 1; i > index; i-- )
        entries[ i ] = entries[ i - 1 ];

      HighScoreInfo entry = new HighScoreInfo();
      entry.Score = score;
      entry.DifficultyLevel = difficultyLevel;
      entries[ index ] = entry;

      // Remembered so the OK button can name it. The table is saved only from there.
      m_newEntry = entry;
      m_nameTextBox.Visible = true;
      m_nameLabel.Visible = true;
      this.FillList();
      this.ShowDialog();
    }

    private int GetInsertIndex( int score )
    {
      HighScoreInfo[] entries = m_highScoreData.HighScoreEntries;

      for( int i = 0; i < entries.Length; i++ )
      {
        // The first null slot is free space. A score equal to an entry goes below it. For example,
        // with [500,300,null], a score of 400 gets index 1 and 300 moves to index 2.
        if( entries[ i ] == null || score > entries[ i ].Score )
          return i;
      }

      return -1;
    }

    private void FillList()
    {
      m_listView.Items.Clear();

      HighScoreInfo[] entries = m_highScoreData.HighScoreEntries;

      for( int i = 0; i < entries.Length; i++ )
      {
        HighScoreInfo entry = entries[ i ];

        if( entry == null )
          continue;

        // The rank is the array position plus one; null slots add no row.
        ListViewItem item = new ListViewItem( ( i + 1 ).ToString() );
        item.SubItems.Add( entry.PlayerName );
        item.SubItems.Add( entry.Score.ToString() );
        item.SubItems.Add( GetDifficultyText( entry.DifficultyLevel ) );
        m_listView.Items.Add( item );
      }
    }

    private static string GetDifficultyText( DifficultyLevelEnum difficultyLevel )
    {
      switch( difficultyLevel )
      {
        case DifficultyLevelEnum.DifficultyLevelVeryEasy:
          return "Very easy";
        case DifficultyLevelEnum.DifficultyLevelEasy:
          return "Easy";
        case DifficultyLevelEnum.DifficultyLevelMedium:
          return "Medium";
        // Any other level is shown as "Hard".
        default:
          return "Hard";
      }
    }

    private void okButton_Click( object sender, EventArgs e )
    {
      if( m_newEntry != null )
      {
        // The name is stored as typed, empty included.
        m_newEntry.PlayerName = m_nameTextBox.Text;
        m_highScoreData.SaveHighScore();
        m_newEntry = null;
      }

      this.Close();
    }

    private void InitializeComponent()
    {
      m_listView = new ListView();
      m_nameLabel = new Label();
      m_nameTextBox = new TextBox();
      m_okButton = new Button();

      m_listView.View = View.Details;
      m_listView.FullRowSelect = true;
      m_listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
      m_listView.Columns.Add( "#", 30, System.Windows.Forms.HorizontalAlignment.Left );
      m_listView.Columns.Add( "Player", 120, System.Windows.Forms.HorizontalAlignment.Left );
      m_listView.Columns.Add( "Score", 70, System.Windows.Forms.HorizontalAlignment.Right );
      m_listView.Columns.Add( "Difficulty", 80, System.Windows.Forms.HorizontalAlignment.Left );
      m_listView.SetBounds( 8, 8, 320, 130 );

      m_nameLabel.Text = "Your name:";
      m_nameLabel.SetBounds( 8, 148, 80, 20 );
      m_nameLabel.Visible = false;

      m_nameTextBox.SetBounds( 90, 146, 150, 20 );
      m_nameTextBox.Visible = false;

      m_okButton.Text = "OK";
      m_okButton.SetBounds( 253, 176, 75, 24 );
      m_okButton.Click += new EventHandler( this.okButton_Click );

      this.AcceptButton = m_okButton;
      this.ClientSize = new Size( 336, 208 );
      this.Controls.AddRange( new Control[] { m_listView, m_nameLabel, m_nameTextBox, m_okButton } );
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "High Scores";
    }

    private HighScoreData m_highScoreData;
    private HighScoreInfo m_newEntry;
    private ListView m_listView;
    private Label m_nameLabel;
    private TextBox m_nameTextBox;
    private Button m_okButton;
  }
}
