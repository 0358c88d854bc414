/*
 * A design-time dialog that shows a sample grid and lets the user pick a StyleSheet, either from
 * the public static properties of StyleSheet or from an XML file. ShowDialog restores the window
 * bounds from the registry, shows the form modally, saves the bounds again, and on OK returns the
 * StyleSheet of the selected list item. The Load handler builds the preview grid: a descriptive
 * row in each section, a Country group template, a detail grid bound to each state's Cities, and
 * the sample data. Selecting a list item applies its sheet to the main grid and, recursively, to
 * every detail grid. A Paint handler writes each visible row's type name over the rows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml.Serialization;

using Xceed.Grid;
using Xceed.Grid.Collections;

namespace Xceed.Grid.Design
{
	/// <summary>
	/// Provides a user interface for selecting global StyleSheets.
	/// </summary>
	internal class StyleEditor : Form
	{
		/// <summary>
		/// Initializes a new instance of the <b>StyleEditor</b> class.
		/// </summary>
		public StyleEditor()
		{
			// This creates every control field; the Load handler and the event handlers depend on
			// them. m_grid is not created here but by its field initializer, so it already exists
			// when Load adds it to MainPanel.
			InitializeComponent();
		}

		/// <summary>
		/// Show the dialog without a parent window.
		/// </summary>
		/// <returns>The selected StyleSheet.</returns>
		public StyleSheet ShowDialog()
		{
			// With a null owner, the overload calls base.ShowDialog() with no parent, and
			// RestorePosition checks the saved bounds against the primary screen.
			return this.ShowDialog( null );
		}

		/// <summary>
		/// Show the dialog in a specific parent window.
		/// </summary>
		/// <param name="owner">The owner/parent window.</param>
		/// <returns>The selected StyleSheet.</returns>
		public StyleSheet ShowDialog( IWin32Window owner )
		{
			// restore previous size/position
			this.RestorePosition( owner as Control );

			// show dialog
			DialogResult result =
				( owner == null ? base.ShowDialog()
				: base.ShowDialog( owner ) );

			// save last used size/position
			this.SavePosition();

			// return new & selected StyleSheet or null
			if( result == DialogResult.OK )
			{
				// SelectedItem is null when nothing is selected, for example when no predefined
				// sheet could be read and no file was browsed. In that case OK still ends with a
				// null result.
				StyleListItem element = this.StyleListBox.SelectedItem as StyleListItem;
				if( element != null )
					return element.StyleSheet;
			}

			// Null covers Cancel, closing the window, and OK with no selection, so callers must
			// check for it.
			return null;
		}

		/// <summary>
		/// Properly clean up resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The contained components are released only on an explicit Dispose, not when
			// disposing is false.
			if( disposing && ( this.components != null ) )
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Initializes all UI controls and their event handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.StyleSheetPanel = new System.Windows.Forms.Panel();
			this.UIStyleComboBox = new System.Windows.Forms.ComboBox();
			this.UIStyleLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.StyleListBox = new System.Windows.Forms.ListBox();
			this.BrowseBtn = new System.Windows.Forms.Button();
			this.OkBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.MainPanel = new System.Windows.Forms.Panel();
			this.OpenStyleSheetFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.label2 = new System.Windows.Forms.Label();
			this.StyleSheetPanel.SuspendLayout();
			this.MainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// StyleSheetPanel
			// 
			this.StyleSheetPanel.Controls.AddRange( new System.Windows.Forms.Control[] {
																						   this.UIStyleComboBox,
																						   this.UIStyleLabel,
																						   this.label1,
																						   this.StyleListBox,
																						   this.BrowseBtn} );
			this.StyleSheetPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.StyleSheetPanel.Name = "StyleSheetPanel";
			this.StyleSheetPanel.Size = new System.Drawing.Size( 168, 288 );
			this.StyleSheetPanel.TabIndex = 0;
			// 
			// UIStyleComboBox
			// 
			this.UIStyleComboBox.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.UIStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.UIStyleComboBox.Items.AddRange( new object[] {
																  "UIStyle.WindowsClassic",
																  "UIStyle.WindowsXP",
																  "UIStyle.System"} );
			this.UIStyleComboBox.Location = new System.Drawing.Point( 8, 264 );
			this.UIStyleComboBox.Name = "UIStyleComboBox";
			this.UIStyleComboBox.Size = new System.Drawing.Size( 152, 21 );
			this.UIStyleComboBox.TabIndex = 10;
			this.UIStyleComboBox.SelectedIndexChanged += new System.EventHandler( this.UIStyleComboBox_SelectedIndexChanged );
			// 
			// UIStyleLabel
			// 
			this.UIStyleLabel.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.UIStyleLabel.Location = new System.Drawing.Point( 8, 248 );
			this.UIStyleLabel.Name = "UIStyleLabel";
			this.UIStyleLabel.Size = new System.Drawing.Size( 152, 16 );
			this.UIStyleLabel.TabIndex = 9;
			this.UIStyleLabel.Text = "Sample Grid UI Style:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point( 8, 8 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 152, 16 );
			this.label1.TabIndex = 5;
			this.label1.Text = "Available style sheets:";
			// 
			// StyleListBox
			// 
			this.StyleListBox.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left ) ) );
			this.StyleListBox.Location = new System.Drawing.Point( 8, 24 );
			this.StyleListBox.Name = "StyleListBox";
			this.StyleListBox.Size = new System.Drawing.Size( 152, 186 );
			this.StyleListBox.TabIndex = 8;
			this.StyleListBox.SelectedIndexChanged += new System.EventHandler( this.StyleListBox_SelectedIndexChanged );
			// 
			// BrowseBtn
			// 
			this.BrowseBtn.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.BrowseBtn.Location = new System.Drawing.Point( 8, 216 );
			this.BrowseBtn.Name = "BrowseBtn";
			this.BrowseBtn.Size = new System.Drawing.Size( 152, 23 );
			this.BrowseBtn.TabIndex = 7;
			this.BrowseBtn.Text = "Browse XML files...";
			this.BrowseBtn.Click += new System.EventHandler( this.BrowseBtn_Click );
			// 
			// OkBtn
			// 
			this.OkBtn.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkBtn.Location = new System.Drawing.Point( 408, 296 );
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.TabIndex = 6;
			this.OkBtn.Text = "&OK";
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point( 485, 296 );
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 5;
			this.CancelBtn.Text = "&Cancel";
			// 
			// MainPanel
			// 
			this.MainPanel.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.MainPanel.Controls.AddRange( new System.Windows.Forms.Control[] {
																					 this.StyleSheetPanel} );
			this.MainPanel.Name = "MainPanel";
			this.MainPanel.Size = new System.Drawing.Size( 568, 288 );
			this.MainPanel.TabIndex = 7;
			// 
			// OpenStyleSheetFileDialog
			// 
			this.OpenStyleSheetFileDialog.DefaultExt = "XML";
			this.OpenStyleSheetFileDialog.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
			this.OpenStyleSheetFileDialog.Title = "Select XML Style Sheet file to open";
			// 
			// label2
			// 
			this.label2.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.label2.Location = new System.Drawing.Point( 8, 296 );
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size( 392, 24 );
			this.label2.TabIndex = 9;
			this.label2.Text = "Click OK to apply the selected style sheet to your grid and all detailed grids.";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// StyleEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 568, 326 );
			this.Controls.AddRange( new System.Windows.Forms.Control[] {
																		   this.MainPanel,
																		   this.OkBtn,
																		   this.CancelBtn,
																		   this.label2} );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "StyleEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Apply Style Sheet";
			this.Load += new System.EventHandler( this.StyleEditor_Load );
			this.StyleSheetPanel.ResumeLayout( false );
			this.MainPanel.ResumeLayout( false );
			this.ResumeLayout( false );

		}

		/// <summary>
		/// Set up the preview grid with its sample rows and data, and fill the list of style sheets.
		/// </summary>
		private void StyleEditor_Load( object sender, System.EventArgs e )
		{
			// Setting index 0 raises SelectedIndexChanged, so m_grid.UIStyle is set to
			// WindowsClassic before the grid is configured.
			this.UIStyleComboBox.SelectedIndex = 0;

			// set up the main preview and add it to the container
			this.m_grid.Dock = DockStyle.Fill;
			this.m_grid.BorderStyle = BorderStyle.FixedSingle;
			this.m_grid.AllowDrop = true;
			this.m_grid.ReadOnly = true;
			this.MainPanel.Controls.Add( this.m_grid );
			// Docked controls are laid out in reverse z-order. Bringing the Fill-docked grid to
			// the front makes it take the space left after the Left-docked StyleSheetPanel,
			// instead of sitting underneath it.
			this.m_grid.BringToFront();

			this.m_grid.Title = "States";
			// Each TextRow labels a section, so the preview shows which part of the grid a style
			// sheet affects.
			TextRow row1 = new TextRow( "Rows in Fixed Header section" );
			TextRow row2 = new TextRow( "Rows in Grid Header section" );
			TextRow row3 = new TextRow( "Rows in Group Header section" );
			TextRow row4 = new TextRow( "Rows in Group Footer section" );
			TextRow row5 = new TextRow( "Rows in Grid Footer section" );
			TextRow row6 = new TextRow( "Rows in Fixed Footer section" );

			GroupByRow groupByRow = new GroupByRow();
			GroupManagerRow groupManagerRow = new GroupManagerRow();
			// The group template groups data rows by the Country field. With the sample data this
			// gives two groups, USA and Canada, and each group header carries a GroupManagerRow
			// and row3.
			Group gr = new Group();
			gr.GroupBy = "Country";
			ColumnManagerRow columnManagerRow = new ColumnManagerRow();
			DataRow dataRow = new DataRow();

			// set up the row lists using presets and simple TextRows for descriptions
			this.m_grid.FixedHeaderRows.Add( groupByRow );
			this.m_grid.FixedHeaderRows.Add( columnManagerRow );
			// Unlike the other preset rows, which are locals, the insertion row is kept in a
			// field.
			this.m_grid.FixedHeaderRows.Add( this.m_mainInsertionRow );
			this.m_grid.FixedHeaderRows.Add( row1 );

			this.m_grid.HeaderRows.Add( row2 );
			gr.HeaderRows.Add( groupManagerRow );
			gr.HeaderRows.Add( row3 );

			// Data rows are created from this template once DataSource is set below.
			this.m_grid.DataRowTemplate = dataRow;

			gr.FooterRows.Add( row4 );
			this.m_grid.GroupTemplates.Add( gr );

			this.m_grid.FooterRows.Add( row5 );
			this.m_grid.FixedFooterRows.Add( row6 );

			// add detailed grid
			DetailGrid detailGrid = null;

			// Detail set-up is guarded. If any step throws, detailGrid becomes null, and the later
			// column and sort steps for details are skipped.
			try
			{
				detailGrid = new DetailGrid();
				InsertionRow detailInsertion = new InsertionRow();
				TextRow detailRowHeader = new TextRow( "Rows in Detail Header section" );
				TextRow detailRowFooter = new TextRow( "Rows in Detail Footer section" );
				detailGrid.HeaderRows.Add( detailInsertion );
				detailGrid.HeaderRows.Add( detailRowHeader );
				detailGrid.FooterRows.Add( detailRowFooter );
				this.m_grid.DetailGridTemplates.Add( detailGrid );
				// "Cities" matches the SampleData.Cities property, so each state's detail grid
				// lists its SampleDetailedData entries with City, Population and Capital fields.
				detailGrid.DataMember = "Cities";
			}
			catch
			{
				detailGrid = null;
				// The UI style controls are disabled whenever the detail grid could not be built.
				this.UIStyleLabel.Enabled = false;
				this.UIStyleComboBox.Enabled = false;
			}

			// add sample data
			this.m_grid.DataSource = this.m_sampleData;

			// we need a DataRow instance if we want to access DetailGrids property
			if( detailGrid != null )
			{
				// Column settings need a live detail grid rather than the template. This takes the
				// detail grid of the first data row, which exists because m_sampleData holds 15
				// entries.
				detailGrid = this.m_grid.DataRows[ 0 ].DetailGrids[ 0 ];
			}

			// specify Column settings
			this.m_grid.Columns[ "Country" ].Visible = false;
			// These names match SampleData's public properties. Country is hidden because the
			// groups already show it; State, Population and Capital get positions 0 to 2, and Area
			// keeps its default place.
			this.m_grid.Columns[ "State" ].VisibleIndex = 0;
			this.m_grid.Columns[ "State" ].Title = "State/Province";
			this.m_grid.Columns[ "Population" ].VisibleIndex = 1;
			this.m_grid.Columns[ "Capital" ].VisibleIndex = 2;

			// specify Column settings of the DetailGrid
			if( detailGrid != null )
			{
				detailGrid.Columns[ "City" ].VisibleIndex = 0;
				detailGrid.Columns[ "Population" ].VisibleIndex = 1;
				detailGrid.Columns[ "Capital" ].VisibleIndex = 2;
			}

			// sort sample rows using the Population column
			this.m_grid.SortedColumns.Add( "Population", false );
			if( detailGrid != null )
			{
				detailGrid.SortedColumns.Add( "Population", false );
			}

			// register event handler for highlighting special rows
			this.m_grid.Paint += new System.Windows.Forms.PaintEventHandler( this.m_grid_Paint );

			// traverse global and public static properties of the StyleSheet class and create a StyleList item for each
			PropertyInfo[] list = typeof( StyleSheet ).GetProperties( BindingFlags.Static | BindingFlags.Public );
			object[] nothing = new object[] { };
			StyleListItem defaultStyle = null;
			
			foreach( PropertyInfo pi in list )
			{
				try
				{
					// If the getter throws, or its result is not a StyleSheet, the catch shows the
					// message and ends the loop. Entries added before that point stay in the list.
					StyleSheet styleSheet = ( StyleSheet )pi.GetGetMethod().Invoke( null, nothing );
					StyleListItem item = new StyleListItem( pi.Name, styleSheet );
					this.StyleListBox.Items.Add( item );

					// ToString returns the property name, so this picks the entry for the property
					// named Default.
					if( item.ToString() == "Default" )
					{
						defaultStyle = item;
					}
				}
				catch
				{
					MessageBox.Show( this.Parent, "Cannot display predefined style sheets. Your Xceed.Grid.DLL assembly is not located in the Global Assembly Cache.\n\nSince Visual Studio .NET is working with a dynamically loaded Xceed.Grid assembly, the XML Serializer does not have the privileges to create new StyleSheet instances." );
					// Breaking after the first failure shows the message only once.
					break;
				}
			}

			if( defaultStyle != null )
			{
				// Selecting Default raises StyleListBox_SelectedIndexChanged, which applies it to
				// the preview. When there is no Default entry, nothing is selected and the grid
				// keeps its current look.
				this.StyleListBox.SelectedIndex = this.StyleListBox.Items.IndexOf( defaultStyle );
			}
		}

		/// <summary>
		/// Re-paint row indicators.
		/// </summary>
		private void m_grid_Paint( object sender, System.Windows.Forms.PaintEventArgs e )
		{
			// One StringFormat serves every PaintRow call in this pass and is disposed when the
			// handler ends. NoWrap with Far alignment keeps each label on one line, flush against
			// the right edge of its row band.
			using( StringFormat format = new StringFormat( StringFormatFlags.NoWrap ) )
			{
				format.Alignment = StringAlignment.Far;

				// The walk covers fixed headers, headers, groups (through PaintGroup), data rows
				// with their detail grids, footers and fixed footers. Each label is drawn at its
				// own row's bounds, so the order of the walk does not change the output.
				foreach( Row row in this.m_grid.FixedHeaderRows )
				{
					this.PaintRow( row, e, format );
				}

				foreach( Row row in this.m_grid.HeaderRows )
				{
					this.PaintRow( row, e, format );
				}

				foreach( Group group in this.m_grid.Groups )
				{
					this.PaintGroup( group, e, format );
				}

				foreach( DataRow row in this.m_grid.DataRows )
				{
					this.PaintRow( row, e, format );

					// Each data row's detail grids are walked through PaintDetailGrid, which
					// recurses into deeper detail levels.
					foreach( DetailGrid detailGrid in row.DetailGrids )
					{
						this.PaintDetailGrid( detailGrid, e, format );
					}
				}

				foreach( Row row in this.m_grid.FooterRows )
				{
					this.PaintRow( row, e, format );
				}

				foreach( Row row in this.m_grid.FixedFooterRows )
				{
					this.PaintRow( row, e, format );
				}
			}
		}

		/// <summary>
		/// Re-paint row indicators for special rows in a DetailGrid instance.
		/// </summary>
		private void PaintDetailGrid( DetailGrid detailGrid, PaintEventArgs e, StringFormat format )
		{
			foreach( Row row in detailGrid.HeaderRows )
			{
				this.PaintRow( row, e, format );
			}

			foreach( Group group in detailGrid.Groups )
			{
				this.PaintGroup( group, e, format );
			}

			foreach( DataRow row in detailGrid.DataRows )
			{
				this.PaintRow( row, e, format );

				// The recursion ends at detail rows that have no detail grids of their own.
				foreach( DetailGrid childDetailGrid in row.DetailGrids )
				{
					this.PaintDetailGrid( childDetailGrid, e, format );
				}
			}

			foreach( Row row in detailGrid.FooterRows )
			{
				this.PaintRow( row, e, format );
			}
		}

		/// <summary>
		/// Re-paint row indicattors for special rows in a Group instance.
		/// </summary>
		private void PaintGroup( Group group, PaintEventArgs e, StringFormat format )
		{
			foreach( Row row in group.HeaderRows )
			{
				this.PaintRow( row, e, format );
			}

			// Nested groups recurse, so headers and footers at every grouping depth get labels.
			foreach( Group nestedGroup in group.Groups )
			{
				this.PaintGroup( nestedGroup, e, format );
			}

			foreach( Row row in group.FooterRows )
			{
				this.PaintRow( row, e, format );
			}
		}

		/// <summary>
		/// Re-paint row indicator for a specific row.
		/// </summary>
		private void PaintRow( Row row, PaintEventArgs e, StringFormat format )
		{
			// Rows with empty Bounds get no label, so nothing is drawn for them at a default
			// position.
			if( row.Bounds.IsEmpty )
				return;

			// The band starts at x 0 and spans the grid's display width at the row's Y and height.
			// Example: a row at Y 40 with height 18 in a 400-wide display gets the band (0, 40,
			// 400, 18), and "(DataRow)" is right-aligned inside it.
			Rectangle br = new Rectangle(
				0, row.Bounds.Y,
				this.m_grid.DisplayRectangle.Width, row.Height );
			e.Graphics.DrawString(
				"(" + row.GetType().Name + ")",
				this.Font,
				Brushes.RosyBrown, br, format );
		}

		/// <summary>
		/// Apply new UIStyle to grid.
		/// </summary>
		private void UIStyleComboBox_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			try
			{
				// Indexes 0 to 2 follow the order of the combo box items; any other index, such as
				// -1, changes nothing.
				switch( this.UIStyleComboBox.SelectedIndex )
				{
					case 0:
						this.m_grid.UIStyle = Xceed.UI.UIStyle.WindowsClassic;
						break;

					case 1:
						this.m_grid.UIStyle = Xceed.UI.UIStyle.WindowsXP;
						break;

					case 2:
						this.m_grid.UIStyle = Xceed.UI.UIStyle.System;
						break;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Apply selected StyleSheet.
		/// </summary>
		private void StyleListBox_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// SelectedIndex is -1 when the selection is cleared, for example when BrowseBtn_Click
			// removes the selected entry.
			if( this.StyleListBox.SelectedIndex < 0 )
				return;

			// The direct cast assumes the list holds only StyleListItem objects; both places that
			// add items add that type.
			StyleListItem item = ( StyleListItem )this.StyleListBox.Items[ this.StyleListBox.SelectedIndex ];
			this.m_grid.ApplyStyleSheet( item.StyleSheet );
			// ApplyStyleSheet on the main grid is followed by a walk over the detail grids under
			// its data rows.
			this.ApplyStyleSheetToDetails( this.m_grid.DataRows, item.StyleSheet );
		}

		/// <summary>
		/// Apply selected StyleSheet to DetailGrid instances.
		/// </summary>
		private void ApplyStyleSheetToDetails( DataRowList dataRows, StyleSheet styleSheet )
		{
			foreach( object dr in dataRows )
			{
				DataRow row = ( DataRow )dr;
				foreach( DetailGrid grid in row.DetailGrids )
				{
					grid.ApplyStyleSheet( styleSheet );
					// The recursion reaches the detail grids of detail rows, and stops at a level
					// with no detail grids.
					this.ApplyStyleSheetToDetails( grid.DataRows, styleSheet );
				}
			}
		}

		/// <summary>
		/// Load XML file in StyleList.
		/// </summary>
		private void BrowseBtn_Click( object sender, System.EventArgs e )
		{
			// Cancelling the file dialog leaves the list and the preview unchanged.
			if( this.OpenStyleSheetFileDialog.ShowDialog( this ) != DialogResult.OK )
				return;

			try
			{
				// If loading throws, the catch shows a message before anything is removed, so an
				// existing entry for the same name survives the failure.
				StyleSheet styleSheet = StyleSheet.Load( this.OpenStyleSheetFileDialog.FileName );
				StyleListItem item = new StyleListItem(
					"FILE: " + Path.GetFileName( this.OpenStyleSheetFileDialog.FileName ),
					styleSheet );

				// if exist, remove old file item
				int index = this.StyleListBox.FindStringExact( item.ToString() );
				if( index != -1 )
					this.StyleListBox.Items.RemoveAt( index );

				this.StyleListBox.Items.Add( item );
				// Setting SelectedItem raises SelectedIndexChanged, which applies the loaded sheet
				// to the preview at once.
				this.StyleListBox.SelectedItem = item;

			}
			catch
			{
				MessageBox.Show(
					this,
					"Could not load selected XML Style Sheet file.\n\nIf your Xceed.Grid.dll assembly is not located in the Global Assembly Cache, the XML Serializer does not have the privileges to create new StyleSheet instances in design mode." );
			}
		}

		#region Registry Registration

		/// <summary>
		/// Verify if last used position is valid.
		/// </summary>
		private void RestorePosition( Control parentControl )
		{
			// The key is null when no settings were ever saved. The using block closes it whether
			// or not a value is read.
			using( RegistryKey key = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath ) )
			{
				try
				{
					// restore center position (in case there is no previous registry settings)
					this.CenterToScreen();

					// check if last used position in registry is valid
					if( key != null )
					{
						// The value has the form "x,y,width,height" in invariant integers, as
						// written by SavePosition, for example "100,80,576,360".
						string ptString = key.GetValue( RectangleRegistryValueName ) as string;

						if( ptString != null )
						{
							string[] coords = ptString.Split( ',' );

							// A value with any other number of parts is ignored, and the form
							// stays centered. An int.Parse failure throws into the empty catch,
							// which has the same result.
							if( coords.Length == 4 )
							{
								int x = int.Parse( coords[ 0 ], NumberFormatInfo.InvariantInfo );
								int y = int.Parse( coords[ 1 ], NumberFormatInfo.InvariantInfo );
								int width = int.Parse( coords[ 2 ], NumberFormatInfo.InvariantInfo );
								int height = int.Parse( coords[ 3 ], NumberFormatInfo.InvariantInfo );
								this.Bounds = new Rectangle( x, y, width, height );
							}
						}
					}

					// center position if outside working area
					Rectangle workingArea = Rectangle.Empty;

					if( parentControl != null )
					{
						// With a parent, the check uses the working area of the screen that shows
						// the parent.
						workingArea = Screen.GetWorkingArea( parentControl );
					}
					else
					{
						workingArea = Screen.PrimaryScreen.WorkingArea;
					}

					Rectangle checkBounds = this.DesktopBounds;
					// Only width and height are halved, so the test asks whether the top-left
					// quarter of the window lies on the working area. Example: area (0,0,1024,768)
					// and bounds (900,100,400,300) give (900,100,200,150); its right edge 1100
					// exceeds 1024, so the window is recentered.
					checkBounds.Width /= 2;
					checkBounds.Height /= 2;

					if( !workingArea.Contains( checkBounds ) )
					{
						this.CenterToScreen();
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Save current position.
		/// </summary>
		private void SavePosition()
		{
			RegistryKey key = null;

			try
			{
				// The key is opened writable, and CreateSubKey below makes it when it does not
				// exist yet.
				key = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath, true );

				if( key == null )
				{
					key = Registry.CurrentUser.CreateSubKey( GridControlDesigner.RegistryDesignerPath );
				}

				// Bounds is the full window rectangle, the same rectangle RestorePosition assigns
				// back, so saving and restoring match.
				Rectangle clientBounds = this.Bounds;
				string ptString =
					clientBounds.X.ToString( NumberFormatInfo.InvariantInfo ) + ","
					+ clientBounds.Y.ToString( NumberFormatInfo.InvariantInfo ) + ","
					+ clientBounds.Width.ToString( NumberFormatInfo.InvariantInfo ) + ","
					+ clientBounds.Height.ToString( NumberFormatInfo.InvariantInfo );

				// Invariant formatting keeps the separators and digits parseable by
				// RestorePosition under any culture.
				key.SetValue( RectangleRegistryValueName, ptString );
			}
			catch
			{
			}

			// The key is closed whether the write succeeded or the empty catch swallowed an error.
			if( key != null )
			{
				key.Close();
			}
		}

		#endregion Registry Registration

		#region private const string RectangleRegistryValueName = "StyleEditorBounds";

		/// <summary>
		/// RestorePosition and SavePosition both use this value name under the designer's registry
		/// path.
		/// </summary>
		private const string RectangleRegistryValueName = "StyleEditorBounds";

		#endregion private const string RectangleRegistryValueName = "StyleEditorBounds";

		#region private Container components;

		private Container components;

		#endregion private Container components;

		#region private SampleData[] m_sampleData = new SampleData[]{...names of countries, states, capitals, and populations...};

		/// <summary>
		/// These 15 states, 12 USA and 3 Canada, are the preview rows. Each entry lists its cities
		/// for the detail grid, and exactly one city per state is flagged as capital; the
		/// SampleData constructor copies that city into its Capital value.
		/// </summary>
		private SampleData[] m_sampleData = new SampleData[] {
			new SampleData( "USA", "California", 35116033, 411469,
				new SampleDetailedData[] {
				new SampleDetailedData( "Sacramento", 407018, true ),
				new SampleDetailedData( "San Diego", 1223400, false ),
				new SampleDetailedData( "San Jose", 894943, false ),
				new SampleDetailedData( "Los Angeles", 3694820, false ),
				new SampleDetailedData( "San Francisco", 776773, false ) } ),
			new SampleData( "USA", "Texas", 21779893, 692244,
				new SampleDetailedData[] {
				new SampleDetailedData( "Austin", 656562, true ),
				new SampleDetailedData( "Dallas", 1188580, false ),
				new SampleDetailedData( "San Antonio", 1144646, false ),
				new SampleDetailedData( "Houston", 1953631, false ) } ),
			new SampleData( "USA", "New York", 19157532, 139831,
				new SampleDetailedData[] {
				new SampleDetailedData( "Albany", 95658, true ),
				new SampleDetailedData( "New York", 8008278, false ) } ),
			new SampleData( "USA", "Florida", 16713149, 155213,
				new SampleDetailedData[] {
				new SampleDetailedData( "Tallahassee", 133000, true ),
				new SampleDetailedData( "Jacksonville", 735617, false ) } ),
			new SampleData( "USA", "Illinois", 12600620, 150007,
				new SampleDetailedData[] {
				new SampleDetailedData( "Springfield", 111454, true ),
				new SampleDetailedData( "Chicago", 2896016, false ) } ),
			new SampleData( "USA", "Pennsylvania", 12335091, 119290,
				new SampleDetailedData[] {
				new SampleDetailedData( "Harrisburg", 48950, true ),
				new SampleDetailedData( "Philadephia", 1517550, false ) } ),
			new SampleData( "USA", "Ohio", 11421267, 116104,
				new SampleDetailedData[] {
				new SampleDetailedData( "Columbus", 711470, true ),
				new SampleDetailedData( "Cleveland", 478403, false ) } ),
			new SampleData( "USA", "Michigan", 10050446, 250465,
				new SampleDetailedData[] {
				new SampleDetailedData( "Lansing", 119128, true ),
				new SampleDetailedData( "Detroit", 951270, false ) } ),
			new SampleData( "USA", "New Jersey", 8590300, 21277,
				new SampleDetailedData[] {
				new SampleDetailedData( "Trenton", 85403, true ),
				new SampleDetailedData( "Newark", 273546, false ) } ),
			new SampleData( "USA", "Georgia", 8560310, 152750,
				new SampleDetailedData[] {
				new SampleDetailedData( "Atlanta", 416474, true ) } ),
			new SampleData( "USA", "North Carolina", 8320146, 136420,
				new SampleDetailedData[] {
				new SampleDetailedData( "Raleigh", 276093, true ),
				new SampleDetailedData( "Charlotte", 540828, false ) } ),
			new SampleData( "USA", "Virginia", 7293542, 109624,
				new SampleDetailedData[] {
				new SampleDetailedData( "Richmond", 197790, true ),
				new SampleDetailedData( "Virginia Beach", 425257, false ) } ),
			new SampleData( "Canada", "Ontario", 12068300, 1076395,
				new SampleDetailedData[] {
				new SampleDetailedData( "Toronto", 2481494, true ),
				new SampleDetailedData( "Ottawa", 774072, false ),
				new SampleDetailedData( "Hamilton", 490268, false ) } ),
			new SampleData( "Canada", "Quebec", 7455200, 1542056,
				new SampleDetailedData[] {
				new SampleDetailedData( "Quebec City", 169076, true ),
				new SampleDetailedData( "Montreal", 1039534, false ) } ),
			new SampleData( "Canada", "British Columbia", 4141300, 944735,
				new SampleDetailedData[] {
				new SampleDetailedData( "Victoria", 74125, true ),
				new SampleDetailedData( "Vancouver", 545671, false ) } ),
		};

		#endregion private SampleData[] m_sampleData = new SampleData[]{...names of countries, states, capitals, and populations...};

		#region private GridControl m_grid = new GridControl( typeof(StyleEditor), new RowSelectorPane(), new FixedColumnSplitter() );

		/// <summary>
		/// Preview control ("gallery").
		/// </summary>
		private GridControl m_grid = new GridControl(
			typeof( StyleEditor ),
			new RowSelectorPane(),
			new FixedColumnSplitter() );

		#endregion private GridControl m_grid = new GridControl( typeof(StyleEditor), new RowSelectorPane(), new FixedColumnSplitter() );

		#region private InsertionRow m_mainInsertionRow = new InsertionRow();

		/// <summary>
		/// This row is added to FixedHeaderRows in StyleEditor_Load.
		/// </summary>
		private InsertionRow m_mainInsertionRow = new InsertionRow();

		#endregion private InsertionRow m_mainInsertionRow = new InsertionRow();

		#region private System.Windows.Forms.Panel StyleSheetPanel;

		private System.Windows.Forms.Panel StyleSheetPanel;

		#endregion private System.Windows.Forms.Panel StyleSheetPanel;

		#region private System.Windows.Forms.Button OkBtn;

		private System.Windows.Forms.Button OkBtn;

		#endregion private System.Windows.Forms.Button OkBtn;

		#region private System.Windows.Forms.Button CancelBtn;

		private System.Windows.Forms.Button CancelBtn;

		#endregion private System.Windows.Forms.Button CancelBtn;

		#region private System.Windows.Forms.Panel MainPanel;

		private System.Windows.Forms.Panel MainPanel;

		#endregion private System.Windows.Forms.Panel MainPanel;

		#region private System.Windows.Forms.Button BrowseBtn;

		private System.Windows.Forms.Button BrowseBtn;

		#endregion private System.Windows.Forms.Button BrowseBtn;

		#region private System.Windows.Forms.Label label1;

		private System.Windows.Forms.Label label1;

		#endregion private System.Windows.Forms.Label label1;

		#region private System.Windows.Forms.OpenFileDialog OpenStyleSheetFileDialog;

		private System.Windows.Forms.OpenFileDialog OpenStyleSheetFileDialog;

		#endregion private System.Windows.Forms.OpenFileDialog OpenStyleSheetFileDialog;

		#region private System.Windows.Forms.ListBox StyleListBox;

		/// <summary>
		/// This list holds only StyleListItem objects, from reflection and from browsed files;
		/// StyleListBox_SelectedIndexChanged casts on that basis.
		/// </summary>
		private System.Windows.Forms.ListBox StyleListBox;

		#endregion private System.Windows.Forms.ListBox StyleListBox;

		#region private System.Windows.Forms.Label label2;

		private System.Windows.Forms.Label label2;

		#endregion private System.Windows.Forms.Label label2;

		#region private System.Windows.Forms.Label UIStyleLabel;

		private System.Windows.Forms.Label UIStyleLabel;

		#endregion private System.Windows.Forms.Label UIStyleLabel;

		#region private System.Windows.Forms.ComboBox UIStyleComboBox;

		private System.Windows.Forms.ComboBox UIStyleComboBox;

		#endregion private System.Windows.Forms.ComboBox UIStyleComboBox;


	}

	#region internal class StyleListItem

	/// <summary>
	/// Used internally by the StyleEditor class. This is the representation of a ListBox item.
	/// </summary>
	internal class StyleListItem
	{
		#region constructor

		/// <summary>
		/// The name serves three roles: it is the displayed text, the key for the "Default" match,
		/// and the text FindStringExact compares.
		/// </summary>
		public StyleListItem( string name, StyleSheet styleSheet )
		{
			m_name = name;
			m_styleSheet = styleSheet;
		}

		#endregion

		#region public properties

		public StyleSheet StyleSheet
		{
			get
			{
				return m_styleSheet;
			}
		}

		#endregion public properties

		#region public override methods

		/// <summary>
		/// ListBox displays each item through ToString, so the list shows the stored name.
		/// </summary>
		public override string ToString()
		{
			return m_name;
		}

		#endregion public override methods

		#region private data members

		private StyleSheet m_styleSheet;
		private string m_name = String.Empty;

		#endregion private data members
	}

	#endregion internal class StyleListItem

	/// <summary>
	/// Used internally by the StyleEditor class. This class wraps a sample data object.
	/// </summary>
	internal class SampleData
	{
		#region constructor

		/// <summary>
		/// The cities array must not be null, because the foreach below iterates it. If no city is
		/// flagged as capital, Capital stays the empty string.
		/// </summary>
		public SampleData( string country, string state, int population, int area, SampleDetailedData[] cities )
		{
			m_country = country;
			m_state = state;
			m_population = population;
			m_area = area;
			m_cities = cities;
			
			// look for Capital city
			foreach( SampleDetailedData data in m_cities )
			{
				// The first flagged city wins, and the loop stops there.
				if( data.Capital == true )
				{
					m_capital = data.City;
					break;
				}
			}
		}

		#endregion constructor

		#region public properties

		public string Country
		{
			get
			{
				return m_country;
			}
		}

		public string State
		{
			get
			{
				return m_state;
			}
		}

		public int Population
		{
			get
			{
				return m_population;
			}
		}

		public int Area
		{
			get
			{
				return m_area;
			}
		}

		/// <summary>
		/// This holds the name of the capital city found in the constructor and is shown as the
		/// Capital column of the main grid.
		/// </summary>
		public string Capital
		{
			get
			{
				return m_capital;
			}
		}

		/// <summary>
		/// The detail grid's DataMember "Cities" binds to this array.
		/// </summary>
		public SampleDetailedData[] Cities
		{
			get
			{
				return m_cities;
			}
		}

		#endregion public properties

		#region private data members

		private string m_country = string.Empty;
		private string m_state = string.Empty;
		private int m_population;
		private int m_area;
		private string m_capital = string.Empty;
		private SampleDetailedData[] m_cities = new SampleDetailedData[ 0 ];

		#endregion private data members
	}

	/// <summary>
	/// Used internally by the StyleEditor class. This class wraps a sample data object in the DetailGrid.
	/// </summary>
	internal class SampleDetailedData
	{
		#region constructor

		public SampleDetailedData( string city, int population, bool stateCapital )
		{
			m_city = city;
			m_population = population;
			m_stateCapital = stateCapital;
		}

		#endregion constructor

		#region public properties

		public string City
		{
			get
			{
				return m_city;
			}
		}

		public int Population
		{
			get
			{
				return m_population;
			}
		}

		/// <summary>
		/// This flag appears as the Capital column of the detail grid and drives the capital lookup
		/// in SampleData.
		/// </summary>
		public bool Capital
		{
			get
			{
				return m_stateCapital;
			}
		}

		#endregion public properties

		#region private data members

		private string m_city = string.Empty;
		private int m_population;
		private bool m_stateCapital;

		#endregion private data members
	}

	/// <summary>
	/// This class describes the arguments passed to a mouse related event on a tab.
	/// </summary>
	internal class TabEventArgs : EventArgs
	{
		#region constructor

		/// <summary>
		/// The event data holds the tab index and the mouse button; both are fixed at construction
		/// and only exposed through read-only properties.
		/// </summary>
		public TabEventArgs( int tabIndex, MouseButtons mouseButton )
		{
			m_tabIndex = tabIndex;
			m_mouseButton = mouseButton;
		}

		#endregion constructor

		#region public properties

		public int TabIndex
		{
			get
			{
				return m_tabIndex;
			}
		}

		public MouseButtons MouseButton
		{
			get
			{
				return m_mouseButton;
			}
		}

		#endregion public properties

		#region private data members

		private int m_tabIndex;
		private MouseButtons m_mouseButton;

		#endregion private data members
	}

}
