/*
 * Implements a dialog where the user picks, edits, tests and stores named input masks. The masks
 * live in an in-memory DataTable bound to the name combo box and are kept as string-array values
 * under a registry key in HKEY_CURRENT_USER. On construction the table is built and filled from
 * the registry, and five default masks are seeded when the key is missing. Choosing a name copies
 * its mask into the mask box and its example into a test box that applies the mask. Saving,
 * removing, importing from XML and restoring defaults change both the table and the registry,
 * export writes the table to the XML layout that import reads, and after OK, ChosenMask holds the
 * mask box text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using Microsoft.Win32;

namespace Xceed.Editors.Design
{
internal class MaskSelector : System.Windows.Forms.Form
{
		#region Metadata

			private System.Windows.Forms.Label label1;
			private System.Windows.Forms.Label label2;
			private System.Windows.Forms.Label label3;

		#endregion

		// Fields
		private static readonly string RegistryBasePath = @"Software\Xceed Software\Xceed Editors for WinForms\2.6";
		private static readonly string RegistryDesignerPath =  RegistryBasePath + @"\Designer";
		/// <summary>
		/// Every load, save and remove opens this key. Each entry is a multi-string value named
		/// after the mask, holding the name, the mask and optionally an example.
		/// </summary>
		private static readonly string RegistryDesignerPreconfiguredMaskPath = RegistryDesignerPath + @"\MaskEditor";
        private System.ComponentModel.IContainer components;
		private ToolTip toolTip1;
		private WinButton RemoveButton;
		private WinButton SaveEntryButton;
		private WinButton xCancel;
		private WinButton OkButton;

		private ComboBox cbxMaskName;
        /// <summary>
        /// Backing store for the combo box. Column 0 holds the name that the combo shows and
        /// matches, and column 1 holds the PreconfiguredMask object that the rest of the code reads
        /// through row[1].
        /// </summary>
        private DataTable m_preconfiguredMasks = new DataTable( "Masks" );
		private WinTextBox tbxTest;
        private WinTextBox tbxMaskText;
		private OpenFileDialog openFileDialog1;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private Panel panel1;
        private MenuItem menuItem4;
        private SaveFileDialog saveFileDialog1;

        public MaskSelector()
        {
			// The schema must exist before the table is bound as the combo's data source below,
			// because DisplayMember and ValueMember refer to the MaskName column.
			m_preconfiguredMasks.BeginInit();
			DataColumn column = new DataColumn( "MaskName", typeof( string ) );
			m_preconfiguredMasks.Columns.Add( column );
			column = new DataColumn( "PreconfiguredMask", typeof( PreconfiguredMask ) );
			m_preconfiguredMasks.Columns.Add( column );
			m_preconfiguredMasks.EndInit();

            InitializeComponent();
			cbxMaskName.DataSource = m_preconfiguredMasks;
			cbxMaskName.DisplayMember = "MaskName";
			cbxMaskName.ValueMember = "MaskName";

            LoadEntries();
        }

		/// <summary>
		/// Returns the mask box text, whether it came from a listed entry or was typed by hand.
		/// </summary>
		public string ChosenMask
		{
			get
			{
				// Retourne la valeur du mask choisi
                return this.tbxMaskText.TextBoxArea.Text;
			}
		}

		/// <summary>
		/// Prepares the dialog from an editor's current mask. An empty mask skips the search, and
		/// so does a mask that matches no listed entry; both fall through to clearing the name and
		/// test boxes and copying the mask into the mask box as raw text.
		/// </summary>
		public void SetEditorProps( TextBoxArea textBoxArea )
		{
			string mask = textBoxArea.Mask;
			if( mask != string.Empty )
			{
				foreach( DataRow row in m_preconfiguredMasks.Rows )
				{
					PreconfiguredMask pre = row[ 1 ] as PreconfiguredMask;
					if( mask == pre.Mask )
					{
						// Selecting the match lets cbxMaskName_SelectedIndexChanged fill the mask
						// and test boxes, so nothing more is done here.
						this.cbxMaskName.SelectedIndex = this.cbxMaskName.FindStringExact( pre.MaskName );
						return;
					}
				}
			}
			this.cbxMaskName.SelectedIndex = -1;

			this.tbxMaskText.TextBoxArea.RawText = mask;
			this.cbxMaskName.Text = string.Empty;
			this.tbxTest.Text = string.Empty;
		}

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Code conception
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Xceed.Editors.Design.MaskSelector));
            this.cbxMaskName = new System.Windows.Forms.ComboBox();
            this.tbxTest = new Xceed.Editors.WinTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.RemoveButton = new Xceed.Editors.WinButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SaveEntryButton = new Xceed.Editors.WinButton();
            this.tbxMaskText = new Xceed.Editors.WinTextBox();
            this.OkButton = new Xceed.Editors.WinButton();
            this.xCancel = new Xceed.Editors.WinButton();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.tbxTest)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbxMaskText)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbxMaskName
            // 
            this.cbxMaskName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxMaskName.Location = new System.Drawing.Point( 4, 25 );
            this.cbxMaskName.Name = "cbxMaskName";
            this.cbxMaskName.Size = new System.Drawing.Size( 241, 21 );
            this.cbxMaskName.Sorted = true;
            this.cbxMaskName.TabIndex = 10;
            this.cbxMaskName.TextChanged += new System.EventHandler(this.cbxMaskName_TextChanged);
            this.cbxMaskName.SelectedValueChanged += new System.EventHandler(this.cbxMaskName_TextChanged);
            this.cbxMaskName.SelectedIndexChanged += new System.EventHandler(this.cbxMaskName_SelectedIndexChanged);
            // 
            // tbxTest
            // 
            this.tbxTest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxTest.Controls.Add(this.tbxTest.TextBoxArea);
            this.tbxTest.DropDownButton = null;
            this.tbxTest.Location = new System.Drawing.Point( 4, 114 );
            this.tbxTest.Name = "tbxTest";
            this.tbxTest.Size = new System.Drawing.Size( 241, 20 );
            this.tbxTest.TabIndex = 50;
            // 
            // tbxTest.TextBoxArea
            // 
            this.tbxTest.TextBoxArea.Name = "";
            this.tbxTest.TextBoxArea.SelectOnFocus = false;
            this.tbxTest.TextBoxArea.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point( 4, 7 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 208, 16 );
            this.label1.TabIndex = 6;
            this.label1.Text = "Mask Name (masks available in registry)";
            this.label2.Location = new System.Drawing.Point( 4, 52 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 44, 17 );
            this.label2.TabIndex = 7;
            this.label2.Text = "Mask";
            this.label3.Location = new System.Drawing.Point( 4, 98 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 76, 16 );
            this.label3.TabIndex = 10;
            this.label3.Text = "Test Mask";
            // 
            // RemoveButton
            // 
            this.RemoveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.RemoveButton.Image = ((System.Drawing.Image)(resources.GetObject("RemoveButton.Image")));
            this.RemoveButton.Location = new System.Drawing.Point( 269, 25 );
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size( 24, 20 );
            this.RemoveButton.TabIndex = 30;
            this.toolTip1.SetToolTip(this.RemoveButton, "Remove from registry");
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // SaveEntryButton
            // 
            this.SaveEntryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveEntryButton.Enabled = false;
            this.SaveEntryButton.Font = new System.Drawing.Font( "Arial Black", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.SaveEntryButton.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.SaveEntryButton.Image = ((System.Drawing.Image)(resources.GetObject("SaveEntryButton.Image")));
            this.SaveEntryButton.Location = new System.Drawing.Point( 245, 25 );
            this.SaveEntryButton.Name = "SaveEntryButton";
            this.SaveEntryButton.Size = new System.Drawing.Size( 24, 20 );
            this.SaveEntryButton.TabIndex = 20;
            this.toolTip1.SetToolTip(this.SaveEntryButton, "Save this entry");
            this.SaveEntryButton.EnabledChanged += new System.EventHandler(this.SaveEntryButton_EnabledChanged);
            this.SaveEntryButton.Click += new System.EventHandler(this.SaveEntryButton_Click);
            // 
            // tbxMaskText
            // 
            this.tbxMaskText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxMaskText.Controls.Add(this.tbxMaskText.TextBoxArea);
            this.tbxMaskText.DropDownButton = null;
            this.tbxMaskText.Location = new System.Drawing.Point( 4, 70 );
            this.tbxMaskText.Name = "tbxMaskText";
            this.tbxMaskText.Size = new System.Drawing.Size( 241, 20 );
            this.tbxMaskText.TabIndex = 40;
            // 
            // tbxMaskText.TextBoxArea
            // 
            this.tbxMaskText.TextBoxArea.Name = "";
            this.tbxMaskText.TextBoxArea.SelectOnFocus = false;
            this.tbxMaskText.TextBoxArea.TabIndex = 0;
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point( 152, 8 );
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size( 76, 22 );
            this.OkButton.TabIndex = 60;
            this.OkButton.Text = "OK";
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // xCancel
            // 
            this.xCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.xCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.xCancel.Location = new System.Drawing.Point( 232, 8 );
            this.xCancel.Name = "xCancel";
            this.xCancel.Size = new System.Drawing.Size( 75, 22 );
            this.xCancel.TabIndex = 70;
            this.xCancel.Text = "Cancel";
            this.xCancel.Click += new System.EventHandler(this.xCancel_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "xml";
            this.openFileDialog1.Filter = "XML files |*.xml";
            this.openFileDialog1.RestoreDirectory = true;
            this.openFileDialog1.Title = "Open Masks File";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "xml";
            this.saveFileDialog1.FileName = "MyMasks.xml";
            this.saveFileDialog1.Filter = "XML files |*.xml";
            this.saveFileDialog1.RestoreDirectory = true;
            this.saveFileDialog1.Title = "Save Masks File";
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem3,
            this.menuItem4});
            this.menuItem1.Text = "&File";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "&Import";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "&Export";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "&Restore";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.OkButton);
            this.panel1.Controls.Add(this.xCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 186);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(312, 32);
            this.panel1.TabIndex = 3020;
            // 
            // MaskSelector
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
            this.ClientSize = new System.Drawing.Size( 312, 231 );
            this.Controls.Add(this.cbxMaskName);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.SaveEntryButton);
            this.Controls.Add(this.tbxMaskText);
            this.Controls.Add(this.tbxTest);
            this.Controls.Add(this.RemoveButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximumSize = new System.Drawing.Size(500, 265);
            this.Menu = this.mainMenu1;
            this.MinimumSize = new System.Drawing.Size(320, 265);
            this.Name = "MaskSelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mask Designer";
            this.Load += new System.EventHandler(this.MaskSelector_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tbxTest)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbxMaskText)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region Event handlers
		private void button2_Click( object sender, System.EventArgs e )
		{
			this.Close();
		}

		private void button1_Click( object sender, System.EventArgs e )
		{
			this.Close();
		}

		/// <summary>
		/// Runs on selection changes and once from MaskSelector_Load. An index of -1 leaves the
		/// boxes as they are.
		/// </summary>
		private void cbxMaskName_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			if( this.cbxMaskName.SelectedIndex != -1 )
			{
				this.SaveEntryButton.Enabled = true;
				this.RemoveButton.Enabled = true;

				// Column 1 of the bound row view holds the PreconfiguredMask object itself.
				PreconfiguredMask pre = ((DataRowView)this.cbxMaskName.SelectedItem)[1] as PreconfiguredMask;

				// The test box is emptied and its mask removed first, so the new mask and example
				// go into a blank box.
				this.tbxTest.TextBoxArea.Mask = string.Empty;
				this.tbxTest.TextBoxArea.RawText = string.Empty;
				this.tbxTest.Text = string.Empty;

				// Order matters here. Once Load has wired it, assigning the mask box fires
				// tbxMaskText_TextChanged, which empties the test box's raw text, so the example
				// has to be set last.
				this.tbxMaskText.TextBoxArea.Text = pre.Mask;
				this.tbxTest.TextBoxArea.Mask = pre.Mask;
				this.tbxTest.TextBoxArea.RawText = pre.Example;
			}
		}

		private void TestBoxClearButton_Click( object sender, System.EventArgs e )
		{
			this.tbxTest.TextBoxArea.RawText = string.Empty;
		}

		private void MaskClearButton_Click( object sender, System.EventArgs e )
		{
			this.tbxMaskText.TextBoxArea.Text = string.Empty;
		}
        
        /// <summary>
        /// Adds the five built-in masks in order and returns false at the first one for which
        /// AddRegexToList reports Cancel; any masks added earlier stay in the table. When
        /// checkForAlreadyExisting is true, a name already listed prompts the user, and answering
        /// No skips that mask and continues, since only Cancel stops.
        /// </summary>
        private bool CreateFirstTimeEntries( bool checkForAlreadyExisting )
        {
            // Name, mask and example are passed in that order, matching the three slots written to
            // the registry.
            if( DialogResult.Cancel == AddRegexToList( new PreconfiguredMask( "PostalCode ( Canadian )", ">@9@ 9@9", "J4N1L6" ), checkForAlreadyExisting ) )
            {
                return false;
            }
            if( DialogResult.Cancel == AddRegexToList( new PreconfiguredMask( "Phone number ( North American )", "(999) 999-9999", "3332224444" ), checkForAlreadyExisting ) )
            {
                return false;
            }
            if( DialogResult.Cancel == AddRegexToList( new PreconfiguredMask( "AMEX credit card number ( 37 prefixed )", "3799 999999 99999", "1234567890123" ), checkForAlreadyExisting ) )
            {
                return false;
            }
            if( DialogResult.Cancel == AddRegexToList( new PreconfiguredMask( "Phone number ( North American with extension )", "(999) 999-9999 x9999", "33322244442311" ), checkForAlreadyExisting ) )
            {
                return false;
            }
            if( DialogResult.Cancel == AddRegexToList( new PreconfiguredMask( "Long Date ( International Standard )", "99-99-9999", "01122004" ), checkForAlreadyExisting ) )
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Rebuilds the table from the registry key, opened writable. If the key does not exist, it
		/// is created, the defaults are added without prompting and written out, and the method
		/// returns without reading anything.
		/// </summary>
		private void LoadEntries()
		{
			RegistryKey maskKey = null;
			try
			{
				maskKey = Registry.CurrentUser.OpenSubKey( RegistryDesignerPreconfiguredMaskPath, true );
				if( null == maskKey )
				{
					maskKey = Registry.CurrentUser.CreateSubKey( RegistryDesignerPreconfiguredMaskPath );
                    CreateFirstTimeEntries( false );
                    SaveAllEntries();
                    // The defaults were just written, so there is nothing to read back. The
                    // finally block still closes the created key.
                    return;
				}

				string[] fieldsNames = maskKey.GetValueNames();

				// Clearing first makes this a full reload. RemoveButton_Click and the Cancel path
				// of ImportMasks rely on that to discard unsaved rows.
				m_preconfiguredMasks.Clear();

				foreach( string fieldName in fieldsNames )
				{
					// Only multi-string values count. Any other kind yields null here and is
					// skipped.
					string[] preconfigured = maskKey.GetValue( fieldName ) as string[];

					if( preconfigured != null )
					{
						PreconfiguredMask mask = null;
						// A two-item array is read as name and mask with an empty example, and
						// three items add the example; any other length is ignored. The displayed
						// name is item 0, not the value's name.
						switch( preconfigured.Length )
						{
							case 2:
								mask = new PreconfiguredMask( preconfigured.GetValue(0)  as string, preconfigured.GetValue(1) as string, string.Empty );
								break;
							case 3:
								mask = new PreconfiguredMask( preconfigured.GetValue(0)  as string, preconfigured.GetValue(1) as string, preconfigured.GetValue(2) as string);
								break;
						}

						// No duplicate check is made here, so every readable value becomes its own
						// row.
						if( mask != null )
							this.AddRegexToList( mask, false );
					}
				}
			}
			finally
			{
				if( maskKey != null )
					maskKey.Close();
			}
		}

		/// <summary>
		/// Writes every row as a value named after its MaskName, holding name, mask and example,
		/// and creates the key if needed. It only sets values, so same-named values are overwritten
		/// and registry entries with no matching row are left in place.
		/// </summary>
		private void SaveAllEntries()
		{
         RegistryKey maskKey = null;
			try
			{
				maskKey = Registry.CurrentUser.OpenSubKey( RegistryDesignerPreconfiguredMaskPath, true );
				if( null == maskKey )
				{
					maskKey = Registry.CurrentUser.CreateSubKey( RegistryDesignerPreconfiguredMaskPath );
				}

				// The placeholders only size the array at three. Each row overwrites all three
				// slots before the write.
				string[] maskAttributes = { "1", "2", "3" };

				foreach( DataRow row in m_preconfiguredMasks.Rows )
				{
					PreconfiguredMask pre = row[ 1 ] as PreconfiguredMask;
					maskAttributes.SetValue( pre.MaskName, 0 );
					maskAttributes.SetValue( pre.Mask, 1 );
					maskAttributes.SetValue( pre.Example, 2 );
					maskKey.SetValue( pre.MaskName, maskAttributes );
				}
			}
			finally
			{
				if( maskKey != null )
					maskKey.Close();
			}
		}

		/// <summary>
		/// Stores the current name, the mask and the test box's raw text, both in the registry and
		/// as a list row. Name and mask must be non-blank after trimming, although the untrimmed
		/// name is what gets stored.
		/// </summary>
		private void SaveEntryButton_Click( object sender, System.EventArgs e )
		{
			if( this.cbxMaskName.Text.Trim().Length == 0 ||
				this.tbxMaskText.TextBoxArea.Text.Trim().Length == 0)
			{
				MessageBox.Show("You must provide a mask and a name to save to the Registry." + System.Environment.NewLine +
								"The content of the \"Test Mask\" box will also be saved as an example for your regular expression.", 
								"Error" , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			int index = this.cbxMaskName.FindStringExact( this.cbxMaskName.Text );
			DataRow rowToDelete = null;
			// A listed name asks whether to replace it. A YesNo box returns only Yes or No, so No
			// ends the method here and Yes marks the old row to be dropped.
			if( -1 != index )
			{
				DialogResult result = MessageBox.Show( "An entry for this name already exists in the Registry." + System.Environment.NewLine + 
					"Do you want to replace it?" , "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question );
				if( DialogResult.Yes == result )
				{
					rowToDelete = ((DataRowView)this.cbxMaskName.Items[ index ]).Row;
				}
				else if( DialogResult.No == result )
				{
					return;
				}
			}

			RegistryKey maskKey = null;
			try
			{
				maskKey = Registry.CurrentUser.OpenSubKey( RegistryDesignerPreconfiguredMaskPath, true );
				if( null == maskKey )
				{
					maskKey = Registry.CurrentUser.CreateSubKey( RegistryDesignerPreconfiguredMaskPath );
				}

				string[] maskAttributes = { "1", "2", "3" };

				maskAttributes.SetValue( this.cbxMaskName.Text, 0 );
				maskAttributes.SetValue( this.tbxMaskText.TextBoxArea.Text, 1 );
				maskAttributes.SetValue( this.tbxTest.TextBoxArea.RawText, 2);
				// The registry is written before the list is changed, under the same value name
				// that SaveAllEntries uses.
				maskKey.SetValue( this.cbxMaskName.Text, maskAttributes );

				// The new row is added before the old one is removed. It is then selected by name,
				// which raises cbxMaskName_SelectedIndexChanged when the index changes.
				this.AddRegexToList( new PreconfiguredMask( this.cbxMaskName.Text, 
															 this.tbxMaskText.TextBoxArea.Text, this.tbxTest.TextBoxArea.RawText ), false );

				if( rowToDelete != null )
				{
					m_preconfiguredMasks.Rows.Remove( rowToDelete );
				}
				this.cbxMaskName.SelectedIndex = this.cbxMaskName.FindStringExact( maskAttributes[0] );
			}
			finally
			{
				if( maskKey != null )
					maskKey.Close();
			}
		}

		/// <summary>
		/// Linear search by exact, case-sensitive name. Returns the first match, or null if none
		/// matches.
		/// </summary>
		private DataRow RowAlreadyExist( string name )
		{
			foreach( DataRow row in m_preconfiguredMasks.Rows )
			{
				PreconfiguredMask pre = row[ 1 ] as PreconfiguredMask;
				if( name == pre.MaskName )
				{
					return row;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the mask as a row and returns Yes when it was added or replaced, No when the user
		/// keeps an existing row, and Cancel when the user cancels or any exception is thrown. The
		/// duplicate prompt appears only when checkForAlreadyExisting is true; otherwise a
		/// same-named row is added beside the existing one.
		/// </summary>
		private DialogResult AddRegexToList( PreconfiguredMask mask, bool checkForAlreadyExisting )
		{
			try
			{
				DialogResult result = DialogResult.Yes;
				DataRow currentRow = null;
				if( checkForAlreadyExisting )
				{
					currentRow = RowAlreadyExist( mask.MaskName );
				}
				if( currentRow == null )
				{
					currentRow = m_preconfiguredMasks.NewRow();
				}
				else
				{
					result = MessageBox.Show( "An entry for the following entry already exists in the Registry." + System.Environment.NewLine + 
						mask.MaskName + System.Environment.NewLine +
						"Do you want to replace it?" , 
						"Confirmation", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
					if( DialogResult.Yes != result )
					{
						return result;
					}
					// The old row is detached, refilled below and added back, so a replaced entry
					// moves to the end of the table.
					m_preconfiguredMasks.Rows.Remove( currentRow );
				}
				currentRow[ 0 ] = mask.MaskName;
				currentRow[ 1 ] = mask;
				m_preconfiguredMasks.Rows.Add( currentRow );

				return result;
			}
			catch( Exception )
			{
				return DialogResult.Cancel;
			}
		}

		/// <summary>
		/// Handler pour la modif du texte dans la boîte du mask
		/// in tbxMaskText
		/// </summary>
		/// <param name="sender"> event sender </param>
		/// <param name="e"> event args </param>
		private void tbxMaskText_TextChanged( object sender, System.EventArgs e )
		{
			//Activate the save button
			this.SaveEntryButton.Enabled = true;
			// The typed text becomes the test mask on every keystroke, even while incomplete.
			// Clearing the old mask and text first gives the test box a fresh start each time.
			this.tbxTest.TextBoxArea.Mask = string.Empty;
			this.tbxTest.TextBoxArea.RawText = string.Empty;
			// Update le mask du testBox
            this.tbxTest.TextBoxArea.Mask = this.tbxMaskText.TextBoxArea.Text;
		}

		/// <summary>
		/// Handler pour la modif du texte dans la boîte de test
		/// in tbxTest
		/// </summary>
		/// <param name="sender"> event sender </param>
		/// <param name="e"> event args </param>
		private void tbxTest_TextChanged( object sender, System.EventArgs e )
		{
			// Any change to the sample counts as an edit, because its raw text is stored as the
			// example.
			this.SaveEntryButton.Enabled = true;
		}

		/// <summary>
		/// Handler pour la modif du texte dans la boîte de contenant le nom du mask choisi
		/// in cbxMaskName
		/// </summary>
		/// <param name="sender"> event sender </param>
		/// <param name="e"> event args </param>
		private void cbxMaskName_TextChanged( object sender, System.EventArgs e )
		{
            // Sets the two buttons from the combo's text: empty or unavailable text disables both,
            // a name matching a listed entry enables both, and any other text enables only Save.
            // For example, typing a new name enables Save so it can be stored, while Remove stays
            // off until the text names a listed entry. The handler is attached to TextChanged and
            // SelectedValueChanged, and to TextChanged again on Load; since it only sets flags,
            // repeated calls for one change end in the same state.
            try
            {
                if( null != this.cbxMaskName.AccessibilityObject.Value )
                {
                    if( 0 == this.cbxMaskName.AccessibilityObject.Value.Length )
                    {
                        this.SaveEntryButton.Enabled = false;
                        this.RemoveButton.Enabled = false;
                    }
                    else
                    {
                        if( -1 != cbxMaskName.FindStringExact( cbxMaskName.Text ) )
                        {
                            this.SaveEntryButton.Enabled = true;
                            this.RemoveButton.Enabled = true;
                        }
                        else
                        {
                            this.SaveEntryButton.Enabled = true;
                            this.RemoveButton.Enabled = false;
                        }
                    }
                }
                else
                {
                    this.SaveEntryButton.Enabled = false;
                    this.RemoveButton.Enabled = false;
                }
            }
            catch( NullReferenceException )
            {
                // A NullReferenceException while reading the accessible value is treated like
                // empty text.
                this.SaveEntryButton.Enabled = false;
                this.RemoveButton.Enabled = false;
            }
		}

		/// <summary>
		/// Keeps the save button's text color in step with its enabled state, starting dimmed as
		/// set up in InitializeComponent.
		/// </summary>
		private void SaveEntryButton_EnabledChanged( object sender, System.EventArgs e )
		{
			if( this.SaveEntryButton.Enabled == true )
			{
				this.SaveEntryButton.ForeColor = SystemColors.ControlText;
			}
			else
			{
				this.SaveEntryButton.ForeColor = SystemColors.ControlDark;
			}
		}

		/// <summary>
		/// The text box handlers are attached only here, so text set before the form loads does not
		/// reach them. The selection handler then runs once, so a selection made beforehand fills
		/// the mask and test boxes.
		/// </summary>
		private void MaskSelector_Load(object sender, System.EventArgs e)
		{
            this.cbxMaskName.TextChanged += new System.EventHandler(this.cbxMaskName_TextChanged);
            this.tbxTest.TextBoxArea.TextChanged += new System.EventHandler(this.tbxTest_TextChanged);
            this.tbxMaskText.TextBoxArea.TextChanged += new System.EventHandler(this.tbxMaskText_TextChanged);
            this.cbxMaskName_SelectedIndexChanged( this, EventArgs.Empty );
		}

		/// <summary>
		/// After confirmation, deletes the registry value named by the combo text. It then reloads
		/// the whole list from the registry, so unsaved rows are dropped as well.
		/// </summary>
		private void RemoveButton_Click(object sender, System.EventArgs e)
		{
			if( DialogResult.Yes == MessageBox.Show( 
				"Are you sure you want to delete this expression from the Registry?", "Confirmation", 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question ) )
			{
				RegistryKey maskKey = null;
				try
				{
					maskKey = Registry.CurrentUser.OpenSubKey( RegistryDesignerPreconfiguredMaskPath, true );
					if( maskKey != null )
					{
						// A missing value is ignored, since a listed entry may not be saved yet.
						// The button is enabled only while the text matches a listed entry.
						maskKey.DeleteValue( this.cbxMaskName.Text, false );
					}
				}
				finally
				{
					if( maskKey != null )
						maskKey.Close();
				}

				this.LoadEntries();
				// Selects the last row if any remain. Otherwise the name, mask and test boxes are
				// emptied by hand, since no selection event will refill them.
				if( this.cbxMaskName.Items.Count > 0 )
				{
					this.cbxMaskName.SelectedIndex = this.cbxMaskName.Items.Count - 1;
				}
				else
				{
					this.cbxMaskName.Text = string.Empty;
					this.tbxMaskText.TextBoxArea.Text = string.Empty;
					this.tbxTest.Text = string.Empty;
				}
				// Recomputes the button state from whatever text the combo now shows.
				this.cbxMaskName_TextChanged( null, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Reads an XML file of PreconfiguredMask elements, each with Name, Mask and Example child
		/// text, adds them to the list, and then writes the whole list to the registry. A mask is
		/// added only when the next PreconfiguredMask element starts or the file ends, by which
		/// time all its children have been read.
		/// </summary>
		private void ImportMasks( string filePath )
		{
			XmlTextReader reader = null;
			try
			{
				PreconfiguredMask maskToAdd = null;

                reader = new XmlTextReader( filePath );
                // External resources such as a DTD are not resolved.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                
                // Remembers the last element opened, so each text node is routed by the element
                // that contains it. Elements before the first PreconfiguredMask have no mask to
                // fill.
                string currentNode = string.Empty;
				while( reader.Read() )
				{
					switch( reader.NodeType )
					{
						case XmlNodeType.Element:
							currentNode = reader.Name;
							if( currentNode == "PreconfiguredMask" )
							{
								if( maskToAdd != null )
                                {
									// A clashing name asks Yes, No or Cancel. Yes drops the listed
									// row before adding, No discards the pending mask and keeps
									// the listed one, and Cancel reloads from the registry to
									// discard everything imported so far and saves nothing.
									int index = this.cbxMaskName.FindStringExact( maskToAdd.MaskName );
									if( -1 != index )
									{
										DialogResult result = MessageBox.Show( "An entry for " + maskToAdd.MaskName + 
											" already exists in the Registry." + System.Environment.NewLine + 
											"Do you want to replace it using imported data?" , "Confirmation", 
											MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
										if( DialogResult.Yes == result )
										{
											DataRowView currentRow = this.cbxMaskName.Items[ index ] as DataRowView;
											m_preconfiguredMasks.Rows.Remove( currentRow.Row );
										}
										else if( DialogResult.Cancel == result )
										{
											this.LoadEntries(); //put back the original values
											return;
										}
										else
										{
											maskToAdd = new PreconfiguredMask();
											// This break leaves the switch and skips the creation
											// below; the fresh object just assigned takes its
											// place.
											break; //keep the existing entry
										}
									}
									this.AddRegexToList( maskToAdd, false );
								}
								maskToAdd = new PreconfiguredMask();
							}
							break;
						case XmlNodeType.Text:
							// Text inside an element not named Name, Mask or Example is ignored.
							if( maskToAdd != null && currentNode != null) //initialisation du mask
							{
								switch( currentNode )
								{
									case "Name":
										maskToAdd.MaskName = reader.Value;
										break;
									case "Mask":
										maskToAdd.Mask = reader.Value;
										break;
									case "Example":
										maskToAdd.Example = reader.Value;
										break;
								}
							}
							break;
					}
				}
				//Add the last preconfigured mask
				if( maskToAdd != null )
                {
					// The last mask gets the same clash handling, with a flag in place of the
					// break.
					int index = this.cbxMaskName.FindStringExact( maskToAdd.MaskName );
					bool addMask = true;
					if( -1 != index )
					{
						DialogResult result = MessageBox.Show( "An entry for " + maskToAdd.MaskName + 
							" already exists in the Registry." + System.Environment.NewLine + 
							"Do you want to replace it using imported data?" , "Confirmation", 
							MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
						if( DialogResult.Yes == result )
						{
							DataRowView currentRow = this.cbxMaskName.Items[ index ] as DataRowView;
							m_preconfiguredMasks.Rows.Remove( currentRow.Row );
						}
						else if( DialogResult.Cancel == result )
                        {
							this.LoadEntries(); //put back the original values
							return;
						}
						else
						{
							addMask = false;
						}
					}
					if( addMask )
						this.AddRegexToList( maskToAdd, false );
                }
				// Saving happens only after the whole file has been read without error or cancel.
				this.SaveAllEntries();
			}
			catch
			{
				// On any failure, rows added before the error stay in the list but are not written
				// to the registry.
				MessageBox.Show("Unable to read XML file.", "XML format error " , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			finally
			{
				if( reader != null )
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Writes every row, in table order, as a PreconfiguredMask element with Name, Mask and
		/// Example children under a PreconfiguredMaskList root, which is the layout ImportMasks
		/// reads. A null encoding leaves XmlTextWriter on its default, UTF-8.
		/// </summary>
		private void ExportMasks( string maskFilePath )
		{
			XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter( maskFilePath, null );
                writer.WriteStartDocument();
                writer.WriteComment( "Xceed Input Editors for WinForms 2.6" );
				writer.WriteStartElement( "PreconfiguredMaskList" );
				foreach( DataRow row in m_preconfiguredMasks.Rows )
				{
					PreconfiguredMask mask = row[ 1 ] as PreconfiguredMask;

					writer.WriteStartElement( "PreconfiguredMask" );
                    writer.WriteElementString( "Name", mask.MaskName );
					writer.WriteElementString( "Mask", mask.Mask );
					writer.WriteElementString( "Example", mask.Example );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
            }
            catch
            {
				MessageBox.Show("Unable to write to XML file.", "XML format error " , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if( writer != null )
                {
                    writer.Close();
                }
            }
		}

		private void linkExport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		/// <summary>
		/// Sets the result explicitly before closing, so the caller can then read ChosenMask.
		/// </summary>
		private void OkButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void linkRestore_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		private void xCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

        /// <summary>
        /// Imports only if the user confirms a file in the open dialog.
        /// </summary>
        private void menuItem2_Click( object sender, System.EventArgs e )
        {
            if( this.openFileDialog1.ShowDialog() == DialogResult.OK )
            {
                this.ImportMasks( openFileDialog1.FileName );
            }
        }

        private void menuItem3_Click( object sender, System.EventArgs e )
        {
            if( this.saveFileDialog1.ShowDialog() == DialogResult.OK )
            {
                this.ExportMasks( saveFileDialog1.FileName );
            }
        }

        /// <summary>
        /// Only Yes proceeds. Names already listed prompt one by one, and if any prompt is
        /// cancelled the method stops before saving, although masks already added or replaced stay
        /// in the list.
        /// </summary>
        private void menuItem4_Click( object sender, System.EventArgs e )
        {
			if( DialogResult.Yes == MessageBox.Show( "Are you sure you wish to restore package settings for masks in the registry?" + System.Environment.NewLine + 
				"Changes to these settings will be lost.", "Confirmation", 
				MessageBoxButtons.YesNoCancel, 
				MessageBoxIcon.Question ) )
            {
                if( this.CreateFirstTimeEntries( true ) )
                {
                    this.SaveAllEntries();
                }
            }
		}
		#endregion
	}
}
