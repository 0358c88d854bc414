namespace Xceed.Grid.Design {
    using System;
    
    
    internal partial class GradientStopsSelector : System.Windows.Forms.Form {
        
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.gridControl1 = new Xceed.Grid.GridControl();
            this.dataRowTemplate1 = new Xceed.Grid.DataRow();
            this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
            this.winPanel1 = new Xceed.Editors.WinPanel();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.winButtonCancel = new Xceed.Editors.WinButton();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.winButtonOK = new Xceed.Editors.WinButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.groupBoxPreview = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
            this.winPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridControl1
            // 
            this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.FixedColumnSplitter.Visible = false;
            this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
            this.gridControl1.Location = new System.Drawing.Point(10, 10);
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.gridControl1.Size = new System.Drawing.Size(364, 280);
            this.gridControl1.TabIndex = 0;
            // 
            // columnManagerRow1
            // 
            this.columnManagerRow1.AllowColumnReorder = false;
            this.columnManagerRow1.AllowColumnResize = false;
            this.columnManagerRow1.AllowSort = false;
            this.columnManagerRow1.Height = 17;
            // 
            // winPanel1
            // 
            this.winPanel1.Controls.Add(this.buttonRemove);
            this.winPanel1.Controls.Add(this.winButtonCancel);
            this.winPanel1.Controls.Add(this.buttonAdd);
            this.winPanel1.Controls.Add(this.winButtonOK);
            this.winPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.winPanel1.Location = new System.Drawing.Point(0, 359);
            this.winPanel1.Name = "winPanel1";
            this.winPanel1.Size = new System.Drawing.Size(384, 37);
            this.winPanel1.TabIndex = 1;
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRemove.Location = new System.Drawing.Point(91, 11);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(75, 23);
            this.buttonRemove.TabIndex = 1;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // winButtonCancel
            // 
            this.winButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.winButtonCancel.Location = new System.Drawing.Point(299, 11);
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.winButtonCancel.TabIndex = 1;
            this.winButtonCancel.Text = "Cancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdd.Location = new System.Drawing.Point(10, 11);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(75, 23);
            this.buttonAdd.TabIndex = 0;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // winButtonOK
            // 
            this.winButtonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.winButtonOK.Location = new System.Drawing.Point(218, 11);
            this.winButtonOK.Name = "winButtonOK";
            this.winButtonOK.Size = new System.Drawing.Size(75, 23);
            this.winButtonOK.TabIndex = 0;
            this.winButtonOK.Text = "OK";
            this.winButtonOK.Click += new System.EventHandler(this.winButtonOK_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.splitter1);
            this.panel2.Controls.Add(this.gridControl1);
            this.panel2.Controls.Add(this.groupBoxPreview);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(10);
            this.panel2.Size = new System.Drawing.Size(384, 359);
            this.panel2.TabIndex = 3;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(10, 285);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(364, 5);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // groupBoxPreview
            // 
            this.groupBoxPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBoxPreview.Location = new System.Drawing.Point(10, 290);
            this.groupBoxPreview.Name = "groupBoxPreview";
            this.groupBoxPreview.Size = new System.Drawing.Size(364, 59);
            this.groupBoxPreview.TabIndex = 1;
            this.groupBoxPreview.TabStop = false;
            this.groupBoxPreview.Text = "Preview";
            // 
            // GradientStopsSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 394);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.winPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(400, 430);
            this.Name = "GradientStopsSelector";
            this.Text = "Gradient stops editor";
            this.Load += new System.EventHandler(this.GradientStopsSelector_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
            this.winPanel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }
        #endregion

        private Xceed.Grid.GridControl gridControl1;
        private Xceed.Editors.WinPanel winPanel1;
        private Xceed.Editors.WinButton winButtonCancel;
        private Xceed.Editors.WinButton winButtonOK;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.GroupBox groupBoxPreview;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Splitter splitter1;
        private Xceed.Grid.DataRow dataRowTemplate1;
        private Xceed.Grid.ColumnManagerRow columnManagerRow1;
    }
}
