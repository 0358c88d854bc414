/*
 * Shows a read-only Northwind products grid and, as the pointer moves over it, describes the grid
 * region under the pointer in a two-line legend with colour swatches. The constructor gets the
 * data set, InitializeComponent builds the legend panel above the grid area, and the Load event
 * builds and binds the grid before filling the legend. After that, the grid's two
 * highlighted-location events each re-run UpdateDescriptiveText. That method reads the grid's
 * current highlighted locations and colours.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Viewers;
using Xceed.Grid.Editors;
using Xceed.UI;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Summary for GridRegions
	/// </summary>
	public class GridRegions : System.Windows.Forms.UserControl
	{
		#region Members

		private XceedOptionsContainer optionsContainer;
		private XceedGridContainer gridContainer;
      private XceedGroupBox groupBox1;
      private System.Windows.Forms.Label labelLegendText1;
      private System.Windows.Forms.Label labelLegendText2;
      private System.Windows.Forms.Label colorLegend1;
      private System.Windows.Forms.Label colorLegend2;

		private System.ComponentModel.Container components = null;
		private DataSet m_northWindDataSet;
		/// <summary>
		/// Created only in GridRegions_Load, so it is null until the control loads.
		/// </summary>
		private HotTrackGridControl m_gridControl;
		private InsertionRow m_insertionRow;
		private GroupByRow m_groupByRow;

		#endregion

		#region Constructors

		/// <summary>
		/// Loads the data set itself; on failure it shows a message and rethrows, so no control is
		/// built without data.
		/// </summary>
		public GridRegions()
		{
			try
			{
				m_northWindDataSet = Xceed.Grid.Samples.SampleData.DataProvider.GetNorthwindDataSet();
			}
			catch
			{
				MessageBox.Show( "An error occured loading the demo.Try downloading the demo package again or contact Xceed's Technical Support." );
				throw;
			}

			InitializeComponent();
		} 

		/// <summary>
		/// Uses the caller's data set as given; it is first touched when the grid is bound during
		/// Load.
		/// </summary>
		public GridRegions( DataSet northWindDataSet )
		{
			m_northWindDataSet = northWindDataSet;

			InitializeComponent();
		}

		#endregion

		#region Clean-up

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		

		private void InitializeComponent()
		{
         this.optionsContainer = new XceedOptionsContainer();
         this.groupBox1 = new XceedGroupBox();
         this.labelLegendText2 = new System.Windows.Forms.Label();
         this.labelLegendText1 = new System.Windows.Forms.Label();
         this.colorLegend2 = new System.Windows.Forms.Label();
         this.colorLegend1 = new System.Windows.Forms.Label();
         this.gridContainer = new XceedGridContainer();
         this.optionsContainer.SuspendLayout();
         this.groupBox1.SuspendLayout();
         this.SuspendLayout();
         // 
         // optionsContainer
         // 
         this.optionsContainer.Controls.Add(this.groupBox1);
         this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
         this.optionsContainer.Location = new System.Drawing.Point(0, 0);
         this.optionsContainer.Name = "optionsContainer";
         this.optionsContainer.Size = new System.Drawing.Size(800, 72);
         this.optionsContainer.TabIndex = 1;
         // 
         // groupBox1
         // 
         this.groupBox1.Controls.Add(this.labelLegendText2);
         this.groupBox1.Controls.Add(this.labelLegendText1);
         this.groupBox1.Controls.Add(this.colorLegend2);
         this.groupBox1.Controls.Add(this.colorLegend1);
         this.groupBox1.Location = new System.Drawing.Point(0, 0);
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.Size = new System.Drawing.Size(704, 64);
         this.groupBox1.TabIndex = 0;
         this.groupBox1.TabStop = false;
         this.groupBox1.Text = "Grid region description";
         // 
         // labelLegendText2
         // 
         this.labelLegendText2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
         this.labelLegendText2.Location = new System.Drawing.Point(40, 40);
         this.labelLegendText2.Name = "labelLegendText2";
         this.labelLegendText2.Size = new System.Drawing.Size(656, 16);
         this.labelLegendText2.TabIndex = 1;
         // 
         // labelLegendText1
         // 
         this.labelLegendText1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
         this.labelLegendText1.Location = new System.Drawing.Point(40, 24);
         this.labelLegendText1.Name = "labelLegendText1";
         this.labelLegendText1.Size = new System.Drawing.Size(656, 16);
         this.labelLegendText1.TabIndex = 0;
         // 
         // colorLegend2
         // 
         this.colorLegend2.Location = new System.Drawing.Point(11, 40);
         this.colorLegend2.Name = "colorLegend2";
         this.colorLegend2.Size = new System.Drawing.Size(16, 14);
         this.colorLegend2.TabIndex = 3;
         // 
         // colorLegend1
         // 
         this.colorLegend1.Location = new System.Drawing.Point(11, 24);
         this.colorLegend1.Name = "colorLegend1";
         this.colorLegend1.Size = new System.Drawing.Size(16, 14);
         this.colorLegend1.TabIndex = 2;
         // 
         // gridContainer
         // 
         this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
         this.gridContainer.Location = new System.Drawing.Point(0, 72);
         this.gridContainer.Name = "gridContainer";
         this.gridContainer.Size = new System.Drawing.Size(800, 528);
         this.gridContainer.TabIndex = 0;
         // 
         // GridRegions
         // 
         this.Controls.Add(this.gridContainer);
         this.Controls.Add(this.optionsContainer);
         this.Name = "GridRegions";
         this.Size = new System.Drawing.Size(800, 600);
         this.Load += new System.EventHandler(this.GridRegions_Load);
         this.optionsContainer.ResumeLayout(false);
         this.groupBox1.ResumeLayout(false);
         this.ResumeLayout(false);

		}
		#endregion

		#region Events handler


		/// <summary>
		/// The grid must exist before UpdateDescriptiveText reads its highlighted locations, so
		/// this order matters.
		/// </summary>
		private void GridRegions_Load(object sender, System.EventArgs e)
		{
			InitializeGridControl();
			UpdateDescriptiveText();
		}

		private void m_gridControl_HorizontalHighlightedLocationChanged( object sender, System.EventArgs args )
		{
			UpdateDescriptiveText();
		}

		private void m_gridControl_VerticalHighlightedLocationChanged( object sender, System.EventArgs args )
		{
			UpdateDescriptiveText();
		}

		#endregion

		#region Helper functions

		private void InitializeGridControl()
		{
			m_gridControl = new HotTrackGridControl();
			// All configuration up to EndInit sits inside this BeginInit/EndInit pair; ReadOnly
			// and column widths are set after it.
			m_gridControl.BeginInit();

			m_groupByRow = new GroupByRow();
			// Inserting at index 0 keeps the group-by row above the insertion row added next.
			m_gridControl.FixedHeaderRows.Insert( 0, m_groupByRow );

			// Here the InsertionRow is inserted as a FixedHeaderRows. In this mode
			// it will always be visible at the top of the GridControl, even
			// when scrolled down.
			m_insertionRow = new InsertionRow();
			m_gridControl.FixedHeaderRows.Add( m_insertionRow );

			// Binding must come before the name lookups in Columns below, which rely on the
			// Products table's column names.
			m_gridControl.SetDataBinding( m_northWindDataSet, "Products" );

			// Groups rows by CategoryID, and each group's footer shows the minimum, average and
			// maximum UnitPrice as currency.
			Group group = new Group( "CategoryID" );
			SummaryRow summaryRow = new SummaryRow();
			summaryRow.TextFormat = "Cheapest price: %MIN:UnitPrice format=c% - Average product price: %AVG:UnitPrice format=c%. - Highest price %MAX:UnitPrice format=c%" ;
			group.FooterRows.Add( summaryRow );
			m_gridControl.GroupTemplates.Add( group );
			XceedGridContainer.SetGridStyle( m_gridControl );
			m_gridControl.BindingContext = this.BindingContext;
			m_gridControl.SelectionMode = SelectionMode.None;
			m_gridControl.ShowFocusRectangle = false;
			m_gridControl.RowSelectorPane.CurrentImageIndex = -1;
			m_gridControl.Dock = DockStyle.Fill;
			m_gridControl.HorizontalHighlightedLocationChanged += new EventHandler( m_gridControl_HorizontalHighlightedLocationChanged );
			m_gridControl.VerticalHighlightedLocationChanged += new EventHandler( m_gridControl_VerticalHighlightedLocationChanged );
			m_gridControl.CellEditorDisplayConditions = CellEditorDisplayConditions.MouseClick;
			m_gridControl.FixedColumnSplitter.Visible = true;
			m_gridControl.DataRowTemplate.AutoHeightMode = AutoHeightMode.Editor;
			m_gridControl.DataRowTemplate.FitHeightToEditors = true;

			m_gridControl.Columns[ "ProductID" ].Visible = false;
			m_gridControl.Columns[ "QuantityPerUnit" ].Visible = false;
			m_gridControl.Columns[ "UnitsInStock" ].Visible = false;
			m_gridControl.Columns[ "UnitsOnOrder" ].Visible = false;
			m_gridControl.Columns[ "ReorderLevel" ].Visible = false;

			m_gridControl.Columns["CategoryID"].VisibleIndex = 0;
			m_gridControl.Columns[ "CategoryID" ].Title = "Category";
			m_gridControl.Columns["CategoryID"].HorizontalAlignment = HorizontalAlignment.Left;
			// Shows each category's name, looked up in the Categories table, instead of its
			// numeric ID.
			m_gridControl.Columns[ "CategoryID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" );

			m_gridControl.Columns[ "SupplierID" ].VisibleIndex = 1;
			m_gridControl.Columns[ "SupplierID" ].Title = "Supplier";
			m_gridControl.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
			m_gridControl.Columns[ "SupplierID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );

			m_gridControl.Columns[ "ProductName" ].VisibleIndex = 2;

			m_gridControl.Columns[ "UnitPrice" ].VisibleIndex = 3;
			m_gridControl.Columns[ "UnitPrice" ].FormatSpecifier = "c";
			// The padding is read into a local, widened by one on the right, and assigned back so
			// the viewer gets the change.
			Xceed.UI.Margins textPadding = m_gridControl.Columns[ "UnitPrice" ].CellViewerManager.TextPadding;
			textPadding.Right += 1;
			m_gridControl.Columns[ "UnitPrice" ].CellViewerManager.TextPadding = textPadding;

			m_gridControl.Columns[ "Discontinued" ].VisibleIndex = 4;

			// CategoryID becomes a fixed column, next to the splitter made visible earlier.
			m_gridControl.Columns["CategoryID"].Fixed = true;

			// Add a summary in the GridControl's FooterRows
			SummaryRow gridControlSummaryRow = new SummaryRow();
			gridControlSummaryRow.TextFormat = "Discountinued products count: %COUNT:Discontinued%";
			m_gridControl.FixedFooterRows.Add( gridControlSummaryRow );

			m_gridControl.EndInit();

			m_gridControl.ReadOnly =true;

			gridContainer.Controls.Add( m_gridControl );

			// Runs last, once the grid is bound, initialized and placed in its container, and
			// sizes each column to its fitted width.
			foreach ( Column column in m_gridControl.Columns )
				column.Width = column.GetFittedWidth();
		}

		/// <summary>
		/// i counts the legend entries filled, from 0 to 2, and each switch writes into slot i.
		/// Over a data row in a fixed column, slot 0 gets the data-row text with AlphaRowColor and
		/// slot 1 the fixed-column text with AlphaColumnColor, so i is 2. If only the vertical case
		/// matches, its text lands in slot 0.
		/// </summary>
		private void UpdateDescriptiveText()
		{
			string[] labels = new string[ 2 ];
			Color[] colors = new Color[ 2 ];

			int i = 0;
			
			// Horizontal location.
			colors[ i ] = m_gridControl.AlphaRowColor;

			switch( m_gridControl.HorizontalHighlightedLocation )
			{
				case RowLocation.FixedHeader:
				labels[ i++ ] = "Fixed Header Rows.  These rows won't scroll along with the grid.";
				break;

				case RowLocation.Header:
				labels[ i++ ] = "Header Rows.  They can be in the GridControl, groups or detail grids.  These rows will scroll along with the grid.";
				break;

				case RowLocation.Data:
				labels[ i++ ] = "Data Rows.  They can be in the GridControl, groups or detail grids. These rows will scroll along with the grid.";
				break;

				case RowLocation.Footer:
				labels[ i++ ] = "Footer Rows.  They can be in GridControl, groups or detail grids.  These rows will scroll along with the grid.";
				break;

				case RowLocation.FixedFooter:
				labels[ i++ ] = "Fixed Footer Rows.  These rows won't scroll along with the grid.";
				break;
			}

			// Vertical location.
			colors[ i ] = m_gridControl.AlphaColumnColor;

			switch( m_gridControl.VerticalHighlightedLocation )
			{
				case VerticalHighlightedLocation.GroupMargin:
				labels[ i++ ] = "Group margin.";
				break;

				case VerticalHighlightedLocation.RowSelectorPane:
				labels[ i++ ] = "Row Selector Pane.  Contains a row selector for each row that allows end-users to select and resize rows.";
				break;

				case VerticalHighlightedLocation.FixedColumns:
				labels[ i++ ] = "Fixed Columns.  These columns won't scroll along with the grid.";
				break;
			}

			// Nothing in the grid is highlighted.
			if( i == 0 )
			{
				labels[ i ] = "Hover mouse over a grid region for a description of what you can do.";
				colors[ i ] = Color.Empty;
				i++;
			}

			// Update the legend.
			this.labelLegendText1.Text = "";
			this.colorLegend1.BackColor = Color.Empty;
			this.labelLegendText2.Text = "";
			this.colorLegend2.BackColor = Color.Empty;

			if( i > 0 )
			{
				this.labelLegendText1.Text = labels[ 0 ];
				this.colorLegend1.BackColor = colors[ 0 ];

				// With no swatch, the text shifts left over the swatch space, to 11 - 3 = 8.
				// Otherwise it starts right of the swatch, at 11 + 16 + 8 = 35.
				if( colors[0] == Color.Empty)
				{
					this.labelLegendText1.Left = this.colorLegend1.Left - 3;
				}
				else
				{
				this.labelLegendText1.Left = this.colorLegend1.Right + 8;
			}
			}

			// A second line appears only when both a row region and a column region matched.
			if( i > 1 )
			{
				this.labelLegendText2.Text = labels[ 1 ];
				this.colorLegend2.BackColor = colors[ 1 ];

				if( colors[ 1 ] == Color.Empty)
				{
					this.labelLegendText2.Left = this.colorLegend2.Left - 3;
				}
				else
				{
					this.labelLegendText2.Left = this.colorLegend2.Right + 8;
				}
			}
		}
		#endregion
	}
}
