/*
 * Hosts a grid that shows the Orders table of a Northwind DataSet, with combo-box viewers and
 * editors for the employee and shipper columns and a FilterRow with filter lists in the fixed
 * header rows. DemoStarter either runs the control inside a start-up form or hands it out built on
 * a caller's DataSet. Extensibility_Load does all grid setup and raises m_fillingGrid while it
 * does so, so that cell_ValueChanged skips filter refreshes until setup ends. Grouping changes and
 * finished row edits reapply the filters, and a changed cell value reloads only the filter list of
 * its own column. FilterKey identifies a filter entry, FilterInfo pairs a key with display text
 * and an image, FilterInfoComparer orders those pairs, and FilterEditor adds an image to the any
 * entry of a combo box.
 */
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;
using System.Data;

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SampleData = Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Two entry points: a standalone run that loads its own data, or an embedded control that
	/// reuses a DataSet the caller already holds.
	/// </summary>
	public class DemoStarter
	{
		public static void StartDemo()
		{
			Application.Run( XceedUnifiedLook.GetStartUpForm( new Xceed.Grid.Samples.Extensibility(), "Extensibility" ) );
		}

		public static System.Windows.Forms.Control GetDemoControl( DataSet northWindDataSet )
		{
			return new Xceed.Grid.Samples.Extensibility( northWindDataSet );
		}
	}

	public class Extensibility : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Loaded once per process by the static constructor and shared by every instance. Set as
		/// the any image of the EmployeeID filter cell.
		/// </summary>
		private static Image UserImage;

		private XceedGridContainer gridContainer;
      private XceedOptionsContainer optionsContainer;
      private GridControl gridControl1;
      private ColumnManagerRow columnManagerRow1;
      private DataRow dataRowTemplate1;

		private System.ComponentModel.Container components = null;

		private DataSet m_northWindDataSet;
     

      static Extensibility()
		{
			// A missing resource gives a null stream, so the Bitmap constructor throws and the
			// type cannot be initialized.
			using( System.IO.Stream stream = typeof( Xceed.Grid.Samples.Extensibility ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.user.png" ) )
			{
				Bitmap original = new Bitmap( stream );
				// A Bitmap built from a stream needs that stream for its whole lifetime, so it is
				// copied into a second Bitmap before the using block closes the stream.
				UserImage = new Bitmap( original );
			}
		}

		public Extensibility()
		{
         try
         {
            // On a load failure the user sees a message, and the rethrow makes the construction
            // itself fail.
            m_northWindDataSet = SampleData.DataProvider.GetNorthwindDataSet();
         }
         catch
         {
            MessageBox.Show( "An error occured loading the demo." +
               "Try downloading the demo package again or contact Xceed's Technical Support." );
            throw;
         }

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
       
		}

      public Extensibility( DataSet northWindDataSet )
		{
			m_northWindDataSet = northWindDataSet;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Designer generated code

		/// <summary>
		/// Assigned only in Extensibility_Load, so the event handlers that use it depend on Load
		/// having run.
		/// </summary>
		private FilterRow m_filterRow;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gridContainer = new Xceed.Grid.Samples.XceedGridContainer();
			this.gridControl1 = new Xceed.Grid.GridControl();
			this.dataRowTemplate1 = new Xceed.Grid.DataRow();
			this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
			this.optionsContainer = new Xceed.Grid.Samples.XceedOptionsContainer();
			this.gridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
			this.SuspendLayout();
			// 
			// gridContainer
			// 
			this.gridContainer.Controls.Add( this.gridControl1 );
			this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridContainer.Location = new System.Drawing.Point( 0, 8 );
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new System.Drawing.Size( 934, 620 );
			this.gridContainer.TabIndex = 0;
			// 
			// gridControl1
			// 
			this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
			this.gridControl1.Location = new System.Drawing.Point( 2, 2 );
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.Size = new System.Drawing.Size( 930, 616 );
			this.gridControl1.TabIndex = 0;
			// 
			// optionsContainer
			// 
			this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsContainer.Location = new System.Drawing.Point( 0, 0 );
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new System.Drawing.Size( 934, 8 );
			this.optionsContainer.TabIndex = 1;
			// 
			// Extensibility
			// 
			this.Controls.Add( this.gridContainer );
			this.Controls.Add( this.optionsContainer );
			this.Name = "Extensibility";
			this.Size = new System.Drawing.Size( 934, 628 );
			this.Load += new System.EventHandler( this.Extensibility_Load );
			this.gridContainer.ResumeLayout( false );
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
			this.ResumeLayout( false );


		}
		#endregion

      private void Extensibility_Load( object sender, System.EventArgs e )
      {
         gridControl1.UIVirtualizationMode = UIVirtualizationMode.Disabled;
         // BeginInit and EndInit bracket the column setup, and m_fillingGrid stops
         // cell_ValueChanged from refreshing filters that do not exist yet.
         gridControl1.BeginInit();
         m_fillingGrid = true;

         // Index 0 puts the group-by row above the column manager row that InitializeComponent
         // added.
         gridControl1.FixedHeaderRows.Insert( 0, new GroupByRow() );

         XceedGridContainer.SetGridStyle( gridControl1 );
         gridControl1.SetDataBinding( m_northWindDataSet, "Orders" );

         ( (CellRow)gridControl1.DataRowTemplate ).EditEnded += new EventHandler( DataRowTemplate_EditEnded );

         // This following event handler is required in order to update the quick filter automatically.
         foreach( Cell cell in ( (CellRow)gridControl1.DataRowTemplate ).Cells )
            cell.ValueChanged += new EventHandler( cell_ValueChanged );

         ( (GroupMargin)gridControl1.RowSelectorPane ).Width = 32;

         ( (Row)gridControl1.DataRowTemplate ).Height = 26;
         gridControl1.SingleClickEdit = true;

         ( (GridElement)gridControl1.Columns[ "CustomerID" ] ).Visible = false;
         ( (GridElement)gridControl1.Columns[ "Freight" ] ).Visible = false;
         ( (GridElement)gridControl1.Columns[ "RequiredDate" ] ).Visible = false;
         ( (GridElement)gridControl1.Columns[ "ShipAddress" ] ).Visible = false;
         ( (GridElement)gridControl1.Columns[ "ShipCity" ] ).Visible = false;
         ( (GridElement)gridControl1.Columns[ "ShipPostalCode" ] ).Visible = false;
         ( (GridElement)gridControl1.Columns[ "ShippedDate" ] ).Visible = false;
         ( (GridElement)gridControl1.Columns[ "ShipName" ] ).Visible = false;

         gridControl1.Columns[ "OrderID" ].VisibleIndex = 0;
         ( (GridElement)gridControl1.Columns[ "OrderID" ] ).HorizontalAlignment = HorizontalAlignment.Left;
         gridControl1.Columns[ "EmployeeID" ].VisibleIndex = 1;
         gridControl1.Columns[ "OrderDate" ].VisibleIndex = 2;
         gridControl1.Columns[ "ShipCountry" ].VisibleIndex = 3;
         gridControl1.Columns[ "ShipVia" ].VisibleIndex = 4;

         // Shows each EmployeeID as a 24x24 photo on the left followed by the FirstName field,
         // both looked up in the Employees table.
         Xceed.Grid.Viewers.ComboBoxViewer employeesViewer = new Xceed.Grid.Viewers.ComboBoxViewer(
            m_northWindDataSet, "Employees", "EmployeeID", "Photo", ImageArea.Left, new Size( 24, 24 ), "%FirstName%" );

         Xceed.Grid.Editors.ComboBoxEditor employeesEditor = new Xceed.Grid.Editors.ComboBoxEditor(
            m_northWindDataSet, "Employees", "EmployeeID", "Photo", Xceed.Editors.ImagePosition.Left, new Size( 24, 24 ), "%FirstName%" );
         employeesEditor.TemplateControl.DropDownSize = new Size( 150, 225 );
         XceedGridContainer.SetWinComboBoxStyle( employeesEditor.TemplateControl );

         // Shows each ShipVia value as the CompanyName of the Shippers row whose ShipperID
         // matches.
         Xceed.Grid.Viewers.ComboBoxViewer shippersViewer = new Xceed.Grid.Viewers.ComboBoxViewer(
            m_northWindDataSet, "Shippers", "ShipperID", "%CompanyName%" );

         Xceed.Grid.Editors.ComboBoxEditor shippersEditor = new Xceed.Grid.Editors.ComboBoxEditor(
            m_northWindDataSet, "Shippers", "ShipperID", "%CompanyName%" );
         shippersEditor.TemplateControl.DropDownSize = new Size( 150, 60 );
         XceedGridContainer.SetWinComboBoxStyle( shippersEditor.TemplateControl );

         gridControl1.Columns[ "EmployeeID" ].Title = "Employee";
         gridControl1.Columns[ "EmployeeID" ].CellViewerManager = employeesViewer;
         gridControl1.Columns[ "EmployeeID" ].CellEditorManager = employeesEditor;
         ( (GridElement)gridControl1.Columns[ "EmployeeID" ] ).HorizontalAlignment = HorizontalAlignment.Left;

         gridControl1.Columns[ "ShipVia" ].CellViewerManager = shippersViewer;
         gridControl1.Columns[ "ShipVia" ].CellEditorManager = shippersEditor;
         ( (GridElement)gridControl1.Columns[ "ShipVia" ] ).HorizontalAlignment = HorizontalAlignment.Left;

         gridControl1.EndInit();

         // Added after EndInit, so the fixed header rows end up as group-by row, column manager
         // row, filter row, then a 4-pixel spacer.
         m_filterRow = new FilterRow();
         ( (Row)m_filterRow ).Height = 32;
         gridControl1.FixedHeaderRows.Add( m_filterRow );

         Xceed.Grid.SpacerRow spacer = new Xceed.Grid.SpacerRow();
         ( (Row)spacer ).Height = 4;
         gridControl1.FixedHeaderRows.Add( spacer );

         ( (GridElement)m_filterRow ).Font = new Font( ( (GridElement)m_filterRow ).Font, FontStyle.Regular );
         ( (FilterCell)( (CellRow)m_filterRow ).Cells[ "EmployeeID" ] ).AnyImage = UserImage;

         // Casts every filter cell's editor template to WinComboBox, so a filter cell with any
         // other template control throws InvalidCastException here.
         foreach( FilterCell cell in ( (CellRow)m_filterRow ).Cells )
            XceedGridContainer.SetWinComboBoxStyle( (WinComboBox)( (Cell)cell ).CellEditorManager.TemplateControl );

         ( (WinComboBox)( (CellRow)m_filterRow ).Cells[ "ShipVia" ].CellEditorManager.TemplateControl ).DropDownSize = new Size( 150, 75 );

         // Fills the filter lists once, before GroupingUpdated is hooked.
         m_filterRow.FillFilters();

         // This event handler must be added afterwards, to avoid calling ApplyFilters
         // prematurely.
         gridControl1.GroupingUpdated += new EventHandler( gridControl1_GroupingUpdated );

         foreach( Column column in gridControl1.Columns )
         {
            // Only visible columns are resized. For example, a fitted width of 60 with a 17-pixel
            // scrollbar gives 60 + 17 + 24 = 101.
            if( ( (GridElement)column ).Visible )
               column.Width = column.GetFittedWidth() + SystemInformation.VerticalScrollBarWidth + 24;
         }

         m_fillingGrid = false;
      }

      /// <summary>
      /// Regrouping changes the rows, so the filters are applied again.
      /// </summary>
      private void gridControl1_GroupingUpdated( object sender, EventArgs e )
      {
         m_filterRow.ApplyFilters();
      }

      /// <summary>
      /// Runs after an edit on any data row ends, so an edited value is filtered the same way as
      /// the other rows.
      /// </summary>
      private void DataRowTemplate_EditEnded( object sender, EventArgs e )
      {
         m_filterRow.ApplyFilters();
      }

      private bool m_fillingGrid = false;

      /// <summary>
      /// Reloads only the list of the filter cell whose field name matches the changed cell. For
      /// example, a ShipCountry edit refreshes only the ShipCountry filter.
      /// </summary>
      private void cell_ValueChanged( object sender, EventArgs e )
      {
         // If the grid is still being filled, do not refresh the filters.
         if( m_fillingGrid )
            return;

         Cell cell = (Cell)sender;
         ( ( (CellRow)m_filterRow ).Cells[ cell.FieldName ] as FilterCell ).FillFilterList();
      }
	}

	/// <summary>
	/// Combo-box editor that shows its AnyImage beside the any entry when the combo box supplies no
	/// other image.
	/// </summary>
	public class FilterEditor : ComboBoxEditor
	{
		private System.Drawing.Image m_anyImage = null;

		public FilterEditor()
		{
			base.TemplateControl.QueryImage += new QueryImageEventHandler( TemplateControl_QueryImage );
		}

		#region Properties

		public Image AnyImage
		{
			set { m_anyImage = value; }
			get { return m_anyImage; }
		}

		/// <summary>
		/// SingleInstance together with CreateControl returning the template means that one control
		/// is shared rather than one created per cell.
		/// </summary>
		protected override CreateControlMode CreateControlMode
		{
			get { return CreateControlMode.SingleInstance; }
		}

		#endregion

		#region Protected Methods

		protected override Control CreateControl()
		{
			return base.TemplateControl;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// An image already provided is left alone. Otherwise the image is set only when the
		/// selected value is a FilterKey of type AnyValue and AnyImage is not null.
		/// </summary>
		private void TemplateControl_QueryImage( object sender, QueryImageEventArgs e )
		{
			// If we already have an image, do not set any value.
			if( e.Image != null )
				return;

			FilterKey key = ( (WinComboBox)sender ).SelectedValue as FilterKey;

			// Display this row's image when displaying the (any) value.
			if( ( key != null ) && ( m_anyImage != null ) && ( key.FilterKeyType == FilterKeyType.AnyValue ) )
			{
				e.Image = m_anyImage;
				return;
			}
		}
		#endregion
	}


	/// <summary>
	/// Pairs a FilterKey with the text and image shown for it in a filter list. The key may not be
	/// null.
	/// </summary>
	public class FilterInfo
	{
		private FilterKey m_filterKey;
		private string m_displayText;
		private Image m_image;

		public FilterInfo( FilterKey filterKey, Cell cell )
		{
			if( filterKey == null )
				throw new ArgumentNullException( "filterKey" );

			m_filterKey = filterKey;

			// The cell must not be null. Its formatted display text is used rather than its raw
			// value.
			m_displayText = cell.GetDisplayText();

			CellViewerManager viewerManager = cell.CellViewerManager;
			// The image comes from the cell's viewer for the cell's current value. Without a
			// viewer, the image stays null.
			if( viewerManager != null )
				m_image = viewerManager.GetImage( cell.Value );
		}

		public FilterInfo( FilterKey filterKey, string displayText, Image image )
		{
			if( filterKey == null )
				throw new ArgumentNullException( "filterKey" );

			m_filterKey = filterKey;
			m_displayText = displayText;
			m_image = image;
		}

		#region Public Properties

		public FilterKey Key
		{
			get
			{
				return m_filterKey;
			}
		}

		public object Value
		{
			get
			{
				return m_filterKey.Value;
			}
		}

		public string DisplayText
		{
			set
			{
				m_displayText = value;
			}

			get
			{
				return m_displayText;
			}
		}

		public Image Image
		{
			set
			{
				m_image = value;
			}

			get
			{
				return m_image;
			}
		}
		#endregion
	}


	/// <summary>
	/// Orders the any entry first, then the null entry, then all other entries by display text.
	/// </summary>
	public class FilterInfoComparer : IComparer
	{
		public FilterInfoComparer()
		{
		}

		public int Compare( object x, object y )
		{
			FilterInfo left = x as FilterInfo;
			FilterInfo right = y as FilterInfo;

			// Null arguments also end up here, because the as cast turns them into null.
			if( ( left == null ) || ( right == null ) )
				throw new ArgumentException( "An attempt was made to compare two objects when one of them was not a FilterInfo." );

			FilterKey leftKey = left.Key;
			FilterKey rightKey = right.Key;

			// Any always stays at the top.
			if( leftKey.FilterKeyType == FilterKeyType.AnyValue )
			{
				if( rightKey.FilterKeyType == FilterKeyType.AnyValue )
					return 0;
				else
					return -1;
			}
			else if( rightKey.FilterKeyType == FilterKeyType.AnyValue )
			{
				return 1;
			}

			// Null comes after any.
			if( leftKey.FilterKeyType == FilterKeyType.NullValue )
			{
				if( rightKey.FilterKeyType == FilterKeyType.NullValue )
					return 0;
				else
					return -1;
			}
			else if( rightKey.FilterKeyType == FilterKeyType.NullValue )
			{
				return 1;
			}

			CaseInsensitiveComparer comparer = new CaseInsensitiveComparer();
			// Uses the current culture. For example, [Any, "beta", Null, "Alpha"] sorts to [Any,
			// Null, "Alpha", "beta"].
			return comparer.Compare( left.DisplayText, right.DisplayText );
		}
	}

	/// <summary>
	/// Identifies a filter entry by a type and a value. AnyKey and NullKey are shared instances
	/// that both have a null value.
	/// </summary>
	public class FilterKey : IComparable
	{
		public static readonly FilterKey AnyKey = new FilterKey( FilterKeyType.AnyValue, null );
		public static readonly FilterKey NullKey = new FilterKey( FilterKeyType.NullValue, null );

		private static readonly string AnyDisplayText = "( any )";
		private static readonly string NullDisplayText = "( null )";

		private FilterKeyType m_filterKeyType;
		private object m_value;

		public FilterKey( FilterKeyType filterKeyType, object value )
		{
			m_filterKeyType = filterKeyType;
			m_value = value;
		}

		#region Public Properties
		public FilterKeyType FilterKeyType
		{
			get
			{
				return m_filterKeyType;
			}
		}

		public object Value
		{
			get
			{
				return m_value;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Returns "( any )" or "( null )" for the two special types. Any other type returns its
		/// value's text, or "NULL" when the value is null.
		/// </summary>
		public override string ToString()
		{
			switch( this.FilterKeyType )
			{
				case FilterKeyType.AnyValue:
					{
						return AnyDisplayText;
					}
				case FilterKeyType.NullValue:
					{
						return NullDisplayText;
					}
				default:
					{
						if( this.Value == null )
							return "NULL";
						else
							return this.Value.ToString();
					}
			}
		}

		/// <summary>
		/// Matches Equals, so equal keys hash alike: only the type when the value is null,
		/// otherwise the type XOR the value's hash.
		/// </summary>
		public override int GetHashCode()
		{
			if( m_value == null )
				return (int)m_filterKeyType;

			return (int)( m_filterKeyType ) ^ m_value.GetHashCode();
		}

		/// <summary>
		/// Two keys are equal when their types match and their values are both null or Equals each
		/// other.
		/// </summary>
		public override bool Equals( object obj )
		{
			FilterKey filterKey = obj as FilterKey;

			if( filterKey == null )
				return false;

			if( m_filterKeyType != filterKey.m_filterKeyType )
				return false;

			if( m_value == null )
				return filterKey.m_value == null;

			return m_value.Equals( filterKey.m_value );
		}

		/// <summary>
		/// Same non-TrueValue types compare equal regardless of value. Otherwise AnyValue ranks
		/// above the other key and NullValue below it, and the remaining cases compare the values.
		/// For example, TrueValue 5 against TrueValue 7 is negative.
		/// </summary>
		public int CompareTo( object obj )
		{
			if( obj == null )
				return 1;

			FilterKey filterKey = obj as FilterKey;
			if( filterKey == null )
				throw new ArgumentException( "Compared value must be a FilterKey.", "obj" );

			// If both objects are of the same type, and that type
			// is not TrueValue, the values are equal.
			if( ( this.FilterKeyType == filterKey.FilterKeyType )
				&& ( this.FilterKeyType != FilterKeyType.TrueValue ) )
			{
				return 0;
			}

			if( this.FilterKeyType == FilterKeyType.AnyValue )
				return 1;

			if( this.FilterKeyType == FilterKeyType.NullValue )
				return -1;

			// Compare the values..
			IComparable thisValue = this.Value as IComparable;
			// Thrown when this key's value cannot be compared.
			if( thisValue == null )
				throw new InvalidOperationException( "The value does not implement IComparable." );

			// Compare the values now.
			return thisValue.CompareTo( filterKey.m_value );
		}
		#endregion
	}
}
