/*
 * Lets the user build a ButtonType (a background image kind plus a foreground image kind) from
 * three linked lists and shows the result on a preview button. The constructor fills an image
 * grid, a background grid, the predefined combo's drop-down grid and the UI style combo. Load
 * sizes the columns and pushes the starting type into the preview. Each selection handler rebuilds
 * the preview's ButtonType. The preview's change event then selects the matching predefined entry,
 * whose handler selects the matching rows in the other two grids. OK stores the preview's type for
 * the ButtonType property, while Cancel keeps the type that was passed in.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Xceed.Editors;
using Xceed.Utils.Collections;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.UI;

namespace Xceed.Editors.Design
{
	/// <summary>
	/// Fixed dialog form; AcceptButton and CancelButton tie the Enter and Escape keys to the OK and
	/// Cancel buttons.
	/// </summary>
	public class ButtonTypeSelector : System.Windows.Forms.Form
	{
		/// <summary>
		/// Background strips of 52 by 16 pixels; image i is labelled by entry i of BackgroundNames.
		/// </summary>
		private System.Windows.Forms.ImageList imageListBackgrounds;
		/// <summary>
		/// Foreground icons of 16 by 16 pixels; image i is labelled by entry i of ImageNames.
		/// </summary>
		private System.Windows.Forms.ImageList imageListImages;
		/// <summary>
		/// Holds the working value: its ButtonType is what OK returns, and its ButtonTypeChanged
		/// event keeps the predefined combo in step.
		/// </summary>
		private Xceed.Editors.WinButton winButtonPreview;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private Xceed.Editors.WinButton winButtonVPin;
		/// <summary>
		/// Predefined samples of 73 by 21 pixels; image i pairs with entry i of both
		/// PredefinedNames and GetButtonTypes.
		/// </summary>
		private System.Windows.Forms.ImageList imageListPredefined;
		private Xceed.Grid.GridControl m_gridImages;
		/// <summary>
		/// Not a separate control but the drop-down grid owned by winComboBoxPredefined, so it
		/// stays null until FillPredefinedGrid runs.
		/// </summary>
		private Xceed.Grid.GridControl m_gridPredefined;
		private Xceed.Grid.GridControl m_gridBackgrounds;
		private Xceed.Editors.WinButton dropDownButton1;
		private Xceed.Editors.WinButton dropDownButton2;
		private Xceed.Editors.WinButton winButtonCancel;
		private Xceed.Editors.WinButton winButtonOk;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.GroupBox groupBox1;
		private Xceed.Editors.WinPanel winPanelImagesGrid;
		private Xceed.Editors.WinPanel winPanelBackgroundImages;
		private System.Windows.Forms.Label label19;
		private Xceed.Editors.WinComboBox winComboUIStyle;
		private Xceed.Editors.WinComboBox winComboBoxPredefined;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Starts as the type passed to the constructor and is replaced by the preview's type only
		/// when OK is clicked.
		/// </summary>
		private ButtonType m_buttonType;

		/// <summary>
		/// The grids must exist before Load, which sizes their columns and selects rows in them.
		/// buttonType must not be null because Load reads both of its parts. The two images are put
		/// only on the preview and are not returned by the dialog.
		/// </summary>
		public ButtonTypeSelector( ButtonType buttonType, Image backgroundImage, Image foregroundImage ) 
		{
			InitializeComponent();
			this.FillImagesGrid();
			this.FillBackgroundsGrid();
			// Runs after the other two fills, and winButtonPreview_ButtonTypeChanged does nothing
			// while m_gridPredefined is still null.
			this.FillPredefinedGrid();
			this.PopulateUIStyleCombo();

			this.m_buttonType = buttonType;

			this.winButtonPreview.Image = foregroundImage;
			this.winButtonPreview.BackgroundImage   = backgroundImage;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the three ImageLists created with it, so they are disposed here.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ButtonTypeSelector));
			this.imageListBackgrounds = new System.Windows.Forms.ImageList(this.components);
			this.imageListImages = new System.Windows.Forms.ImageList(this.components);
			this.winButtonPreview = new Xceed.Editors.WinButton();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.winButtonVPin = new Xceed.Editors.WinButton();
			this.imageListPredefined = new System.Windows.Forms.ImageList(this.components);
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label19 = new System.Windows.Forms.Label();
			this.winComboUIStyle = new Xceed.Editors.WinComboBox();
			this.dropDownButton1 = new Xceed.Editors.WinButton();
			this.winButtonOk = new Xceed.Editors.WinButton();
			this.winButtonCancel = new Xceed.Editors.WinButton();
			this.winPanelImagesGrid = new Xceed.Editors.WinPanel();
			this.winPanelBackgroundImages = new Xceed.Editors.WinPanel();
			this.winComboBoxPredefined = new Xceed.Editors.WinComboBox();
			this.dropDownButton2 = new Xceed.Editors.WinButton();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.winComboUIStyle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboUIStyle.DropDownControl)).BeginInit();
			this.winComboUIStyle.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxPredefined)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxPredefined.DropDownControl)).BeginInit();
			this.winComboBoxPredefined.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageListBackgrounds
			// 
			this.imageListBackgrounds.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListBackgrounds.ImageSize = new System.Drawing.Size(52, 16);
			this.imageListBackgrounds.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBackgrounds.ImageStream")));
			this.imageListBackgrounds.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListImages
			// 
			this.imageListImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListImages.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListImages.ImageStream")));
			this.imageListImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// winButtonPreview
			// 
			this.winButtonPreview.Location = new System.Drawing.Point(16, 24);
			this.winButtonPreview.Name = "winButtonPreview";
			this.winButtonPreview.Size = new System.Drawing.Size(104, 32);
			this.winButtonPreview.TabIndex = 2;
			this.winButtonPreview.TabStop = false;
			this.winButtonPreview.ButtonTypeChanged += new System.EventHandler(this.winButtonPreview_ButtonTypeChanged);
			// 
			// label15
			// 
			this.label15.BackColor = System.Drawing.Color.White;
			this.label15.ForeColor = System.Drawing.Color.Black;
			this.label15.Location = new System.Drawing.Point(104, 352);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(100, 16);
			this.label15.TabIndex = 35;
			this.label15.Text = "Diagonal Pin";
			// 
			// label14
			// 
			this.label14.BackColor = System.Drawing.Color.White;
			this.label14.ForeColor = System.Drawing.Color.Black;
			this.label14.Location = new System.Drawing.Point(104, 328);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(148, 16);
			this.label14.TabIndex = 34;
			this.label14.Text = "Horizontal and Vertical Pins";
			// 
			// label13
			// 
			this.label13.BackColor = System.Drawing.Color.White;
			this.label13.ForeColor = System.Drawing.Color.Black;
			this.label13.Location = new System.Drawing.Point(104, 304);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(100, 16);
			this.label13.TabIndex = 33;
			this.label13.Text = "Collapse Button";
			// 
			// label12
			// 
			this.label12.BackColor = System.Drawing.Color.White;
			this.label12.ForeColor = System.Drawing.Color.Black;
			this.label12.Location = new System.Drawing.Point(104, 280);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(100, 16);
			this.label12.TabIndex = 32;
			this.label12.Text = "Expand Button";
			// 
			// label11
			// 
			this.label11.BackColor = System.Drawing.Color.White;
			this.label11.ForeColor = System.Drawing.Color.Black;
			this.label11.Location = new System.Drawing.Point(104, 248);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(172, 16);
			this.label11.TabIndex = 31;
			this.label11.Text = "Horizontal and Vertical Chevrons";
			// 
			// label10
			// 
			this.label10.BackColor = System.Drawing.Color.White;
			this.label10.ForeColor = System.Drawing.Color.Black;
			this.label10.Location = new System.Drawing.Point(104, 224);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(100, 16);
			this.label10.TabIndex = 30;
			this.label10.Text = "Close Button";
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.Color.White;
			this.label9.ForeColor = System.Drawing.Color.Black;
			this.label9.Location = new System.Drawing.Point(104, 200);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(100, 16);
			this.label9.TabIndex = 29;
			this.label9.Text = "Minimize Button";
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.Color.White;
			this.label8.ForeColor = System.Drawing.Color.Black;
			this.label8.Location = new System.Drawing.Point(104, 176);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 16);
			this.label8.TabIndex = 28;
			this.label8.Text = "Maximize Button";
			// 
			// label7
			// 
			this.label7.BackColor = System.Drawing.Color.White;
			this.label7.ForeColor = System.Drawing.Color.Black;
			this.label7.Location = new System.Drawing.Point(104, 152);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(100, 16);
			this.label7.TabIndex = 27;
			this.label7.Text = "Help Button";
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.Color.White;
			this.label6.ForeColor = System.Drawing.Color.Black;
			this.label6.Location = new System.Drawing.Point(104, 128);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(156, 16);
			this.label6.TabIndex = 26;
			this.label6.Text = "Up and Down Spin Buttons";
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.Color.White;
			this.label5.ForeColor = System.Drawing.Color.Black;
			this.label5.Location = new System.Drawing.Point(104, 104);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(156, 16);
			this.label5.TabIndex = 25;
			this.label5.Text = "Left and Right Spin Buttons";
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.White;
			this.label4.ForeColor = System.Drawing.Color.Black;
			this.label4.Location = new System.Drawing.Point(104, 80);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(156, 16);
			this.label4.TabIndex = 24;
			this.label4.Text = "Up and Down Scroll Buttons";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.White;
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(104, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 16);
			this.label3.TabIndex = 23;
			this.label3.Text = "Left and Right Scroll Buttons";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.White;
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(104, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 22;
			this.label2.Text = "Check Button";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.White;
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(104, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 21;
			this.label1.Text = "Standard button";
			// 
			// winButtonVPin
			// 
			this.winButtonVPin.Location = new System.Drawing.Point(0, 0);
			this.winButtonVPin.Name = "winButtonVPin";
			this.winButtonVPin.TabIndex = 0;
			// 
			// imageListPredefined
			// 
			this.imageListPredefined.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListPredefined.ImageSize = new System.Drawing.Size(73, 21);
			this.imageListPredefined.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPredefined.ImageStream")));
			this.imageListPredefined.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(8, 8);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(192, 16);
			this.label16.TabIndex = 4;
			this.label16.Text = "Predefined button types";
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(8, 56);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(168, 16);
			this.label17.TabIndex = 5;
			this.label17.Text = "Button backgrounds";
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(248, 56);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(136, 16);
			this.label18.TabIndex = 6;
			this.label18.Text = "Button images";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label19);
			this.groupBox1.Controls.Add(this.winComboUIStyle);
			this.groupBox1.Controls.Add(this.winButtonPreview);
			this.groupBox1.Location = new System.Drawing.Point(8, 304);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(296, 64);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Preview";
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(136, 16);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(48, 16);
			this.label19.TabIndex = 11;
			this.label19.Text = "UIStyle";
			// 
			// winComboUIStyle
			// 
			this.winComboUIStyle.Controls.Add(this.winComboUIStyle.TextBoxArea);
			this.winComboUIStyle.Controls.Add(this.dropDownButton1);
			this.winComboUIStyle.DropDownButton = this.dropDownButton1;
			this.winComboUIStyle.AllowFreeText = false;
			// 
			// winComboUIStyle.DropDownControl
			// 
			this.winComboUIStyle.DropDownControl.TabIndex = 0;
			this.winComboUIStyle.Location = new System.Drawing.Point(136, 32);
			this.winComboUIStyle.Name = "winComboUIStyle";
			this.winComboUIStyle.SideButtons.Add(this.dropDownButton1);
			this.winComboUIStyle.Size = new System.Drawing.Size(144, 20);
			this.winComboUIStyle.TabIndex = 10;
			this.winComboUIStyle.TabStop = false;
			this.winComboUIStyle.TextBoxArea.Name = "";
			this.winComboUIStyle.TextBoxArea.TabIndex = 0;
			this.winComboUIStyle.TextBoxArea.TabStop = false;
			this.winComboUIStyle.SelectedItemChanged += new System.EventHandler(this.winComboUIStyle_SelectedItemChanged);
			// 
			// dropDownButton1
			// 
			this.dropDownButton1.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.Combo, Xceed.Editors.ButtonImageType.ScrollDown);
			this.dropDownButton1.CanSelect = false;
			this.dropDownButton1.CausesValidation = false;
			this.dropDownButton1.Dock = System.Windows.Forms.DockStyle.Right;
			this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dropDownButton1.Location = new System.Drawing.Point(122, 0);
			this.dropDownButton1.Name = "dropDownButton1";
			this.dropDownButton1.Size = new System.Drawing.Size(18, 16);
			this.dropDownButton1.TabIndex = 1;
			this.dropDownButton1.TabStop = false;
			// 
			// winButtonOk
			// 
			this.winButtonOk.Location = new System.Drawing.Point(360, 320);
			this.winButtonOk.Name = "winButtonOk";
			this.winButtonOk.TabIndex = 3;
			this.winButtonOk.Text = "OK";
			this.winButtonOk.Click += new System.EventHandler(this.winButtonOk_Click);
			// 
			// winButtonCancel
			// 
			this.winButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.winButtonCancel.Location = new System.Drawing.Point(360, 344);
			this.winButtonCancel.Name = "winButtonCancel";
			this.winButtonCancel.TabIndex = 4;
			this.winButtonCancel.Text = "Cancel";
			this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
			// 
			// winPanelImagesGrid
			// 
			this.winPanelImagesGrid.Location = new System.Drawing.Point(248, 72);
			this.winPanelImagesGrid.Name = "winPanelImagesGrid";
			this.winPanelImagesGrid.Size = new System.Drawing.Size(184, 216);
			this.winPanelImagesGrid.TabIndex = 2;
			// 
			// winPanelBackgroundImages
			// 
			this.winPanelBackgroundImages.Location = new System.Drawing.Point(8, 72);
			this.winPanelBackgroundImages.Name = "winPanelBackgroundImages";
			this.winPanelBackgroundImages.Size = new System.Drawing.Size(232, 216);
			this.winPanelBackgroundImages.TabIndex = 1;
			// 
			// winComboBoxPredefined
			// 
			this.winComboBoxPredefined.Controls.Add(this.winComboBoxPredefined.TextBoxArea);
			this.winComboBoxPredefined.Controls.Add(this.dropDownButton2);
			this.winComboBoxPredefined.DropDownButton = this.dropDownButton2;
			this.winComboBoxPredefined.AllowFreeText = false;
			// 
			// winComboBoxPredefined.DropDownControl
			// 
			this.winComboBoxPredefined.DropDownControl.TabIndex = 0;
			this.winComboBoxPredefined.Location = new System.Drawing.Point(8, 24);
			this.winComboBoxPredefined.Name = "winComboBoxPredefined";
			this.winComboBoxPredefined.SideButtons.Add(this.dropDownButton2);
			this.winComboBoxPredefined.Size = new System.Drawing.Size(232, 20);
			this.winComboBoxPredefined.TabIndex = 8;
			this.winComboBoxPredefined.TextBoxArea.Name = "";
			this.winComboBoxPredefined.TextBoxArea.TabIndex = 0;
			// 
			// dropDownButton2
			// 
			this.dropDownButton2.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.dropDownButton2.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.Combo, Xceed.Editors.ButtonImageType.ScrollDown);
			this.dropDownButton2.CanSelect = false;
			this.dropDownButton2.CausesValidation = false;
			this.dropDownButton2.Dock = System.Windows.Forms.DockStyle.Right;
			this.dropDownButton2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dropDownButton2.Location = new System.Drawing.Point(186, 0);
			this.dropDownButton2.Name = "dropDownButton2";
			this.dropDownButton2.Size = new System.Drawing.Size(18, 16);
			this.dropDownButton2.TabIndex = 1;
			// 
			// ButtonTypeSelector
			// 
			this.AcceptButton = this.winButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.winButtonCancel;
			this.ClientSize = new System.Drawing.Size(442, 376);
			this.Controls.Add(this.winComboBoxPredefined);
			this.Controls.Add(this.winPanelBackgroundImages);
			this.Controls.Add(this.winPanelImagesGrid);
			this.Controls.Add(this.winButtonCancel);
			this.Controls.Add(this.winButtonOk);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label18);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.label16);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ButtonTypeSelector";
			this.ShowInTaskbar = false;
			this.Text = "ButtonType Editor";
			this.Load += new System.EventHandler(this.ButtonTypeSelector_Load);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.winComboUIStyle.DropDownControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboUIStyle)).EndInit();
			this.winComboUIStyle.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxPredefined.DropDownControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxPredefined)).EndInit();
			this.winComboBoxPredefined.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[System.STAThread]
		private static void Main() 
		{
		}

		private void FillImagesGrid()
		{
			// Built in code and hosted in a panel; the splitter and row selector pane are required
			// by the constructor and are then hidden.
			m_gridImages = new GridControl( typeof( ButtonTypeSelector ), new RowSelectorPane(), new FixedColumnSplitter() );

			m_gridImages.FixedColumnSplitter.Visible = false;
			m_gridImages.RowSelectorPane.Visible = false;
			m_gridImages.Dock = System.Windows.Forms.DockStyle.Fill;

			// A single selectable row with no cell navigation means that SelectedRows[0] in
			// Images_RowChanged is the user's only pick.
			m_gridImages.AllowCellNavigation = false;
			m_gridImages.SelectionMode       = System.Windows.Forms.SelectionMode.One;

			m_gridImages.GridLineColor = Color.Transparent;

			m_gridImages.TabIndex = 2;

			Column imageColumn = new Column( "Image", typeof( System.Drawing.Image ) );
			Column descriptionColumn = new Column( "Description", typeof( string ) );

			m_gridImages.Columns.Add( imageColumn );
			m_gridImages.Columns.Add( descriptionColumn );

			// Sorting changes the display order away from the image list order, so the rows are
			// later matched by their text and never by their index.
			m_gridImages.SortedColumns.Add( "Description", true );

			m_gridImages.DataRowTemplate.Cells[ "Image" ].CanBeCurrent = false;

			// add row to grid
			ArrayList imagesNames = ImageNames();

			// Names are read by the same index, so ImageNames needs at least as many entries as
			// there are images, in the same order; a shorter list makes the ArrayList indexer
			// throw.
			for( int i = 0; i < this.imageListImages.Images.Count; i++ )
			{
				Image img = this.imageListImages.Images[i];

				DataRow dr = m_gridImages.DataRows.AddNew();
				dr.Cells[ "Image" ].Value = img;
				// With its spaces removed, this text is also the enum name: "Scroll Down" becomes
				// ScrollDown in Images_RowChanged.
				dr.Cells[ "Description" ].Value = imagesNames[ i ].ToString();
				dr.EndEdit();
			}

			//User Image

			DataRow dataRow = m_gridImages.DataRows.AddNew();
			// A null image marks the user row. The selection handlers map it to
			// ButtonImageType.User.
			dataRow.Cells[ "Image" ].Value = null;
			dataRow.Cells[ "Description" ].Value = "User (Image property)";
			dataRow.EndEdit();

			this.winPanelImagesGrid.Controls.Add( m_gridImages );

			// The handler is attached only after all rows exist, so filling the grid does not
			// reach it.
			m_gridImages.SelectedRowsChanged += new EventHandler(Images_RowChanged);	
		}

		private void FillPredefinedGrid()
		{
			// Reuses the combo's own drop-down grid; columns are declared through the combo's
			// Columns as ColumnInfo.
			m_gridPredefined = winComboBoxPredefined.DropDownControl;

			m_gridPredefined.RowSelectorPane.Visible = false;
			m_gridPredefined.Dock = System.Windows.Forms.DockStyle.Fill;
			
			m_gridPredefined.AllowCellNavigation = false;
			m_gridPredefined.SelectionMode       = System.Windows.Forms.SelectionMode.One;

			m_gridPredefined.GridLineColor = Color.Transparent;
			m_gridPredefined.TabIndex = 0;

			ColumnInfo colImage = new ColumnInfo( "Image", typeof( System.Drawing.Image ) );
			ColumnInfo colDescription = new ColumnInfo( "Description", typeof( string ) );
			ColumnInfo colButtonType = new ColumnInfo( "ButtonType", typeof( ButtonType ) );

			winComboBoxPredefined.Columns.Add( colImage );
			winComboBoxPredefined.Columns.Add( colDescription );
			winComboBoxPredefined.Columns.Add( colButtonType );

			// The hidden column carries the value that Predefined_RowChanged reads and
			// winButtonPreview_ButtonTypeChanged compares.
			winComboBoxPredefined.DropDownControl.Columns[ "ButtonType" ].Visible = false;
		
			// The text area shows only the Description, and with free text off, only listed rows
			// can be chosen.
			winComboBoxPredefined.DisplayFormat = "%Description%";
			winComboBoxPredefined.AllowFreeText = false;
			m_gridPredefined.DataRowTemplate.Cells[ "Image" ].CanBeCurrent = false;
		
			// add row to grid
			ArrayList predefinedNames =PredefinedNames();
			ArrayList buttontypes = GetButtonTypes();

			// Three parallel lists are read by index: images, names and button types.
			for( int i = 0; i < this.imageListPredefined.Images.Count; i++ )
			{
				Image img = this.imageListPredefined.Images[i];

				DataRow dr = m_gridPredefined.DataRows.AddNew();
				dr.Cells[ "Image" ].Value = img;
				dr.Cells[ "Description" ].Value = predefinedNames[ i ].ToString();
				dr.Cells[ "ButtonType" ].Value = buttontypes[ i ];
				dr.EndEdit();	
			}

			//User
			DataRow dataRow = m_gridPredefined.DataRows.AddNew();
			dataRow.Cells[ "Image" ].Value = null;
			dataRow.Cells[ "Description" ].Value = "(Custom)";
			// A null type marks "(Custom)": Predefined_RowChanged ignores it, and it is where the
			// preview's change handler can fall back.
			dataRow.Cells[ "ButtonType" ].Value = null;
			dataRow.EndEdit();	

			this.m_gridPredefined.SortedColumns.Add( "Description", true );

			this.winComboBoxPredefined.SelectedItemChanged += new EventHandler(Predefined_RowChanged);

		}

		/// <summary>
		/// Same layout as the image grid, but the descriptions are used as enum names with no
		/// spaces removed.
		/// </summary>
		private void FillBackgroundsGrid()
		{
			m_gridBackgrounds = new GridControl( typeof( ButtonTypeSelector ), new RowSelectorPane(), new FixedColumnSplitter() );

			m_gridBackgrounds.FixedColumnSplitter.Visible = false;
			m_gridBackgrounds.RowSelectorPane.Visible = false;
			m_gridBackgrounds.Dock = System.Windows.Forms.DockStyle.Fill;
			
			m_gridBackgrounds.AllowCellNavigation = false;
			m_gridBackgrounds.SelectionMode       = System.Windows.Forms.SelectionMode.One;

			m_gridBackgrounds.GridLineColor = Color.Transparent;

			m_gridBackgrounds.TabIndex = 1;

			Column imageColumn = new Column( "Image", typeof( System.Drawing.Image ) );
			Column descriptionColumn = new Column( "Description", typeof( string ) );

			m_gridBackgrounds.Columns.Add( imageColumn );
			m_gridBackgrounds.Columns.Add( descriptionColumn );

			m_gridBackgrounds.SortedColumns.Add( "Description", true );

			m_gridBackgrounds.DataRowTemplate.Cells[ "Image" ].CanBeCurrent = false;

			// add row to grid
			ArrayList backgroundimagesNames = BackgroundNames();

			for( int i = 0; i < this.imageListBackgrounds.Images.Count; i++ )
			{
				Image img = this.imageListBackgrounds.Images[i];

				DataRow dr = m_gridBackgrounds.DataRows.AddNew();
				dr.Cells[ "Image" ].Value = img;
				// For example, "SpinUp" is parsed as ButtonBackgroundImageType.SpinUp in
				// Background_RowChanged.
				dr.Cells[ "Description" ].Value = backgroundimagesNames[ i ].ToString();
				dr.EndEdit();
			}

			//User Image
			
			DataRow dataRow = m_gridBackgrounds.DataRows.AddNew();
			dataRow.Cells[ "Image" ].Value = null;
			dataRow.Cells[ "Description" ].Value = "User" + System.Environment.NewLine + "(BackgroundImage property)";
			// The user row's text spans two lines, so the row grows to fit it; GrowOnly never
			// shrinks it below its default height.
			dataRow.Height = dataRow.Cells[ "Description" ].GetFittedHeight( AutoHeightMode.GrowOnly );
			dataRow.EndEdit();	

			this.winPanelBackgroundImages.Controls.Add( m_gridBackgrounds );

			m_gridBackgrounds.SelectedRowsChanged += new EventHandler(Background_RowChanged);	
		}

		/// <summary>
		/// Applies a predefined pick to the preview, then selects the matching background and image
		/// rows so that all three lists agree.
		/// </summary>
		private void Predefined_RowChanged(object sender, System.EventArgs e)
		{
			if( ((WinComboBox)sender).DropDownControl.SelectedRows.Count > 0 )
			{	
				DataRow row = ((WinComboBox)sender).DropDownControl.SelectedRows[ 0 ] as DataRow;

				// Both as casts yield null for a non-DataRow or the "(Custom)" row, and the method
				// then changes nothing.
				ButtonType type = row != null ? row.Cells[ "ButtonType" ].Value as ButtonType : null;

				if( type != null )
				{
					// A new instance is built from the row's two parts, so the preview does not
					// share the object stored in the row.
					this.winButtonPreview.ButtonType = new ButtonType( type.BackgroundImageType, type.ImageType );

					foreach( Xceed.Grid.DataRow dataRow in m_gridBackgrounds.DataRows )
					{
						// A row matches when its text equals the enum name, or when it is the
						// null-image row and the type is User. "Help Button" holds (Help, Help)
						// and selects the "Help" background.
						if( (string)dataRow.Cells[ "Description" ].Value == type.BackgroundImageType.ToString()
							|| ( dataRow.Cells[ "Image" ].Value == null
							     && type.BackgroundImageType == ButtonBackgroundImageType.User ) )
						{
							// Skips reselection when the row is already current, which avoids a
							// needless chain of selection events.
							if( this.m_gridBackgrounds.CurrentRow != dataRow )
							{
								this.m_gridBackgrounds.CurrentRow = dataRow;
								this.m_gridBackgrounds.SelectedRows.Clear();
								this.m_gridBackgrounds.SelectedRows.Add( dataRow );
								dataRow.BringIntoView();
							}

							// Stops at the first match, so at most one row is selected.
							break;
						}
					}

					foreach( Xceed.Grid.DataRow dataRow in m_gridImages.DataRows )
					{
						// Matching relies on the description minus spaces equalling the enum name.
						// For example, "Horizontal Chevron" matches HorizontalChevron. The
						// null-image user row stands for User.
						if( ((string)dataRow.Cells[ "Description" ].Value).Replace( " ", string.Empty ) == type.ImageType.ToString()
							|| ( dataRow.Cells[ "Image" ].Value == null
							     && type.ImageType == ButtonImageType.User ) )
						{
							if( this.m_gridImages.CurrentRow != dataRow )
							{
								this.m_gridImages.CurrentRow = dataRow;
								this.m_gridImages.SelectedRows.Clear();
								this.m_gridImages.SelectedRows.Add( dataRow );
								dataRow.BringIntoView();
							}

							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces only the image part of the preview's type and keeps its background part.
		/// </summary>
		private void Images_RowChanged(object sender, System.EventArgs e)
		{
			if( ((GridControl)sender).SelectedRows.Count > 0 )
			{
				DataRow row = (DataRow)((GridControl)sender).SelectedRows[ 0 ];
				if( row.Cells[ "Image" ].Value == null )
				{
					this.winButtonPreview.ButtonType = new ButtonType( this.winButtonPreview.ButtonType.BackgroundImageType, ButtonImageType.User );
					return;
				}

				string description = ((string)row.Cells[ "Description" ].Value).Replace( " ", string.Empty );
				// Enum.Parse throws ArgumentException when the description without spaces is not a
				// ButtonImageType member name.
				this.winButtonPreview.ButtonType = new ButtonType( this.winButtonPreview.ButtonType.BackgroundImageType, (ButtonImageType)Enum.Parse( typeof( ButtonImageType ), description ) );	
			}
		}

		/// <summary>
		/// Replaces only the background part of the preview's type and keeps its image part.
		/// </summary>
		private void Background_RowChanged(object sender, System.EventArgs e)
		{
			if( ((GridControl)sender).SelectedRows.Count > 0 )
			{
				DataRow row = (DataRow)((GridControl)sender).SelectedRows[ 0 ];
				if( row.Cells[ "Image" ].Value == null )
				{
					this.winButtonPreview.ButtonType = new ButtonType( ButtonBackgroundImageType.User, this.winButtonPreview.ButtonType.ImageType );
					return;
				}

				this.winButtonPreview.ButtonType = new ButtonType( (ButtonBackgroundImageType)Enum.Parse( typeof( ButtonBackgroundImageType ), (string)row.Cells[ "Description" ].Value ), this.winButtonPreview.ButtonType.ImageType );
			}

		}

		//List of all images in the ImageStream
		private ArrayList ImageNames()
		{
			// The order must follow the images in imageListImages, because FillImagesGrid pairs
			// them by index.
			return new ArrayList() 
			{
				"Horizontal Chevron",
				"Vertical Chevron",
				"Close",
				"Collapse",
				"Help Contents",
				"Copy",
				"Current",
				"Cut",
				"Delete",
				"Diagonal Pin",
				"Exclamation",
				"Edit",
				"Error",
				"Expand",
				"File",
				"Find",
				"Find In Files",
				"Full Screen",
				"Help",
				"Horizontal Pin",
				"Help Index",
				"Insertion",
				"Maximize",
				"Minimize",
				"Minus",
				"New File",
				"Check",
				"Open File",
				"Paste",
				"Preview",
				"Play",
				"Plus",
				"Print",
				"Redo",
				"Restore",
				"Save",
				"Save All",
				"Scroll Right",
				"Scroll Left",
				"Scroll Up",
				"Scroll Down",
				"Search",
				"Spin Right",
				"Spin Left",
				"Spin Up",
				"Spin Down",
				"Undo",
				"Vertical Pin"
			};
		}

		//List of all backgrounds in the ImageStream
		private ArrayList BackgroundNames()
		{
			// The order must follow imageListBackgrounds, and each entry must be a
			// ButtonBackgroundImageType name for Enum.Parse.
			return new ArrayList() 
			{
				"Standard",
				"Combo",
				"Close",
				"Caption",
				"Chevron",
				"Help",
				"SpinUp",
				"SpinDown",
				"SpinLeft",
				"SpinRight",
				"ToolBar"
			};
		}

		//List of all predefined buttons
		private ArrayList PredefinedNames()
		{
			// The order must follow imageListPredefined and GetButtonTypes, which share the same
			// index.
			return new ArrayList() 
			{
				"Standard Button",	
				"Check Button",
				"Close Button",
				"Collapse Button",
				"Diagonal Pin",	
				"Expand Button",
				"Horizontal Chevron",
				"Help Button",
				"Horizontal Pin",
				"Maximize Button",
				"Minimize Button",
				"Scroll Down Button",
				"Scroll Left Button",
				"Scroll Right Button",	
				"Scroll Up Button",	
				"Spin Down Button",	
				"Spin Left Button",
				"Spin Right Button",
				"Spin Up Button",
				"Vertical Chevron",
				"Vertical Pin"
			};
		}

		private ArrayList GetButtonTypes()
		{
			// Entry i is the type for predefined name i. Entry 0, "Standard Button", is (Standard,
			// User), and entry 3, "Collapse Button", is (User, Collapse).
			return new ArrayList() 
			{
				new ButtonType( ButtonBackgroundImageType.Standard, ButtonImageType.User ),
				new ButtonType( ButtonBackgroundImageType.Standard, ButtonImageType.Check ),
				new ButtonType( ButtonBackgroundImageType.Close, ButtonImageType.Close ),
				new ButtonType( ButtonBackgroundImageType.User, ButtonImageType.Collapse ),
				new ButtonType( ButtonBackgroundImageType.Chevron, ButtonImageType.DiagonalPin ),
				new ButtonType( ButtonBackgroundImageType.User, ButtonImageType.Expand ),
				new ButtonType( ButtonBackgroundImageType.Chevron, ButtonImageType.HorizontalChevron ),
				new ButtonType( ButtonBackgroundImageType.Help, ButtonImageType.Help ),
				new ButtonType( ButtonBackgroundImageType.Chevron, ButtonImageType.HorizontalPin ),
				new ButtonType( ButtonBackgroundImageType.Caption, ButtonImageType.Maximize ),
				new ButtonType( ButtonBackgroundImageType.Caption, ButtonImageType.Minimize ),
				new ButtonType( ButtonBackgroundImageType.Combo, ButtonImageType.ScrollDown ),
				new ButtonType( ButtonBackgroundImageType.Combo, ButtonImageType.ScrollLeft ),
				new ButtonType( ButtonBackgroundImageType.Combo, ButtonImageType.ScrollRight ),
				new ButtonType( ButtonBackgroundImageType.Combo, ButtonImageType.ScrollUp ),
				new ButtonType( ButtonBackgroundImageType.SpinDown, ButtonImageType.SpinDown ),
				new ButtonType( ButtonBackgroundImageType.SpinLeft, ButtonImageType.SpinLeft ),
				new ButtonType( ButtonBackgroundImageType.SpinRight, ButtonImageType.SpinRight ),
				new ButtonType( ButtonBackgroundImageType.SpinUp, ButtonImageType.SpinUp ),
				new ButtonType( ButtonBackgroundImageType.Chevron, ButtonImageType.VerticalChevron ),
				new ButtonType( ButtonBackgroundImageType.Chevron, ButtonImageType.VerticalPin )
			};

		}

		private void winButtonCancel_Click(object sender, System.EventArgs e)
		{
			// m_buttonType is left as passed in, so the ButtonType property still returns the
			// caller's value.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void winButtonOk_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			// Stores the preview's current instance before closing.
			m_buttonType      = this.winButtonPreview.ButtonType;
			this.Close();
		}

		/// <summary>
		/// Keeps the predefined combo in step with the preview: it selects the item whose hidden
		/// ButtonType equals the preview's type, or else the last entry in Items.
		/// </summary>
		private void winButtonPreview_ButtonTypeChanged(object sender, System.EventArgs e)
		{
			if( m_gridPredefined != null )
			{
				foreach( ComboBoxItem item in this.winComboBoxPredefined.Items )
				{
					if( this.winButtonPreview.ButtonType.Equals( (ButtonType)item[ "ButtonType" ] ) )
					{
						// Assigns only when the item differs, so an already selected item does not
						// raise SelectedItemChanged again.
						if( ( winComboBoxPredefined.SelectedItem != item ) )
						{
							winComboBoxPredefined.SelectedItem = item;
						}

						return;
					}
				}

				// No item matched, so the last entry in Items is selected instead.
				winComboBoxPredefined.SelectedItem = winComboBoxPredefined.Items[ winComboBoxPredefined.Items.Count - 1 ];
			}
		}

		/// <summary>
		/// Adds every UIStyle except Optimax as a one-column item, makes the drop-down tall enough
		/// for all of them, and selects the first if any exist.
		/// </summary>
		private void PopulateUIStyleCombo()
		{
			foreach( UIStyle uiStyle in Enum.GetValues( typeof( UIStyle ) ) )
			{
				if( uiStyle == UIStyle.Optimax )
					continue;

				this.winComboUIStyle.Items.Add( new object[] { uiStyle } );
			}

			this.winComboUIStyle.MaxDropDownItems = winComboUIStyle.Items.Count;

			// preselect UIStyle
			if( this.winComboUIStyle.Items.Count > 0 )
				this.winComboUIStyle.SelectedIndex = 0;
		}

		private void winComboUIStyle_SelectedItemChanged( object sender, System.EventArgs e )
		{
			// Column 0 of the selected item holds the UIStyle value added in PopulateUIStyleCombo.
			this.winButtonPreview.UIStyle = (UIStyle)this.winComboUIStyle.SelectedItem[ 0 ];
		}

		/// <summary>
		/// Valid after the dialog closes; it equals the preview's type only when OK was clicked.
		/// </summary>
		public ButtonType ButtonType
		{
			get
			{
				return m_buttonType;
			}
		}
		/// <summary>
		/// Runs after the constructor has filled all grids, so the fitted widths are measured
		/// against real rows.
		/// </summary>
		private void ButtonTypeSelector_Load(object sender, System.EventArgs e)
		{
			// The predefined image column gets a fixed 60, while the other columns fit their
			// contents.
			m_gridPredefined.Columns[ "Image" ].Width = 60;
			m_gridPredefined.Columns[ "Description" ].Width = m_gridPredefined.Columns[ "Description" ].GetFittedWidth();
			m_gridBackgrounds.Columns[ "Image" ].Width = m_gridBackgrounds.Columns[ "Image" ].GetFittedWidth();
			m_gridBackgrounds.Columns[ "Description" ].Width = m_gridBackgrounds.Columns[ "Description" ].GetFittedWidth();
			m_gridImages.Columns[ "Image" ].Width = m_gridImages.Columns[ "Image" ].GetFittedWidth();
			m_gridImages.Columns[ "Description" ].Width = m_gridImages.Columns[ "Description" ].GetFittedWidth();

			// Copying the parts into the preview raises ButtonTypeChanged, which selects a
			// matching predefined item when one exists.
			winButtonPreview.ButtonType = new ButtonType( m_buttonType.BackgroundImageType, m_buttonType.ImageType );

			// Repeats the row matching of Predefined_RowChanged from m_buttonType, so both grids
			// show the starting type even when no predefined entry matches it.
			foreach( Xceed.Grid.DataRow dataRow in m_gridBackgrounds.DataRows )
			{
				if( (string)dataRow.Cells[ "Description" ].Value == m_buttonType.BackgroundImageType.ToString()
					|| ( dataRow.Cells[ "Image" ].Value == null
					&& m_buttonType.BackgroundImageType == ButtonBackgroundImageType.User ) )
				{
					if( this.m_gridBackgrounds.CurrentRow != dataRow )
					{
						this.m_gridBackgrounds.CurrentRow = dataRow;
						this.m_gridBackgrounds.SelectedRows.Clear();
						this.m_gridBackgrounds.SelectedRows.Add( dataRow );
						dataRow.BringIntoView();
					}

					break;
				}
			}

			foreach( Xceed.Grid.DataRow dataRow in m_gridImages.DataRows )
			{
				if( ((string)dataRow.Cells[ "Description" ].Value).Replace( " ", string.Empty ) == m_buttonType.ImageType.ToString()
					|| ( dataRow.Cells[ "Image" ].Value == null
					&& m_buttonType.ImageType == ButtonImageType.User ) )
				{
					if( this.m_gridImages.CurrentRow != dataRow )
					{
						this.m_gridImages.CurrentRow = dataRow;
						this.m_gridImages.SelectedRows.Clear();
						this.m_gridImages.SelectedRows.Add( dataRow );
						dataRow.BringIntoView();
					}

					break;
				}
			}
		}
	}
}
