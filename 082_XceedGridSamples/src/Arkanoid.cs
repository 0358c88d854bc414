/*
 * Runs a brick-breaker game inside a grid control. Grid data rows hold the blocks, a fixed footer
 * row acts as the paddle, and a Ball raises events for lost balls, destroyed blocks and earned
 * points. The constructor loads the saved difficulty and the level definitions, then
 * InitializeGame resets the counters and builds the paddle, the ball and the first level. Pressing
 * and releasing the mouse on the grid captures the paddle and pauses or resumes play, and F5
 * launches the ball only while the paddle is captured. The flags m_gameOver and m_gameStarted are
 * shared by every handler, and a restart must run EndGame before InitializeGame.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;

using Xceed.Grid;


namespace Xceed.Grid.Samples
{
	public class Arkanoid : System.Windows.Forms.UserControl
	{
		private Xceed.Grid.DataRow dataRowTemplate1;
		public System.Windows.Forms.MainMenu mnuMain;
		private Xceed.Grid.GridControl grdArkanoid;
		private System.Windows.Forms.Timer tmrBallSpeed;
		private System.Windows.Forms.MenuItem mnuGame;
		private System.Windows.Forms.MenuItem mnuGameRestart;
		private System.Windows.Forms.MenuItem mnuGameSep1;
		private System.Windows.Forms.MenuItem mnuGameExit;
		private System.Windows.Forms.MenuItem mnuGameHighScore;
		private System.Windows.Forms.MenuItem mnuGameSep2;
		private System.Windows.Forms.MenuItem mnuGameLaunch;
		private System.Windows.Forms.MenuItem mnuOpt;
		private System.Windows.Forms.MenuItem mnuOptDif;
		private System.Windows.Forms.MenuItem mnuOptDifVeryEasy;
		private System.Windows.Forms.MenuItem mnuOptDifEasy;
		private System.Windows.Forms.MenuItem mnuOptDifMedium;
		private System.Windows.Forms.MenuItem mnuOptDifHard;
		private System.Windows.Forms.Label lblLevelNumber;
		private System.Windows.Forms.Label lblScoreNumber;
		private System.Windows.Forms.PictureBox picBallsLeft;
		private System.Windows.Forms.MenuItem mnuTool;
		private System.Windows.Forms.MenuItem mnuToolLevelEditor;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuHelpAbout;
		private System.Windows.Forms.PictureBox exitImageBox;
		private System.ComponentModel.IContainer components;

		public Arkanoid()
			: this( false )
		{
		}
		
		/// <summary>
		/// LoadConfiguration runs while m_gameOver still holds its initial true. The difficulty
		/// handler it calls therefore skips the prompt and the restart, and only sets
		/// m_defaultBallSpeed, which InitializeGame then gives to the new ball.
		/// </summary>
		public Arkanoid( bool demoExplorerVersion )
		{
			m_demoExplorer = demoExplorerVersion;
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Initialize the application the first time.
			//
			
			if( !m_demoExplorer )
			{
				using( SplashScreen splashScreen = new SplashScreen() )
				{
					splashScreen.ShowDialog( this );
				}
			}
			else
			{
				// In demo mode the exit image is hidden, and F10 is swallowed in ProcessCmdKey.
				this.exitImageBox.Visible = false;
			}

			LoadConfiguration();
			m_levelsManager = LevelsManager.LoadLevelsDefinition();
			InitializeGame();
		}
		
		/// <summary>
		/// Builds a new ResourceManager on every get and reads the form's icon entry.
		/// </summary>
		public Icon ApplicationIcon
		{
			get
			{
				System.Resources.ResourceManager resources
					= new System.Resources.ResourceManager( typeof( Arkanoid ) );
				return ( Icon ) resources.GetObject( "$this.Icon" );
			}
		}
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Handles the menu shortcuts before child controls see them. Returning true marks the key
		/// handled, so F10 is consumed even in demo mode. The handlers get a null sender, which
		/// they ignore.
		/// </summary>
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			switch( keyData )
			{
				case Keys.F2:
					mnuGameRestart_Click( null, null );
					return true;
				case Keys.F5:
					mnuGameLaunch_Click( null, null );
					return true;
				case Keys.F10:
					if( !m_demoExplorer )
					{
						mnuGameExit_Click( null, null );
					}
					return true;
			}
			return base.ProcessCmdKey( ref msg, keyData );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Arkanoid));
			this.grdArkanoid = new Xceed.Grid.GridControl();
			this.dataRowTemplate1 = new Xceed.Grid.DataRow();
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.mnuGame = new System.Windows.Forms.MenuItem();
			this.mnuGameRestart = new System.Windows.Forms.MenuItem();
			this.mnuGameLaunch = new System.Windows.Forms.MenuItem();
			this.mnuGameSep1 = new System.Windows.Forms.MenuItem();
			this.mnuGameHighScore = new System.Windows.Forms.MenuItem();
			this.mnuGameSep2 = new System.Windows.Forms.MenuItem();
			this.mnuGameExit = new System.Windows.Forms.MenuItem();
			this.mnuTool = new System.Windows.Forms.MenuItem();
			this.mnuToolLevelEditor = new System.Windows.Forms.MenuItem();
			this.mnuOpt = new System.Windows.Forms.MenuItem();
			this.mnuOptDif = new System.Windows.Forms.MenuItem();
			this.mnuOptDifVeryEasy = new System.Windows.Forms.MenuItem();
			this.mnuOptDifEasy = new System.Windows.Forms.MenuItem();
			this.mnuOptDifMedium = new System.Windows.Forms.MenuItem();
			this.mnuOptDifHard = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
			this.tmrBallSpeed = new System.Windows.Forms.Timer(this.components);
			this.lblLevelNumber = new System.Windows.Forms.Label();
			this.lblScoreNumber = new System.Windows.Forms.Label();
			this.picBallsLeft = new System.Windows.Forms.PictureBox();
			this.exitImageBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.grdArkanoid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			this.SuspendLayout();
			// 
			// grdArkanoid
			// 
			this.grdArkanoid.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(30)), ((System.Byte)(51)), ((System.Byte)(139)));
			this.grdArkanoid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.grdArkanoid.DataRowTemplate = this.dataRowTemplate1;
			this.grdArkanoid.FixedColumnSplitter.Visible = false;
			this.grdArkanoid.Location = new System.Drawing.Point(10, 48);
			this.grdArkanoid.Name = "grdArkanoid";
			this.grdArkanoid.RowSelectorPane.Visible = false;
			this.grdArkanoid.Size = new System.Drawing.Size(600, 436);
			this.grdArkanoid.TabIndex = 0;
			this.grdArkanoid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.grdArkanoid_MouseDown);
			this.grdArkanoid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.grdArkanoid_MouseUp);
			// 
			// dataRowTemplate1
			// 
			this.dataRowTemplate1.CanBeCurrent = false;
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuGame,
																					this.mnuTool,
																					this.mnuOpt,
																					this.mnuHelp});
			// 
			// mnuGame
			// 
			this.mnuGame.Index = 0;
			this.mnuGame.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuGameRestart,
																					this.mnuGameLaunch,
																					this.mnuGameSep1,
																					this.mnuGameHighScore,
																					this.mnuGameSep2,
																					this.mnuGameExit});
			this.mnuGame.Text = "&Game";
			// 
			// mnuGameRestart
			// 
			this.mnuGameRestart.Index = 0;
			this.mnuGameRestart.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.mnuGameRestart.Text = "&New Game";
			this.mnuGameRestart.Click += new System.EventHandler(this.mnuGameRestart_Click);
			// 
			// mnuGameLaunch
			// 
			this.mnuGameLaunch.Index = 1;
			this.mnuGameLaunch.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.mnuGameLaunch.Text = "&Launch Ball";
			this.mnuGameLaunch.Click += new System.EventHandler(this.mnuGameLaunch_Click);
			// 
			// mnuGameSep1
			// 
			this.mnuGameSep1.Index = 2;
			this.mnuGameSep1.Text = "-";
			// 
			// mnuGameHighScore
			// 
			this.mnuGameHighScore.Index = 3;
			this.mnuGameHighScore.Text = "&High Scores...";
			this.mnuGameHighScore.Click += new System.EventHandler(this.mnuGameHighScore_Click);
			// 
			// mnuGameSep2
			// 
			this.mnuGameSep2.Index = 4;
			this.mnuGameSep2.Text = "-";
			// 
			// mnuGameExit
			// 
			this.mnuGameExit.Index = 5;
			this.mnuGameExit.Shortcut = System.Windows.Forms.Shortcut.F10;
			this.mnuGameExit.Text = "E&xit";
			this.mnuGameExit.Click += new System.EventHandler(this.mnuGameExit_Click);
			// 
			// mnuTool
			// 
			this.mnuTool.Index = 1;
			this.mnuTool.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuToolLevelEditor});
			this.mnuTool.Text = "&Tools";
			// 
			// mnuToolLevelEditor
			// 
			this.mnuToolLevelEditor.Index = 0;
			this.mnuToolLevelEditor.Text = "&Level Editor...";
			this.mnuToolLevelEditor.Click += new System.EventHandler(this.mnuToolLevelEditor_Click);
			// 
			// mnuOpt
			// 
			this.mnuOpt.Index = 2;
			this.mnuOpt.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.mnuOptDif});
			this.mnuOpt.Text = "&Options";
			// 
			// mnuOptDif
			// 
			this.mnuOptDif.Index = 0;
			this.mnuOptDif.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuOptDifVeryEasy,
																					  this.mnuOptDifEasy,
																					  this.mnuOptDifMedium,
																					  this.mnuOptDifHard});
			this.mnuOptDif.Text = "&Difficulty";
			// 
			// mnuOptDifVeryEasy
			// 
			this.mnuOptDifVeryEasy.Index = 0;
			this.mnuOptDifVeryEasy.RadioCheck = true;
			this.mnuOptDifVeryEasy.Text = "&Very Easy";
			this.mnuOptDifVeryEasy.Click += new System.EventHandler(this.mnuOptDif_Click);
			// 
			// mnuOptDifEasy
			// 
			this.mnuOptDifEasy.Index = 1;
			this.mnuOptDifEasy.RadioCheck = true;
			this.mnuOptDifEasy.Text = "&Easy";
			this.mnuOptDifEasy.Click += new System.EventHandler(this.mnuOptDif_Click);
			// 
			// mnuOptDifMedium
			// 
			this.mnuOptDifMedium.Index = 2;
			this.mnuOptDifMedium.RadioCheck = true;
			this.mnuOptDifMedium.Text = "&Medium";
			this.mnuOptDifMedium.Click += new System.EventHandler(this.mnuOptDif_Click);
			// 
			// mnuOptDifHard
			// 
			this.mnuOptDifHard.Index = 3;
			this.mnuOptDifHard.RadioCheck = true;
			this.mnuOptDifHard.Text = "&Hard";
			this.mnuOptDifHard.Click += new System.EventHandler(this.mnuOptDif_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 3;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuHelpAbout});
			this.mnuHelp.Text = "&Help";
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Index = 0;
			this.mnuHelpAbout.Text = "&About Xceed Grid Arkanoid...";
			this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
			// 
			// tmrBallSpeed
			// 
			this.tmrBallSpeed.Interval = 45000;
			this.tmrBallSpeed.Tick += new System.EventHandler(this.tmrBallSpeed_Tick);
			// 
			// lblLevelNumber
			// 
			this.lblLevelNumber.BackColor = System.Drawing.Color.Black;
			this.lblLevelNumber.Font = new System.Drawing.Font("Arial Narrow", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLevelNumber.ForeColor = System.Drawing.Color.White;
			this.lblLevelNumber.Location = new System.Drawing.Point(640, 120);
			this.lblLevelNumber.Name = "lblLevelNumber";
			this.lblLevelNumber.Size = new System.Drawing.Size(104, 24);
			this.lblLevelNumber.TabIndex = 1;
			this.lblLevelNumber.Text = "label1";
			this.lblLevelNumber.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblScoreNumber
			// 
			this.lblScoreNumber.BackColor = System.Drawing.Color.Black;
			this.lblScoreNumber.Font = new System.Drawing.Font("Arial Narrow", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblScoreNumber.ForeColor = System.Drawing.Color.White;
			this.lblScoreNumber.Location = new System.Drawing.Point(640, 182);
			this.lblScoreNumber.Name = "lblScoreNumber";
			this.lblScoreNumber.Size = new System.Drawing.Size(104, 24);
			this.lblScoreNumber.TabIndex = 2;
			this.lblScoreNumber.Text = "label2";
			this.lblScoreNumber.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// picBallsLeft
			// 
			this.picBallsLeft.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(30)), ((System.Byte)(51)), ((System.Byte)(139)));
			this.picBallsLeft.Location = new System.Drawing.Point(632, 64);
			this.picBallsLeft.Name = "picBallsLeft";
			this.picBallsLeft.Size = new System.Drawing.Size(120, 32);
			this.picBallsLeft.TabIndex = 3;
			this.picBallsLeft.TabStop = false;
			this.picBallsLeft.Paint += new System.Windows.Forms.PaintEventHandler(this.picBallsLeft_Paint);
			// 
			// exitImageBox
			// 
			this.exitImageBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("exitImageBox.BackgroundImage")));
			this.exitImageBox.Location = new System.Drawing.Point(616, 323);
			this.exitImageBox.Name = "exitImageBox";
			this.exitImageBox.TabIndex = 4;
			this.exitImageBox.TabStop = false;
			// 
			// Arkanoid
			// 
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.exitImageBox);
			this.Controls.Add(this.picBallsLeft);
			this.Controls.Add(this.lblScoreNumber);
			this.Controls.Add(this.lblLevelNumber);
			this.Controls.Add(this.grdArkanoid);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "Arkanoid";
			this.Size = new System.Drawing.Size(768, 491);
			((System.ComponentModel.ISupportInitialize)(this.grdArkanoid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private bool m_demoExplorer;
		private Ball m_ball;
		private BallSpeedEnum m_defaultBallSpeed;
		/// <summary>
		/// Balls held in reserve besides the one in play. The game ends when a ball is lost while
		/// this is 0, so a game starting at 5 allows six balls.
		/// </summary>
		private int m_ballsLeft = 5;
		private int m_currentScore;
		private int m_breakableBlockCount;
		private bool m_gameStarted = false;
		private DifficultyLevelEnum m_difficultyLevel;
		/// <summary>
		/// Starts true so the first difficulty setup needs no confirmation and no restart.
		/// </summary>
		private bool m_gameOver = true;
		
		private PaddleRow m_paddleRow;
		
		private const int STARTUP_ANGLE_DIRECTION 	= 80;
		/// <summary>
		/// Pixel size of each reserve ball icon; 5 icons × 24 = 120, the width of picBallsLeft.
		/// </summary>
		private const int BALLS_LEFT_WIDTH 			= 24;
		private const int DEFAULT_SCORE				= 0;
		private const int DEFAULT_BALLS_LEFT		= 5;

		/// <summary>
		/// ResizeBlockCell applies these sizes; the 600-pixel grid width holds 15 columns of 40.
		/// </summary>
		private const int BLOCK_WIDTH				= 40;
		private const int BLOCK_HEIGHT				= 20;

		private ConfigurationData m_configuration;
		private LevelsManager m_levelsManager;


		public void Arkanoid_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			SaveConfiguration();
		}

		private void grdArkanoid_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			GrabPaddle();
		}

		private void grdArkanoid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ReleasePaddle();
		}

		private void m_ball_BallLost(object sender, System.EventArgs e)
		{
			NewBall();
		}

		/// <summary>
		/// When the last breakable block falls, the next level loads. After the maximum level, the
		/// difficulty rises (capped at Hard) and the levels wrap to MinLevel. The code relies on
		/// the difficulty enum ascending toward Hard.
		/// </summary>
		private void m_ball_BlockDestroyed( object sender, System.EventArgs e )
		{
			// Update level
			if( --m_breakableBlockCount == 0 )
			{
				if( m_levelsManager.CurrentLevel == m_levelsManager.MaxLevel )
				{
					// Update difficulty level
					if( m_difficultyLevel < DifficultyLevelEnum.DifficultyLevelHard )
					{
						m_difficultyLevel++;
					}
					MenuItem mnuItem = GetMenuByDifficultyLevel( m_difficultyLevel );
					CheckUncheckMenu( mnuItem );
					// The ball is recreated in LoadLevel with m_defaultBallSpeed, so the new speed
					// takes effect there.
					ChangeBallSpeed();

					m_levelsManager.CurrentLevel = m_levelsManager.MinLevel;
				}
				LoadLevel();
			}
		}

		private void m_ball_PointsEarned( object sender, PointsEarnedEventArgs e )
		{
			m_currentScore += e.PointsEarned;
			ShowScore();
		}

		/// <summary>
		/// Before launch, the ball follows the paddle's center along its top edge.
		/// </summary>
		private void m_paddleRow_PaddleMove( object sender, PaddleEventArgs e )
		{	
			if( !m_gameStarted && m_ball != null )
			{
				m_ball.ShowBall( new Point( e.CenterX, m_paddleRow.Bounds.Y ), STARTUP_ANGLE_DIRECTION );
			}
		}

		private void mnuGameExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void mnuGameHighScore_Click(object sender, System.EventArgs e)
		{
			using( HighScore highScore = new HighScore() )
			{
				highScore.ShowDialog();
			}
		}

		/// <summary>
		/// Needs a paddle and a ball, and needs the paddle captured; a second launch while started
		/// is ignored. The timer's 45000 ms interval speeds the ball up every 45 seconds.
		/// </summary>
		private void mnuGameLaunch_Click(object sender, System.EventArgs e)
		{
			if( m_paddleRow == null || m_ball == null )
				return;

			if( !m_paddleRow.Capture )
			{
				MessageBox.Show(	this,
									"This command only works when the paddle is captured. Click and hold the left mouse button to capture the paddle.",
									"Information",
									MessageBoxButtons.OK,
									MessageBoxIcon.Information );
				return;
			}

			if( m_gameStarted )
				return;

			m_ball.StartMovement();
			tmrBallSpeed.Enabled = true;
			m_gameStarted = true;
		}

		/// <summary>
		/// Confirms only while a game is running. EndGame then shows game over and checks the high
		/// score before InitializeGame starts afresh.
		/// </summary>
		private void mnuGameRestart_Click(object sender, System.EventArgs e)
		{
			// There's no need to confirm a new game request if the game isn't already started.
			if( !m_gameOver )
			{
				if( DialogResult.Yes != MessageBox.Show(	this,
															"Do you want to start a new game?", 
															"Xceed Grid Arkanoid - Confirm",
															MessageBoxButtons.YesNo,
															MessageBoxIcon.Question ) )
					return;
			}
			EndGame();
			InitializeGame();
		}

		private void mnuHelpAbout_Click(object sender, System.EventArgs e)
		{
			using( AboutBox aboutBox = new AboutBox() )
			{
				aboutBox.ShowDialog( this );	
			}
		}

		/// <summary>
		/// The sender must be a difficulty MenuItem. InitializeGame runs before the new level is
		/// set, so its ball gets the old speed. The closing ChangeBallSpeed corrects it, because
		/// that ball is not moving yet.
		/// </summary>
		private void mnuOptDif_Click(object sender, System.EventArgs e)
		{
			if( !m_gameOver )
			{
				if( DialogResult.Yes != MessageBox.Show(	this,
															"The game need to be restarted in order for the changes to take effect. Do you wish to continue?", 
															"Xceed Grid Arkanoid - Confirm",
															MessageBoxButtons.YesNo,
															MessageBoxIcon.Question ) )
					return;
			}
			MenuItem mnuItem = (MenuItem) sender;
			CheckUncheckMenu( mnuItem );
			if( !m_gameOver )
			{
				EndGame();
				InitializeGame();
			}
			SetDifficultyLevelByMenu( mnuItem );
			ChangeBallSpeed();
		}
		
		private void mnuToolLevelEditor_Click(object sender, System.EventArgs e)
		{
			using( LevelEditor levelEditor = new LevelEditor() )
			{
				bool levelsChanged = false;
				// The flag passed by ref reports whether the editor changed any level.
				levelEditor.ShowDialog( this, ref levelsChanged );

				if( levelsChanged )
				{
					MessageBox.Show(	this,
										"The levels have changed in the editor. The game must be restarted in order to apply the new changes.",
										"Warning",
										MessageBoxButtons.OK,
										MessageBoxIcon.Warning );

					// Reload the Levels
					m_levelsManager = LevelsManager.LoadLevelsDefinition();

					EndGame();
					InitializeGame();
				}
			}
		}
	
		/// <summary>
		/// Right-aligns the reserve icons within the 120-pixel box. With 3 left, drawX starts at
		/// (5−3)×24 = 48 and icons are drawn at 48, 72 and 96.
		/// </summary>
		private void picBallsLeft_Paint(object sender, PaintEventArgs e)
		{
			if( m_ball == null )
				return;
			Image image = m_ball.GetCurrentBallImage();
			if( image == null )
				return;
			int drawX = (  DEFAULT_BALLS_LEFT - m_ballsLeft ) * BALLS_LEFT_WIDTH;
			for( int i=0; i<m_ballsLeft; i++ )
			{
				Rectangle rect = new Rectangle( drawX, 0, BALLS_LEFT_WIDTH, BALLS_LEFT_WIDTH );
				e.Graphics.DrawImage( image, rect );
				drawX += BALLS_LEFT_WIDTH;
			}
		}

		/// <summary>
		/// Refreshing redraws the reserve icons with whatever image GetCurrentBallImage returns
		/// after the speed change.
		/// </summary>
		private void tmrBallSpeed_Tick(object sender, System.EventArgs e)
		{
			if( m_ball != null )
			{
				m_ball.IncreaseSpeed();
				picBallsLeft.Refresh();
			}
		}

		#region Methods
		/// <summary>
		/// Does nothing once the game is over. If the ball was launched, PauseGame toggles, so
		/// grabbing a paused game resumes it.
		/// </summary>
		internal void GrabPaddle()
		{
			if( m_gameOver )
				return;

			CaptureMouse( true );			
			if( m_gameStarted )
				PauseGame();
		}

		/// <summary>
		/// Releasing during play pauses it, because PauseGame stops a ball that is moving.
		/// </summary>
		internal void ReleasePaddle()
		{
			if( m_gameOver )
				return;
			
			CaptureMouse( false );
			if( m_gameStarted )
				PauseGame();
		}

		/// <summary>
		/// Capturing loads the embedded cursor resource each time and disposes the stream after the
		/// Cursor is built.
		/// </summary>
		private void CaptureMouse( bool capture )
		{
			if( m_paddleRow == null )
				return;

			m_paddleRow.Capture = capture;
			if( m_paddleRow.Capture )
			{
				string resourceName = @"Xceed.Grid.Samples.Resources.Images.GridCursor.cur";
				using( System.IO.Stream stream = typeof( Arkanoid ).Assembly.GetManifestResourceStream(resourceName) )
				{
					grdArkanoid.Cursor = new Cursor( stream );				
				}
			}
			else
			{
				grdArkanoid.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Maps each difficulty to a ball speed. A ball already in flight keeps its current speed;
		/// only a stopped ball takes the new default.
		/// </summary>
		private void ChangeBallSpeed()
		{
			switch( m_difficultyLevel )
			{
				case DifficultyLevelEnum.DifficultyLevelVeryEasy:
					m_defaultBallSpeed = BallSpeedEnum.SpeedNormal;
					break;
				case DifficultyLevelEnum.DifficultyLevelEasy:
					m_defaultBallSpeed = BallSpeedEnum.SpeedMedium;
					break;
				case DifficultyLevelEnum.DifficultyLevelMedium:
					m_defaultBallSpeed = BallSpeedEnum.SpeedFast;
					break;
				case DifficultyLevelEnum.DifficultyLevelHard:
					m_defaultBallSpeed = BallSpeedEnum.SpeedSuperFast;
					break;
			}
			if( m_ball != null && !m_ball.InMovement )
				m_ball.BallSpeed = m_defaultBallSpeed;
		}

		/// <summary>
		/// Gives the difficulty items radio behaviour by checking one item and clearing the rest,
		/// compared by reference.
		/// </summary>
		private void CheckUncheckMenu( MenuItem mnuItem )
		{
			mnuItem.Checked = true;

			// Unchek other items
			foreach( MenuItem mnu in mnuOptDif.MenuItems )
			{
				if( ( object )mnu != ( object )mnuItem )
					mnu.Checked = false;
			}
		}

		/// <summary>
		/// Counts cells that are breakable and still have hits left. The casts require every data
		/// row to be a BlockRow, which the template set in InitializeGrid provides.
		/// </summary>
		private int CountBreakableBlock()
		{
			int count =  0;
			foreach( BlockRow row in grdArkanoid.DataRows )
			{
				foreach( BlockCell cell in row.Cells )
				{
					// There is no need to count blocks that are not breakable
					if( cell.BlockInfo.BlockType != BlockTypeEnum.UnbreakableBlock && cell.BlockInfo.NbHit > 0 )
						count++;
				}
			}
			return count;
		}

		private void DestroyBall()
		{
			if( m_ball != null )
			{
				m_ball.HideBall();
				m_ball = null;
			}
		}

		/// <summary>
		/// Clearing the footer rows and columns lets InitializePaddle build a fresh paddle row.
		/// Game over and the high score check run only for a running game. ShowGameOver sets
		/// m_gameOver, so a repeated EndGame shows nothing.
		/// </summary>
		private void EndGame()
		{
			DestroyBall();

			tmrBallSpeed.Enabled = false;
			m_gameStarted = false;
			CaptureMouse( false );
			grdArkanoid.FixedFooterRows.Clear();
			grdArkanoid.Columns.Clear();
			m_paddleRow = null;
			
			if( !m_gameOver )
			{
				ShowGameOver();

				// Check high score
				if( m_currentScore > 0 )
				{
					using( HighScore highScore = new HighScore() )
					{
						if( highScore.IsNewHighScore( m_currentScore ) )
						{
							// Only a positive score that IsNewHighScore accepts is recorded,
							// together with the current difficulty.
							highScore.Show( m_currentScore, m_difficultyLevel );
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null for an unmapped value; LoadConfiguration checks for it.
		/// </summary>
		private MenuItem GetMenuByDifficultyLevel( DifficultyLevelEnum difficultyLevel )
		{
			switch( difficultyLevel )
			{
				case DifficultyLevelEnum.DifficultyLevelVeryEasy:	return mnuOptDifVeryEasy;
				case DifficultyLevelEnum.DifficultyLevelEasy:		return mnuOptDifEasy;
				case DifficultyLevelEnum.DifficultyLevelMedium:		return mnuOptDifMedium;
				case DifficultyLevelEnum.DifficultyLevelHard:		return mnuOptDifHard;
			}
			return null;
		}

		/// <summary>
		/// DestroyBall leaves m_ball null, so a new ball with fresh handlers is created on each
		/// call. m_paddleRow must already exist, since the ball is placed at its center.
		/// </summary>
		private void InitializeBall()
		{
			DestroyBall();
			if( m_ball == null )
			{
				m_ball = new Ball( grdArkanoid );
				m_ball.BallLost += new EventHandler( m_ball_BallLost );
				m_ball.BlockDestroyed += new EventHandler( m_ball_BlockDestroyed );
				m_ball.PointsEarned += new PointsEarnedEventHandler( m_ball_PointsEarned );
				m_ball.BallSpeed = m_defaultBallSpeed;
			}

			tmrBallSpeed.Enabled = false;
			m_gameStarted = false;

			m_ball.StopMovement();
			m_ball.ShowBall( new Point( m_paddleRow.CenterX, m_paddleRow.Bounds.Y ), STARTUP_ANGLE_DIRECTION ); 
		}

		/// <summary>
		/// The paddle must exist before InitializeBall and LoadLevel, because both read its
		/// position.
		/// </summary>
		private void InitializeGame()
		{
			ResetGameVariables();			
			InitializeGrid();
			InitializePaddle();
			InitializeBall();
			LoadLevel();
			ShowScore();
			ShowBallsLeft();
		}

		private void InitializeGrid()
		{
			// Passing the paddle callbacks to the block rows lets a press on a block row also grab
			// the paddle.
			grdArkanoid.DataRowTemplate = new BlockRow( false, new GrabPaddleMethod( GrabPaddle ), new ReleasePaddleMethod( ReleasePaddle ), null );
			grdArkanoid.DataRowTemplate.CanBeCurrent = false;
			grdArkanoid.DataRowTemplate.CanBeSelected = false;
			grdArkanoid.BackColor = Color.FromArgb( 30, 51, 139 );
			grdArkanoid.BorderStyle = BorderStyle.None;
			grdArkanoid.Height = 436;
			grdArkanoid.Left = 10;
			grdArkanoid.Top = 48;
			grdArkanoid.Width = 600;
		}

		/// <summary>
		/// A new paddle is created only when the footer is empty, which EndGame guarantees.
		/// </summary>
		private void InitializePaddle()
		{
			if( grdArkanoid.FixedFooterRows.Count == 0 )
			{
				m_paddleRow = new PaddleRow( new GrabPaddleMethod( GrabPaddle ), new ReleasePaddleMethod( ReleasePaddle ) );
				grdArkanoid.FixedFooterRows.Add( m_paddleRow );
				grdArkanoid.FixedFooterRows[0].CanBeCurrent = false;
				grdArkanoid.FixedFooterRows[0].CanBeSelected = false;		
				m_paddleRow.PaddleMove += new PaddleEventHandler( m_paddleRow_PaddleMove );
			}
			m_paddleRow.ShowPaddle();
		}

		/// <summary>
		/// Uses the first configuration entry and goes through the menu click handler, so the check
		/// mark, difficulty and speed are set as if the user clicked.
		/// </summary>
		private void LoadConfiguration()
		{
			// Load configuration file
			m_configuration = ConfigurationData.LoadConfiguration();

			MenuItem mnuItem = GetMenuByDifficultyLevel( m_configuration.ConfigInfo[ 0 ].DifficultyLevel );
			if( mnuItem != null )
				mnuOptDif_Click( mnuItem, new EventArgs() );
		}

		private void LoadLevel()
		{
			InitializeBall();
		
			// Columns and rows exist only after binding, so the resize and the block count must
			// follow this line.
			grdArkanoid.DataSource = m_levelsManager.LoadNextLevel().Lines;
			
			ResizeBlockCell();
			m_breakableBlockCount = CountBreakableBlock();
			ShowLevel();
			ShowBallsLeft();
		}

		/// <summary>
		/// A lost ball with no reserve ends the game. Otherwise one reserve ball is spent and a new
		/// ball sits on the paddle.
		/// </summary>
		private void NewBall()
		{
			// The game is over
			if( m_ballsLeft == 0 )
			{
				EndGame();
				return;
			}

			m_ballsLeft--;
			InitializeBall();
			ShowBallsLeft();
		}

		/// <summary>
		/// Toggles play: a moving ball is stopped along with the timer and the paddle, and a
		/// stopped ball is restarted.
		/// </summary>
		private void PauseGame()
		{
			if( m_ball != null )
			{
				if( m_ball.InMovement )
				{
					// Pause the game
					m_ball.StopMovement();
					tmrBallSpeed.Enabled = false;
					m_paddleRow.PausePaddle( true );
				}
				else
				{
					// Resume the game
					m_ball.StartMovement();
					tmrBallSpeed.Enabled = true;
					m_paddleRow.PausePaddle( false );
				}
			}
		}

		private void ResetGameVariables()
		{
			m_ballsLeft = DEFAULT_BALLS_LEFT;
			m_currentScore = DEFAULT_SCORE;
			m_levelsManager.CurrentLevel = m_levelsManager.MinLevel;
			m_gameOver = false;
		}

		/// <summary>
		/// Any exception while sizing is swallowed, leaving the remaining sizes unchanged.
		/// </summary>
		private void ResizeBlockCell()
		{
			try
			{
				foreach( Column col in grdArkanoid.Columns )
				{
					col.Width = BLOCK_WIDTH;
				}

				foreach( Row row in grdArkanoid.DataRows )
				{
					row.Height = BLOCK_HEIGHT;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes the difficulty into the first configuration entry before saving.
		/// </summary>
		private void SaveConfiguration()
		{			
			m_configuration.ConfigInfo[0].DifficultyLevel = m_difficultyLevel;
			m_configuration.SaveConfiguration();
		}

		/// <summary>
		/// An item that matches no difficulty entry leaves the level unchanged.
		/// </summary>
		private void SetDifficultyLevelByMenu( MenuItem mnuItem )
		{
			if( ( object )mnuItem == ( object )mnuOptDifVeryEasy )
			{
				m_difficultyLevel = DifficultyLevelEnum.DifficultyLevelVeryEasy;
			}
			else if( ( object )mnuItem == ( object )mnuOptDifEasy )
			{
				m_difficultyLevel = DifficultyLevelEnum.DifficultyLevelEasy;
			}
			else if( ( object )mnuItem == ( object )mnuOptDifMedium )
			{
				m_difficultyLevel = DifficultyLevelEnum.DifficultyLevelMedium;
			}
			else if( ( object )mnuItem == ( object )mnuOptDifHard )
			{
				m_difficultyLevel = DifficultyLevelEnum.DifficultyLevelHard;
			}
		}

		private void ShowBallsLeft()
		{
			picBallsLeft.Refresh();
		}

		private void ShowGameOver()
		{
			// Show game over message
			MessageBox.Show(	this,
								"Game over",
								"Xceed Grid Arkanoid",
								MessageBoxButtons.OK,
								MessageBoxIcon.Information );
			m_gameOver = true;
		}

		private void ShowLevel()
		{
			lblLevelNumber.Text = m_levelsManager.CurrentLevel.ToString();
		}

		/// <summary>
		/// The space separator turns 12345 into "12 345". Negative scores appear in parentheses,
		/// and zero shows as "0".
		/// </summary>
		private void ShowScore()
		{
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberGroupSeparator = " ";
			lblScoreNumber.Text = m_currentScore.ToString( "#,#;(#,#);0", nfi );
		}
		#endregion
	}
}
