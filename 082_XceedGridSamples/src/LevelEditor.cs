/*
 * Runs a modal editor for a list of level files. A tree on the left lists the files: each node's
 * Text is the file name and its Tag is the directory with a trailing backslash, so Tag + Text is
 * the full path. Selecting a node loads that level's block rows into the grid. Cell edits mark the
 * level dirty, which enables Save and triggers a save prompt before leaving the level or closing
 * the dialog. On close, the tree order is rebuilt into level definitions and written only if it
 * differs from what was loaded. Two flags, m_movingNode and m_buildingGrid, stop the event
 * handlers from reacting to changes the code makes itself.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Xceed.Grid;
using Xceed.Editors;
using Xceed.Grid.Editors;

namespace Xceed.Grid.Samples
{
  public class LevelEditor : System.Windows.Forms.Form
  {
    #region Constants

    /// <summary>
    /// Pixel sizes that ResizeBlockCell gives every column width and every data row height, so each
    /// block cell is 40 by 20.
    /// </summary>
    private const int BLOCK_WIDTH = 40;
    private const int BLOCK_HEIGHT = 20;

    #endregion

    #region Enumerations

    /// <summary>
    /// Values are positions in the toolbar's Buttons collection, not button identifiers; positions
    /// 2 and 5 are the separators, which is why the numbering skips them.
    /// </summary>
    private enum ToolBarButtons
    {
      Add        = 0,
      Remove     = 1,
      MoveDown   = 3,
      MoveUp     = 4,
      Save       = 6
    };

    #endregion

    #region Private Fields

    /// <summary>
    /// Clipboard for the block cell context menu; it stays null until the first Copy, and Paste is
    /// disabled while it is null.
    /// </summary>
    private BlockInfo m_blockInfoTemp;

    private LevelsManager m_levelsManager;
    /// <summary>
    /// Dirty flag for the level shown in the grid: set by user cell edits, cleared by LoadLevel and
    /// SaveLevel, and it drives both the Save button state and the save prompts.
    /// </summary>
    private bool m_currentLevelChanged;
    /// <summary>
    /// Becomes true once any level has been saved, and is never reset afterwards; ShowDialog
    /// reports it to the caller.
    /// </summary>
    private bool m_levelsChanged;
    /// <summary>
    /// Set by SaveLevelDefinition when the tree's list or order of levels differs from the loaded
    /// definition.
    /// </summary>
    private bool m_levelsDefinitionChanged;

    /// <summary>
    /// True while MoveLevelDown or MoveLevelUp reselects a node, so the selection handlers neither
    /// prompt to save nor reload the grid.
    /// </summary>
    private bool m_movingNode;
    /// <summary>
    /// True while a level is bound to the grid, so CellValueChanged raised by the binding is not
    /// counted as a user edit.
    /// </summary>
    private bool m_buildingGrid;

    /// <summary>
    /// Initial row template, whose rows cannot be current; InitializeGrid replaces it with a
    /// BlockRow on Load.
    /// </summary>
    private DataRow dataRowTemplate1;
    private System.Windows.Forms.MainMenu mnuMain;
    private System.Windows.Forms.MenuItem mnuFile;
    private System.Windows.Forms.MenuItem mnuFileNew;
    private System.Windows.Forms.MenuItem mnuFileExit;
    private GridControl grdEditor;
    private System.Windows.Forms.ContextMenu mnuBlockCell;
    private System.Windows.Forms.MenuItem mnuBlockCellCopy;
    private System.Windows.Forms.MenuItem mnuBlockCellPaste;
    private System.Windows.Forms.MenuItem mnuBlockCellSep1;
    private System.Windows.Forms.MenuItem mnuBlockCellReset;
    private System.Windows.Forms.TreeView trvLevelEditor;
    private System.Windows.Forms.ToolBar tlbLevelEditor;
    private System.Windows.Forms.MenuItem mnuBlockCellEdit;
    private System.Windows.Forms.MenuItem mnuBlockCellSep2;
    private System.Windows.Forms.ImageList imgEditor;
    private System.Windows.Forms.MenuItem mnuFileRemove;
    private System.Windows.Forms.MenuItem mnuFileSep1;
    private System.Windows.Forms.MenuItem mnuFileSep2;
    private System.Windows.Forms.ToolBarButton tlbLevelEditorAdd;
    private System.Windows.Forms.ToolBarButton tlbLevelEditorRemove;
    private System.Windows.Forms.ToolBarButton tlbLevelEditorSep1;
    private System.Windows.Forms.ToolBarButton tlbLevelEditorMoveDown;
    private System.Windows.Forms.ToolBarButton tlbLevelEditorMoveUp;
    private System.Windows.Forms.ToolBarButton tlbLevelEditorSep2;
    private System.Windows.Forms.ToolBarButton tlbLevelEditorSave;
    private System.Windows.Forms.MenuItem mnuFileMoveDown;
    private System.Windows.Forms.MenuItem mnuFileMoveUp;
    private System.Windows.Forms.MenuItem mnuFileSep3;
    private System.Windows.Forms.MenuItem mnuFileSave;
    private System.Windows.Forms.MenuItem mnuFileNewEmpty;
    private System.Windows.Forms.MenuItem mnuFileNewExisting;
    private System.Windows.Forms.ContextMenu mnuTlbAdd;
    private System.Windows.Forms.MenuItem mnuTlbAddEmpty;
    private System.Windows.Forms.MenuItem mnuTlbAddExisting;
    private System.Windows.Forms.SaveFileDialog svdEditor;
    private System.Windows.Forms.OpenFileDialog opdEditor;
    private System.Windows.Forms.ToolTip ttpEditor;
    private System.Windows.Forms.StatusBar stbEditor;
    private System.Windows.Forms.StatusBarPanel stbEditorBlockPicture;
    private System.Windows.Forms.StatusBarPanel stbEditorPoint;
    private System.Windows.Forms.StatusBarPanel stbEditorBlockType;
    private System.Windows.Forms.StatusBarPanel stbEditorHit;
    private System.Windows.Forms.MenuItem mnuHelp;
    private System.Windows.Forms.MenuItem mnuHelpAbout;
    private System.ComponentModel.IContainer components = null;
 
    #endregion

    #region Constructors

    public LevelEditor()
    {
      InitializeComponent();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Shows the editor modally. After the dialog closes, levelsChanged is true if a level was
    /// saved or the level list changed. For example, reordering two levels and closing without
    /// saving yields true through m_levelsDefinitionChanged.
    /// </summary>
    public DialogResult ShowDialog( IWin32Window owner, ref bool levelsChanged )
    {
      DialogResult result = DialogResult.None;

      result = this.ShowDialog( owner );

      levelsChanged = ( ( m_levelsDefinitionChanged ) || ( m_levelsChanged ) );

      return result;
    }

    #endregion

    protected override void Dispose( bool disposing )
    {
      if(disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }

      base.Dispose( disposing );
    }

    #region InitializeComponent

    /// <summary>
    /// Creates the controls and wires their events. The File menu's add items and the toolbar Add
    /// drop-down items share the same two click handlers, so both paths behave the same.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LevelEditor));
      this.grdEditor = new GridControl();
      this.dataRowTemplate1 = new DataRow();
      this.mnuMain = new System.Windows.Forms.MainMenu();
      this.mnuFile = new System.Windows.Forms.MenuItem();
      this.mnuFileNew = new System.Windows.Forms.MenuItem();
      this.mnuFileNewEmpty = new System.Windows.Forms.MenuItem();
      this.mnuFileNewExisting = new System.Windows.Forms.MenuItem();
      this.mnuFileRemove = new System.Windows.Forms.MenuItem();
      this.mnuFileSep1 = new System.Windows.Forms.MenuItem();
      this.mnuFileMoveDown = new System.Windows.Forms.MenuItem();
      this.mnuFileMoveUp = new System.Windows.Forms.MenuItem();
      this.mnuFileSep2 = new System.Windows.Forms.MenuItem();
      this.mnuFileSave = new System.Windows.Forms.MenuItem();
      this.mnuFileSep3 = new System.Windows.Forms.MenuItem();
      this.mnuFileExit = new System.Windows.Forms.MenuItem();
      this.mnuBlockCell = new System.Windows.Forms.ContextMenu();
      this.mnuBlockCellEdit = new System.Windows.Forms.MenuItem();
      this.mnuBlockCellSep2 = new System.Windows.Forms.MenuItem();
      this.mnuBlockCellCopy = new System.Windows.Forms.MenuItem();
      this.mnuBlockCellPaste = new System.Windows.Forms.MenuItem();
      this.mnuBlockCellSep1 = new System.Windows.Forms.MenuItem();
      this.mnuBlockCellReset = new System.Windows.Forms.MenuItem();
      this.trvLevelEditor = new System.Windows.Forms.TreeView();
      this.imgEditor = new System.Windows.Forms.ImageList(this.components);
      this.tlbLevelEditor = new System.Windows.Forms.ToolBar();
      this.tlbLevelEditorAdd = new System.Windows.Forms.ToolBarButton();
      this.mnuTlbAdd = new System.Windows.Forms.ContextMenu();
      this.mnuTlbAddEmpty = new System.Windows.Forms.MenuItem();
      this.mnuTlbAddExisting = new System.Windows.Forms.MenuItem();
      this.tlbLevelEditorRemove = new System.Windows.Forms.ToolBarButton();
      this.tlbLevelEditorSep1 = new System.Windows.Forms.ToolBarButton();
      this.tlbLevelEditorMoveDown = new System.Windows.Forms.ToolBarButton();
      this.tlbLevelEditorMoveUp = new System.Windows.Forms.ToolBarButton();
      this.tlbLevelEditorSep2 = new System.Windows.Forms.ToolBarButton();
      this.tlbLevelEditorSave = new System.Windows.Forms.ToolBarButton();
      this.svdEditor = new System.Windows.Forms.SaveFileDialog();
      this.opdEditor = new System.Windows.Forms.OpenFileDialog();
      this.ttpEditor = new System.Windows.Forms.ToolTip(this.components);
      this.stbEditor = new System.Windows.Forms.StatusBar();
      this.stbEditorBlockPicture = new System.Windows.Forms.StatusBarPanel();
      this.stbEditorPoint = new System.Windows.Forms.StatusBarPanel();
      this.stbEditorBlockType = new System.Windows.Forms.StatusBarPanel();
      this.stbEditorHit = new System.Windows.Forms.StatusBarPanel();
      this.mnuHelp = new System.Windows.Forms.MenuItem();
      this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.grdEditor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.stbEditorBlockPicture)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.stbEditorPoint)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.stbEditorBlockType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.stbEditorHit)).BeginInit();
      this.SuspendLayout();
      // 
      // grdEditor
      // 
      this.grdEditor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.grdEditor.DataRowTemplate = this.dataRowTemplate1;
      this.grdEditor.GridLineColor = System.Drawing.Color.Black;
      this.grdEditor.Location = new System.Drawing.Point( 164, 40 );
      this.grdEditor.Name = "grdEditor";
      this.grdEditor.SelectionBackColor = System.Drawing.SystemColors.Control;
      this.grdEditor.SelectionForeColor = System.Drawing.SystemColors.AppWorkspace;
      this.grdEditor.Size = new System.Drawing.Size( 604, 432 );
      this.grdEditor.TabIndex = 1;
      this.grdEditor.CurrentCellChanged += new EventHandler( this.grdEditor_CurrentCellChanged );
      // 
      // dataRowTemplate1
      // 
      this.dataRowTemplate1.CanBeCurrent = false;
      // 
      // mnuMain
      // 
      this.mnuMain.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
                                                                             this.mnuFile,
                                                                             this.mnuHelp} );
      // 
      // mnuFile
      // 
      this.mnuFile.Index = 0;
      this.mnuFile.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
                                                                             this.mnuFileNew,
                                                                             this.mnuFileRemove,
                                                                             this.mnuFileSep1,
                                                                             this.mnuFileMoveDown,
                                                                             this.mnuFileMoveUp,
                                                                             this.mnuFileSep2,
                                                                             this.mnuFileSave,
                                                                             this.mnuFileSep3,
                                                                             this.mnuFileExit} );
      this.mnuFile.Text = "&File";
      // 
      // mnuFileNew
      // 
      this.mnuFileNew.Index = 0;
      this.mnuFileNew.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
                                                                                this.mnuFileNewEmpty,
                                                                                this.mnuFileNewExisting} );
      this.mnuFileNew.Text = "&Add a new level";
      // 
      // mnuFileNewEmpty
      // 
      this.mnuFileNewEmpty.Index = 0;
      this.mnuFileNewEmpty.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
      this.mnuFileNewEmpty.Text = "Add an &empty level...";
      this.mnuFileNewEmpty.Click += new EventHandler( this.mnuFileNewEmpty_Click );
      // 
      // mnuFileNewExisting
      // 
      this.mnuFileNewExisting.Index = 1;
      this.mnuFileNewExisting.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
      this.mnuFileNewExisting.Text = "Add an e&xisting level...";
      this.mnuFileNewExisting.Click += new EventHandler( this.mnuFileNewExisting_Click );
      // 
      // mnuFileRemove
      // 
      this.mnuFileRemove.Index = 1;
      this.mnuFileRemove.Shortcut = System.Windows.Forms.Shortcut.Del;
      this.mnuFileRemove.Text = "&Remove level";
      this.mnuFileRemove.Click += new EventHandler( this.mnuFileRemove_Click );
      // 
      // mnuFileSep1
      // 
      this.mnuFileSep1.Index = 2;
      this.mnuFileSep1.Text = "-";
      // 
      // mnuFileMoveDown
      // 
      this.mnuFileMoveDown.Index = 3;
      this.mnuFileMoveDown.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
      this.mnuFileMoveDown.Text = "Move &Down";
      this.mnuFileMoveDown.Click += new EventHandler( this.mnuFileMoveDown_Click );
      // 
      // mnuFileMoveUp
      // 
      this.mnuFileMoveUp.Index = 4;
      this.mnuFileMoveUp.Shortcut = System.Windows.Forms.Shortcut.CtrlU;
      this.mnuFileMoveUp.Text = "Move &Up";
      this.mnuFileMoveUp.Click += new EventHandler( this.mnuFileMoveUp_Click );
      // 
      // mnuFileSep2
      // 
      this.mnuFileSep2.Index = 5;
      this.mnuFileSep2.Text = "-";
      // 
      // mnuFileSave
      // 
      this.mnuFileSave.Index = 6;
      this.mnuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
      this.mnuFileSave.Text = "&Save level";
      this.mnuFileSave.Click += new EventHandler( this.mnuFileSave_Click );
      // 
      // mnuFileSep3
      // 
      this.mnuFileSep3.Index = 7;
      this.mnuFileSep3.Text = "-";
      // 
      // mnuFileExit
      // 
      this.mnuFileExit.Index = 8;
      this.mnuFileExit.Shortcut = System.Windows.Forms.Shortcut.F10;
      this.mnuFileExit.Text = "E&xit";
      this.mnuFileExit.Click += new EventHandler( this.mnuFileExit_Click );
      // 
      // mnuBlockCell
      // 
      this.mnuBlockCell.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
                                                                                  this.mnuBlockCellEdit,
                                                                                  this.mnuBlockCellSep2,
                                                                                  this.mnuBlockCellCopy,
                                                                                  this.mnuBlockCellPaste,
                                                                                  this.mnuBlockCellSep1,
                                                                                  this.mnuBlockCellReset} );
      this.mnuBlockCell.Popup += new EventHandler( this.mnuBlockCell_Popup );
      // 
      // mnuBlockCellEdit
      // 
      this.mnuBlockCellEdit.Index = 0;
      this.mnuBlockCellEdit.Text = "&Edit";
      this.mnuBlockCellEdit.Click += new EventHandler( this.mnuBlockCellEdit_Click );
      // 
      // mnuBlockCellSep2
      // 
      this.mnuBlockCellSep2.Index = 1;
      this.mnuBlockCellSep2.Text = "-";
      // 
      // mnuBlockCellCopy
      // 
      this.mnuBlockCellCopy.Index = 2;
      this.mnuBlockCellCopy.Text = "&Copy";
      this.mnuBlockCellCopy.Click += new EventHandler( this.mnuBlockCellCopy_Click );
      // 
      // mnuBlockCellPaste
      // 
      this.mnuBlockCellPaste.Index = 3;
      this.mnuBlockCellPaste.Text = "&Paste";
      this.mnuBlockCellPaste.Click += new EventHandler( this.mnuBlockCellPaste_Click );
      // 
      // mnuBlockCellSep1
      // 
      this.mnuBlockCellSep1.Index = 4;
      this.mnuBlockCellSep1.Text = "-";
      // 
      // mnuBlockCellReset
      // 
      this.mnuBlockCellReset.Index = 5;
      this.mnuBlockCellReset.Text = "&Reset";
      this.mnuBlockCellReset.Click += new EventHandler( this.mnuBlockCellReset_Click );
      // 
      // trvLevelEditor
      // 
      this.trvLevelEditor.HideSelection = false;
      this.trvLevelEditor.ImageIndex = 6;
      this.trvLevelEditor.ImageList = this.imgEditor;
      this.trvLevelEditor.Location = new System.Drawing.Point( 0, 40 );
      this.trvLevelEditor.Name = "trvLevelEditor";
      this.trvLevelEditor.SelectedImageIndex = 5;
      this.trvLevelEditor.ShowLines = false;
      this.trvLevelEditor.ShowPlusMinus = false;
      this.trvLevelEditor.ShowRootLines = false;
      this.trvLevelEditor.Size = new System.Drawing.Size( 160, 432 );
      this.trvLevelEditor.TabIndex = 0;
      this.trvLevelEditor.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.trvLevelEditor_AfterSelect );
      this.trvLevelEditor.BeforeSelect += new TreeViewCancelEventHandler( this.trvLevelEditor_BeforeSelect );
      this.trvLevelEditor.MouseMove += new MouseEventHandler( this.trvLevelEditor_MouseMove );
      // 
      // imgEditor
      // 
      this.imgEditor.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imgEditor.ImageSize = new System.Drawing.Size( 16, 16 );
      this.imgEditor.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imgEditor.ImageStream" ) ) );
      this.imgEditor.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // tlbLevelEditor
      // 
      this.tlbLevelEditor.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
      this.tlbLevelEditor.Buttons.AddRange( new System.Windows.Forms.ToolBarButton[] {
                                                                                       this.tlbLevelEditorAdd,
                                                                                       this.tlbLevelEditorRemove,
                                                                                       this.tlbLevelEditorSep1,
                                                                                       this.tlbLevelEditorMoveDown,
                                                                                       this.tlbLevelEditorMoveUp,
                                                                                       this.tlbLevelEditorSep2,
                                                                                       this.tlbLevelEditorSave} );
      this.tlbLevelEditor.Divider = false;
      this.tlbLevelEditor.DropDownArrows = true;
      this.tlbLevelEditor.ImageList = this.imgEditor;
      this.tlbLevelEditor.Name = "tlbLevelEditor";
      this.tlbLevelEditor.ShowToolTips = true;
      this.tlbLevelEditor.Size = new System.Drawing.Size( 768, 37 );
      this.tlbLevelEditor.TabIndex = 3;
      this.tlbLevelEditor.Wrappable = false;
      this.tlbLevelEditor.ButtonClick += new ToolBarButtonClickEventHandler( this.tlbLevelEditor_ButtonClick );
      // 
      // tlbLevelEditorAdd
      // 
      this.tlbLevelEditorAdd.DropDownMenu = this.mnuTlbAdd;
      this.tlbLevelEditorAdd.ImageIndex = 0;
      this.tlbLevelEditorAdd.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
      this.tlbLevelEditorAdd.Text = "Add";
      this.tlbLevelEditorAdd.ToolTipText = "Add a level. Choose the action from the drop-down menu.";
      // 
      // mnuTlbAdd
      // 
      this.mnuTlbAdd.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
                                                                               this.mnuTlbAddEmpty,
                                                                               this.mnuTlbAddExisting} );
      // 
      // mnuTlbAddEmpty
      // 
      this.mnuTlbAddEmpty.Index = 0;
      this.mnuTlbAddEmpty.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
      this.mnuTlbAddEmpty.Text = "Add an &empty level...";
      this.mnuTlbAddEmpty.Click += new EventHandler( this.mnuFileNewEmpty_Click );
      // 
      // mnuTlbAddExisting
      // 
      this.mnuTlbAddExisting.Index = 1;
      this.mnuTlbAddExisting.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
      this.mnuTlbAddExisting.Text = "Add an e&xisting level...";
      this.mnuTlbAddExisting.Click += new EventHandler( this.mnuFileNewExisting_Click );
      // 
      // tlbLevelEditorRemove
      // 
      this.tlbLevelEditorRemove.ImageIndex = 1;
      this.tlbLevelEditorRemove.Text = "Remove";
      this.tlbLevelEditorRemove.ToolTipText = "Remove the selected level.";
      // 
      // tlbLevelEditorSep1
      // 
      this.tlbLevelEditorSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // tlbLevelEditorMoveDown
      // 
      this.tlbLevelEditorMoveDown.ImageIndex = 2;
      this.tlbLevelEditorMoveDown.Text = "Move Down";
      this.tlbLevelEditorMoveDown.ToolTipText = "Move the selected level downward.";
      // 
      // tlbLevelEditorMoveUp
      // 
      this.tlbLevelEditorMoveUp.ImageIndex = 3;
      this.tlbLevelEditorMoveUp.Text = "Move Up";
      this.tlbLevelEditorMoveUp.ToolTipText = "Move the selected level upward.";
      // 
      // tlbLevelEditorSep2
      // 
      this.tlbLevelEditorSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // tlbLevelEditorSave
      // 
      this.tlbLevelEditorSave.ImageIndex = 4;
      this.tlbLevelEditorSave.Text = "Save";
      this.tlbLevelEditorSave.ToolTipText = "Save the changes to the current level.";
      // 
      // svdEditor
      // 
      this.svdEditor.DefaultExt = "xml";
      this.svdEditor.Filter = "XML Files|*.xml";
      this.svdEditor.Title = "Save the level to...";
      // 
      // opdEditor
      // 
      this.opdEditor.DefaultExt = "xml";
      this.opdEditor.Filter = "XML Files|*.xml";
      this.opdEditor.Title = "Select the level to add...";
      // 
      // stbEditor
      // 
      this.stbEditor.Location = new System.Drawing.Point( 0, 469 );
      this.stbEditor.Name = "stbEditor";
      this.stbEditor.Panels.AddRange( new System.Windows.Forms.StatusBarPanel[] {
                                                                                  this.stbEditorBlockPicture,
                                                                                  this.stbEditorPoint,
                                                                                  this.stbEditorBlockType,
                                                                                  this.stbEditorHit} );
      this.stbEditor.ShowPanels = true;
      this.stbEditor.Size = new System.Drawing.Size( 768, 22 );
      this.stbEditor.SizingGrip = false;
      this.stbEditor.TabIndex = 4;
      // 
      // stbEditorBlockPicture
      // 
      this.stbEditorBlockPicture.Text = "Block Picture :";
      this.stbEditorBlockPicture.Width = 200;
      // 
      // stbEditorPoint
      // 
      this.stbEditorPoint.Text = "Block Value (Points) :";
      this.stbEditorPoint.Width = 219;
      // 
      // stbEditorBlockType
      // 
      this.stbEditorBlockType.Text = "Block Type :";
      this.stbEditorBlockType.Width = 200;
      // 
      // stbEditorHit
      // 
      this.stbEditorHit.Text = "Number of Hit :";
      this.stbEditorHit.Width = 150;
      // 
      // mnuHelp
      // 
      this.mnuHelp.Index = 1;
      this.mnuHelp.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
                                                                             this.mnuHelpAbout} );
      this.mnuHelp.Text = "&Help";
      // 
      // mnuHelpAbout
      // 
      this.mnuHelpAbout.Index = 0;
      this.mnuHelpAbout.Text = "&About Xceed Grid Arkanoid...";
      this.mnuHelpAbout.Click += new EventHandler( this.mnuHelpAbout_Click );
      // 
      // LevelEditor
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size( 6, 14 );
      this.ClientSize = new System.Drawing.Size( 768, 491 );
      this.Controls.AddRange( new System.Windows.Forms.Control[] {
                                                                   this.stbEditor,
                                                                   this.tlbLevelEditor,
                                                                   this.trvLevelEditor,
                                                                   this.grdEditor} );
      this.Font = new System.Drawing.Font( "Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
      this.MaximizeBox = false;
      this.Menu = this.mnuMain;
      this.Name = "LevelEditor";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Xceed Grid Arkanoid - Level Editor";
      this.Closing += new CancelEventHandler( this.LevelEditor_Closing );
      this.Load += new EventHandler( this.LevelEditor_Load );
      ((System.ComponentModel.ISupportInitialize)(this.grdEditor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.stbEditorBlockPicture)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.stbEditorPoint)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.stbEditorBlockType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.stbEditorHit)).EndInit();
      this.ResumeLayout( false );
    }

    #endregion

    /// <summary>
    /// Hooked to the row template in InitializeGrid rather than to the grid. Only edits outside a
    /// grid rebuild mark the level dirty and refresh the buttons and status bar.
    /// </summary>
    private void grdEditor_CellValueChanged( object sender, System.EventArgs e )
    {
      if( ! m_buildingGrid )
      {
        m_currentLevelChanged = true;

        this.ManageMoveButtons();
        this.ManageRemoveButton();
        this.ManageSaveButton();
        this.UpdateStatusBar();
      }
    }

    private void grdEditor_CurrentCellChanged( object sender, System.EventArgs e )
    {
      this.UpdateStatusBar();
    }

    /// <summary>
    /// ClosingEditor returns false only when the user cancels the save prompt, and that keeps the
    /// form open.
    /// </summary>
    private void LevelEditor_Closing( object sender, System.ComponentModel.CancelEventArgs e )
    {
      e.Cancel = ( ! ( this.ClosingEditor() ) );
    }

    /// <summary>
    /// The BlockRow template must be in place before any level is bound. No node is selected yet,
    /// so the grid stays empty and Save starts disabled.
    /// </summary>
    private void LevelEditor_Load( object sender, System.EventArgs e )
    {
      this.InitializeGrid();
      this.LoadLevelsDefinition();
      this.ManageSaveButton();
    }

    private void mnuBlockCell_Popup( object sender, System.EventArgs e )
    {
      bool tempEnabled = false;

      if( m_blockInfoTemp == null )
      {
        tempEnabled = false;
      }
      else
      {
        tempEnabled = true;
      }

      this.mnuBlockCellPaste.Enabled = tempEnabled;
    }

    /// <summary>
    /// Stores a new BlockInfo built from the current cell's value, rather than the cell's own
    /// object.
    /// </summary>
    private void mnuBlockCellCopy_Click( object sender, System.EventArgs e )
    {
      m_blockInfoTemp = new BlockInfo( ( BlockInfo )this.grdEditor.CurrentCell.Value );
    }

    private void mnuBlockCellEdit_Click( object sender, System.EventArgs e )
    {
      this.grdEditor.CurrentCell.EnterEdit();
    }

    /// <summary>
    /// Each paste gets its own BlockInfo built from the clipboard object, so pasted cells do not
    /// share one instance.
    /// </summary>
    private void mnuBlockCellPaste_Click( object sender, System.EventArgs e )
    {
      if( m_blockInfoTemp != null )
      {
        this.grdEditor.CurrentCell.Value = new BlockInfo( m_blockInfoTemp );
      }
    }

    /// <summary>
    /// Replaces the cell's block with a default-constructed BlockInfo.
    /// </summary>
    private void mnuBlockCellReset_Click( object sender, System.EventArgs e )
    {
      this.grdEditor.CurrentCell.Value = new BlockInfo();
    }

    private void mnuFileExit_Click( object sender, System.EventArgs e )
    {
      this.Close();
    }

    private void mnuFileMoveDown_Click( object sender, System.EventArgs e )
    {
      this.MoveLevelDown();
    }

    private void mnuFileMoveUp_Click( object sender, System.EventArgs e )
    {
      this.MoveLevelUp();
    }

    private void mnuFileNewEmpty_Click( object sender, System.EventArgs e )
    {
      this.AddLevel();
    }

    private void mnuFileNewExisting_Click( object sender, System.EventArgs e )
    {
      this.OpenLevel();
    }

    private void mnuFileRemove_Click( object sender, System.EventArgs e )
    {
      this.RemoveLevel();
    }

    private void mnuFileSave_Click( object sender, System.EventArgs e )
    {
      this.SaveLevel();
    }

    private void mnuHelpAbout_Click( object sender, System.EventArgs e )
    {
      using( AboutBox aboutBox = new AboutBox() )
      {
        aboutBox.ShowDialog( this );
      }
    }

    /// <summary>
    /// Dispatches by the clicked button's position in the collection. Position 0 (Add) has no case;
    /// adding a level goes through the drop-down menu items instead.
    /// </summary>
    private void tlbLevelEditor_ButtonClick( object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e )
    {
      switch( this.tlbLevelEditor.Buttons.IndexOf( e.Button ) )
      {
        case ( int )ToolBarButtons.Remove:
          this.RemoveLevel();
          break;
        case ( int )ToolBarButtons.MoveDown:
          this.MoveLevelDown();
          break;
        case ( int )ToolBarButtons.MoveUp:
          this.MoveLevelUp();
          break;
        case ( int )ToolBarButtons.Save:
          this.SaveLevel();
          break;
      }
    }

    /// <summary>
    /// Loads the selected level from Tag + Text, for example "C:\\Game\\Levels\\" + "Level2.xml".
    /// After a move the grid already shows that level, because the swapped node now carries it, so
    /// loading is skipped.
    /// </summary>
    private void trvLevelEditor_AfterSelect( object sender, System.Windows.Forms.TreeViewEventArgs e )
    {
      if( ! m_movingNode )
      {
        this.LoadLevel( this.trvLevelEditor.SelectedNode.Tag + this.trvLevelEditor.SelectedNode.Text );
      }

      this.ManageMoveButtons();
      this.ManageRemoveButton();
    }

    /// <summary>
    /// Runs while SelectedNode is still the old level, so a Yes saves the old level before the
    /// switch. No node selected means there is nothing to save. Cancel keeps the current selection.
    /// </summary>
    private void trvLevelEditor_BeforeSelect( object sender, System.Windows.Forms.TreeViewCancelEventArgs e )
    {
      if( ( ! m_movingNode ) && ( this.trvLevelEditor.SelectedNode != null ) && ( m_currentLevelChanged ) )
      {
        DialogResult dialogResult = MessageBox.Show(
          this,
          "The level layout has changed. Do you wish to save those changes?",
          "Confirm",
          MessageBoxButtons.YesNoCancel,
          MessageBoxIcon.Question );

        switch( dialogResult )
        {
          case ( DialogResult.No ):
            return;
          case ( DialogResult.Yes ):
            this.SaveLevel();
            return;
          case ( DialogResult.Cancel ):
            e.Cancel = true;
            return;
        }
      }
    }

    private void trvLevelEditor_MouseMove( object sender, System.Windows.Forms.MouseEventArgs e )
    {
      this.SetToolTip( e.X, e.Y );
    }

    /// <summary>
    /// Copies the empty level template to the chosen file, replacing any existing file. It then
    /// selects either the matching existing node or a new one, and that selection causes
    /// AfterSelect to load the file into the grid.
    /// </summary>
    private void AddLevel()
    {
      this.svdEditor.InitialDirectory = System.IO.Path.Combine( System.Windows.Forms.Application.StartupPath, "Levels" );

      if ( this.svdEditor.ShowDialog( this ) == DialogResult.OK )
      {
        FileInfo fileInfo = new System.IO.FileInfo( svdEditor.FileName );
        this.CreateNewLevel ( fileInfo.DirectoryName + "\\", fileInfo.Name );

        System.Windows.Forms.TreeNode levelNode = this.LevelExists( fileInfo.DirectoryName + "\\", fileInfo.Name );

        if( levelNode == null )
        {
          System.Windows.Forms.TreeNode node = this.trvLevelEditor.Nodes.Add( fileInfo.Name );
          node.Tag = fileInfo.DirectoryName + "\\" ;
          this.trvLevelEditor.SelectedNode = node;
        }
        else
        {
          this.trvLevelEditor.SelectedNode = levelNode ;
        }
      }
    }

    /// <summary>
    /// Returns true to allow the close. The level definition is written whatever the answer to the
    /// prompt, including Cancel, so the current tree order is stored each time a close is
    /// attempted.
    /// </summary>
    private bool ClosingEditor()
    {
      bool cancelClose = true;

      if( ( this.trvLevelEditor.SelectedNode != null ) && ( m_currentLevelChanged ) )
      {
        DialogResult dialogResult = MessageBox.Show(
          this,
          "The level layout has changed. Do you wish to save those changes?",
          "Confirm",
          MessageBoxButtons.YesNoCancel,
          MessageBoxIcon.Question );

        switch( dialogResult )
        {
          case ( DialogResult.No ):
            break;
          case ( DialogResult.Yes ):
            this.SaveLevel();
            break;
          case ( DialogResult.Cancel ):
            cancelClose = false;
            break;
        }
      }

      this.SaveLevelDefinition();

      return cancelClose;
    }

    /// <summary>
    /// Compares the two lists element by element, so order matters. [A, B] against [B, A] returns
    /// false, as does any difference in length, file name or path.
    /// </summary>
    private bool CompareLevelsDefinition( LevelsDefinition[] sibbling1, LevelsDefinition[] sibbling2 )
    {
      if( sibbling1.Length != sibbling2.Length )
      {
        return false;
      }

      for( int i = 0; i < sibbling1.Length; i++)
      {
        if( sibbling1[ i ].LevelFileName != sibbling2[ i ].LevelFileName )
        {
          return false;
        }

        if( sibbling1[ i ].LevelFilePath != sibbling2[ i ].LevelFilePath )
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Reads the empty level embedded in the assembly and writes its text to filePath + fileName,
    /// creating or overwriting that file.
    /// </summary>
    private void CreateNewLevel( string filePath, string fileName )
    {
      string levelName = "Xceed.Grid.Samples.Resources.Levels.LevelEmpty.xml";

      StreamReader reader = new StreamReader( typeof( Arkanoid ).Assembly.GetManifestResourceStream( levelName ) );
      string levelContent = reader.ReadToEnd();

      StreamWriter writer = new StreamWriter( filePath + fileName );
      writer.Write( levelContent );
      reader.Close();
      writer.Close();
    }

    /// <summary>
    /// Each row is a BlockRow that carries the block cell context menu. Rows can be current and
    /// selected so the menu and status bar have a current cell to act on. The row selector is
    /// hidden so only block columns are shown.
    /// </summary>
    private void InitializeGrid()
    {
      this.grdEditor.DataRowTemplate = new BlockRow( true, null, null, mnuBlockCell );
      this.grdEditor.DataRowTemplate.CanBeCurrent = true;
      this.grdEditor.DataRowTemplate.CanBeSelected = true;
      this.grdEditor.DataRowTemplate.CellValueChanged += new EventHandler( grdEditor_CellValueChanged );
      this.grdEditor.RowSelectorPane.Visible = false;
    }

    /// <summary>
    /// Linear scan of the top-level nodes with exact, case-sensitive string comparison of the
    /// directory and the file name. Returns null when nothing matches.
    /// </summary>
    private System.Windows.Forms.TreeNode LevelExists( string filePath, string fileName )
    {
      System.Windows.Forms.TreeNode node = null;

      foreach( System.Windows.Forms.TreeNode levelNode in this.trvLevelEditor.Nodes )
      {
        if( ( levelNode.Tag.ToString() == filePath ) && ( levelNode.Text == fileName ) )
        {
          node = levelNode;
          break;
        }
      }

      return node;
    }

    /// <summary>
    /// Binds an empty level to the grid the same way as the path overload, leaving it not dirty.
    /// </summary>
    private void LoadLevel()
    {
      LevelData levelData = LevelData.LoadEmptyLevel();

      m_buildingGrid = true;
      this.grdEditor.DataSource = levelData.Lines;
      m_buildingGrid = false;

      this.ResizeBlockCell();
      this.SetCellEditor();

      m_currentLevelChanged = false;

      this.ManageSaveButton();
    }

    /// <summary>
    /// The data source is swapped inside the m_buildingGrid guard. Column widths and editors are
    /// then reapplied, because rebinding creates the grid's columns again.
    /// </summary>
    private void LoadLevel( string levelPath )
    {
      LevelData levelData = LevelData.LoadLevel( levelPath );

      m_buildingGrid = true;
      this.grdEditor.DataSource = levelData.Lines;
      m_buildingGrid = false;

      this.ResizeBlockCell();
      this.SetCellEditor();

      m_currentLevelChanged = false;

      this.ManageSaveButton();
    }

    /// <summary>
    /// Adds one tree node per definition, in definition order. That order is what
    /// SaveLevelDefinition later compares against.
    /// </summary>
    private void LoadLevelsDefinition()
    {
      m_levelsManager = LevelsManager.LoadLevelsDefinition();

      for( int counter = 0; counter < m_levelsManager.levelsDefinition.Length; counter++)
      {
        System.Windows.Forms.TreeNode node = this.trvLevelEditor.Nodes.Add( m_levelsManager.levelsDefinition[ counter ].LevelFileName );
        node.Tag = m_levelsManager.levelsDefinition[ counter ].LevelFilePath;
      }
    }

    /// <summary>
    /// Enabled whenever a node is selected, even at the first or last position; the move methods
    /// simply return when there is no neighbour.
    /// </summary>
    private void ManageMoveButtons()
    {
      bool isEnabled = ! ( this.trvLevelEditor.SelectedNode == null );

      this.tlbLevelEditor.Buttons[ ( int )ToolBarButtons.MoveDown ].Enabled = isEnabled;
      this.tlbLevelEditor.Buttons[ ( int )ToolBarButtons.MoveUp ].Enabled = isEnabled;

      this.mnuFileMoveDown.Enabled = isEnabled;
      this.mnuFileMoveUp.Enabled = isEnabled;
    }

    private void ManageRemoveButton()
    {
      bool isEnabled = ! ( this.trvLevelEditor.SelectedNode == null );

      this.tlbLevelEditor.Buttons[ ( int )ToolBarButtons.Remove ].Enabled = isEnabled;
      this.mnuFileRemove.Enabled = isEnabled;
    }

    /// <summary>
    /// Save is enabled exactly when the current level has unsaved edits.
    /// </summary>
    private void ManageSaveButton()
    {
      bool isEnabled = m_currentLevelChanged;

      this.tlbLevelEditor.Buttons[ ( int )ToolBarButtons.Save ].Enabled = isEnabled;
      this.mnuFileSave.Enabled = isEnabled;
    }

    /// <summary>
    /// Swaps Text and Tag between the selected node and the next node instead of moving nodes; the
    /// clone only holds the old values. Reselecting inside the m_movingNode guard keeps the same
    /// level selected without a prompt or reload. For example, [A, B, C] with A selected becomes
    /// [B, A, C] with A selected.
    /// </summary>
    private void MoveLevelDown()
    {
      System.Windows.Forms.TreeNode currentNode = this.trvLevelEditor.SelectedNode;
      if( currentNode == null )
        return;
      System.Windows.Forms.TreeNode nextNode = currentNode.NextNode;
      System.Windows.Forms.TreeNode tempNode = ( System.Windows.Forms.TreeNode )currentNode.Clone();

      if( nextNode == null )
        return;

      tempNode.Text = currentNode.Text;
      tempNode.Tag = currentNode.Tag;
      
      currentNode.Text = nextNode.Text;
      currentNode.Tag = nextNode.Tag;

      nextNode.Text = tempNode.Text;
      nextNode.Tag = tempNode.Tag;

      m_movingNode = true;
      this.trvLevelEditor.SelectedNode = nextNode;
      m_movingNode = false;
    }

    /// <summary>
    /// Mirror of MoveLevelDown using the previous node. For example, [A, B, C] with C selected
    /// becomes [A, C, B] with C still selected.
    /// </summary>
    private void MoveLevelUp()
    {
      System.Windows.Forms.TreeNode currentNode = this.trvLevelEditor.SelectedNode;
      if( currentNode == null )
        return;
      System.Windows.Forms.TreeNode prevNode = currentNode.PrevNode;
      System.Windows.Forms.TreeNode tempNode = ( System.Windows.Forms.TreeNode )currentNode.Clone();

      if( prevNode == null )
        return;

      tempNode.Text = currentNode.Text;
      tempNode.Tag = currentNode.Tag;

      currentNode.Text = prevNode.Text;
      currentNode.Tag = prevNode.Tag;

      prevNode.Text = tempNode.Text;
      prevNode.Tag = tempNode.Tag;
      
      m_movingNode = true;
      this.trvLevelEditor.SelectedNode = prevNode;
      m_movingNode = false;
    }

    /// <summary>
    /// Only adds the chosen file to the tree and selects it, which loads it; no file is copied. A
    /// file already listed produces a message instead of a duplicate node.
    /// </summary>
    private void OpenLevel()
    {
      this.opdEditor.InitialDirectory = System.IO.Path.Combine( System.Windows.Forms.Application.StartupPath, "Levels" );

      if ( this.opdEditor.ShowDialog( this ) == DialogResult.OK )
      {
        FileInfo fileInfo = new System.IO.FileInfo( opdEditor.FileName );

        System.Windows.Forms.TreeNode levelNode = this.LevelExists( fileInfo.DirectoryName + "\\", fileInfo.Name );

        if( levelNode == null )
        {
          System.Windows.Forms.TreeNode node = this.trvLevelEditor.Nodes.Add( fileInfo.Name );
          node.Tag = fileInfo.DirectoryName + "\\" ;
          this.trvLevelEditor.SelectedNode = node;
        }
        else
        {
          MessageBox.Show(
            this,
            "This level is already present in the level definition.",
            "Information",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information );
        }
      }
    }

    /// <summary>
    /// After confirmation, deletes the level file from disk and removes its node. The stored
    /// definition is updated only when the editor closes.
    /// </summary>
    private void RemoveLevel()
    {
      System.Windows.Forms.TreeNode currentNode = this.trvLevelEditor.SelectedNode;
      if( currentNode == null )
        return;

      DialogResult dialogResult = MessageBox.Show(
        this,
        "Are you sure you want to remove the selected level?",
        "Confirm",
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Question );

      if ( dialogResult == DialogResult.Yes )
      {
        FileInfo fileInfo = new System.IO.FileInfo( currentNode.Tag + "\\" + currentNode.Text );
        fileInfo.Delete();
        this.trvLevelEditor.Nodes.Remove( currentNode );
      }
    }

    /// <summary>
    /// Any exception thrown while setting sizes is ignored.
    /// </summary>
    private void ResizeBlockCell()
    {
      try
      {
        foreach( Column column in this.grdEditor.Columns )
        {
          column.Width = BLOCK_WIDTH;
        }

        foreach( Row row in this.grdEditor.DataRows )
        {
          row.Height = BLOCK_HEIGHT;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Requires a selected node. The existing level is reloaded through the manager so its other
    /// data is kept; only Lines is replaced with the grid's bound BlockInfo[][] before writing back
    /// to the same path.
    /// </summary>
    private void SaveLevel()
    {
      string path = this.trvLevelEditor.SelectedNode.Tag + this.trvLevelEditor.SelectedNode.Text;

      LevelData levelData = m_levelsManager.LoadLevel( path );
      levelData.Lines = ( BlockInfo[][] )this.grdEditor.DataSource;
      levelData.SaveLevel( path );

      m_currentLevelChanged = false;
      m_levelsChanged = true;
      this.ManageSaveButton();
    }

    /// <summary>
    /// Rebuilds the definition from the tree in display order. It writes the definition and sets
    /// m_levelsDefinitionChanged only when CompareLevelsDefinition finds a difference, storing a
    /// clone of the array.
    /// </summary>
    private void SaveLevelDefinition()
    {
      LevelsDefinition[] levelsDefinition = new LevelsDefinition[ trvLevelEditor.Nodes.Count ];

      for( int counter = 0; counter < trvLevelEditor.Nodes.Count; counter++ )
      {
        levelsDefinition[ counter ] = new LevelsDefinition();
        levelsDefinition[ counter ].LevelFileName = trvLevelEditor.Nodes[ counter ].Text;
        levelsDefinition[ counter ].LevelFilePath = trvLevelEditor.Nodes[ counter ].Tag.ToString();
      }

      if( ! this.CompareLevelsDefinition( m_levelsManager.levelsDefinition, levelsDefinition ) )
      {
        m_levelsDefinitionChanged = true;
        m_levelsManager.levelsDefinition = ( LevelsDefinition[] )levelsDefinition.Clone();
        m_levelsManager.SaveLevelsDefinition();
      }
    }

    /// <summary>
    /// A single BlockEditor instance serves as the cell editor for every column.
    /// </summary>
    private void SetCellEditor()
    {
      Xceed.Grid.Editors.CellEditorManager cellEditorManager = ( Xceed.Grid.Editors.CellEditorManager )new BlockEditor();

      foreach( Column column in this.grdEditor.Columns )
      {
        column.CellEditorManager = cellEditorManager;
      }
    }

    /// <summary>
    /// Shows the full path of the node under the mouse, or an empty string when there is none. The
    /// tooltip is set only when the text changes, since this runs on every mouse move.
    /// </summary>
    private void SetToolTip( int X, int Y )
    {
      string levelPath = string.Empty;
      System.Windows.Forms.TreeNode node = null;

      node = this.trvLevelEditor.GetNodeAt( X, Y );

      if( node != null )
      {
        levelPath = node.Tag + node.Text;
      }

      if( this.ttpEditor.GetToolTip( this.trvLevelEditor ) != levelPath )
      {
        this.ttpEditor.SetToolTip( this.trvLevelEditor, levelPath );
      }
    }

    /// <summary>
    /// Fills the four panels from the current cell's BlockInfo. When there is no current BlockCell,
    /// or it holds no BlockInfo, each panel shows "N/A".
    /// </summary>
    private void UpdateStatusBar()
    {
      string tempPicture = string.Empty;
      string tempPoint = string.Empty;
      string tempBlockType = string.Empty;
      string tempNbHit = string.Empty;

      BlockCell cell = this.grdEditor.CurrentCell as BlockCell;

      if ( ( cell != null ) && ( cell.BlockInfo != null ) )
      {
        tempPicture = "Block Picture : " + cell.BlockInfo.BlockPicture.ToString();
        tempPoint = "Point : " + cell.BlockInfo.BlockPointValue.ToString();
        tempBlockType = "Block Type : " + cell.BlockInfo.BlockType.ToString();
        tempNbHit = "Hits to destroy : " + cell.BlockInfo.NbHit.ToString();
      }
      else
      {
        tempPicture = "Block Picture : N/A";
        tempPoint = "Point : N/A";
        tempBlockType = "Block Type : N/A";
        tempNbHit = "Hits to destroy : N/A";
      }

      this.stbEditorBlockPicture.Text = tempPicture;
      this.stbEditorPoint.Text = tempPoint;
      this.stbEditorBlockType.Text = tempBlockType;
      this.stbEditorHit.Text = tempNbHit;
    }
  }
}
