using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xceed.Validation;

namespace Xceed.Grid.Samples.Validation
{
	/// <summary>
	/// One line of the "Set up validation" box: the column's title, a criterion chooser, the
	/// criterion's arguments and whether a value is required. It shows a criterion
	/// (ExpressionToUI) and builds a new one from what the user entered (UIToExpression).
	/// </summary>
	public class ValidationConfig : System.Windows.Forms.UserControl
	{
		// The order of the criterion chooser's items.
		private const int RegularExpressionIndex = 0;
		private const int ConstantValueIndex = 1;
		private const int CellValueIndex = 2;

		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.ComboBox cbxCriterion;
		private System.Windows.Forms.ComboBox cbxPreconfigured;
		private System.Windows.Forms.TextBox txtRegularExpression;
		private System.Windows.Forms.ComboBox cbxOperator;
		private System.Windows.Forms.TextBox txtArgument;
		private System.Windows.Forms.CheckBox chkRequired;

		public ValidationConfig()
		{
			this.InitializeComponent();

			// Setting the index raises cbxCriterion_SelectedIndexChanged, which shows only the
			// controls of the chosen criterion. cbxPreconfigured and cbxOperator share one
			// location, so until this runs both would be shown on top of each other.
			this.cbxCriterion.SelectedIndex = RegularExpressionIndex;
			this.cbxOperator.SelectedIndex = 0;
			// Index 0 is the "Custom" string, not a preset, so the preset handler leaves the
			// pattern text as it is.
			this.cbxPreconfigured.SelectedIndex = 0;
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.cbxCriterion = new System.Windows.Forms.ComboBox();
			this.cbxPreconfigured = new System.Windows.Forms.ComboBox();
			this.txtRegularExpression = new System.Windows.Forms.TextBox();
			this.cbxOperator = new System.Windows.Forms.ComboBox();
			this.txtArgument = new System.Windows.Forms.TextBox();
			this.chkRequired = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(0, 2);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(100, 16);
			this.lblTitle.TabIndex = 0;
			// 
			// cbxCriterion
			// 
			this.cbxCriterion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxCriterion.Items.AddRange(new object[] { "Regular expression", "Constant value", "Other cell's value" });
			this.cbxCriterion.Location = new System.Drawing.Point(105, 0);
			this.cbxCriterion.Name = "cbxCriterion";
			this.cbxCriterion.Size = new System.Drawing.Size(180, 20);
			this.cbxCriterion.TabIndex = 1;
			this.cbxCriterion.SelectedIndexChanged += new System.EventHandler(this.cbxCriterion_SelectedIndexChanged);
			// 
			// cbxPreconfigured
			// 
			this.cbxPreconfigured.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxPreconfigured.Items.AddRange(new object[] {
				"Custom",
				new PreconfiguredRegularExpression("Product code", @"^\d{5}$", "12345"),
				new PreconfiguredRegularExpression("Whole number", @"^\d+$", "42"),
				new PreconfiguredRegularExpression("Decimal number", @"^-?\d+([.,]\d+)?$", "2.5"),
				new PreconfiguredRegularExpression("Zip code", @"^\d{5}(-\d{4})?$", "12345-6789") });
			this.cbxPreconfigured.Location = new System.Drawing.Point(393, 0);
			this.cbxPreconfigured.Name = "cbxPreconfigured";
			this.cbxPreconfigured.Size = new System.Drawing.Size(140, 20);
			this.cbxPreconfigured.TabIndex = 2;
			this.cbxPreconfigured.SelectedIndexChanged += new System.EventHandler(this.cbxPreconfigured_SelectedIndexChanged);
			// 
			// txtRegularExpression
			// 
			this.txtRegularExpression.Location = new System.Drawing.Point(537, 0);
			this.txtRegularExpression.Name = "txtRegularExpression";
			this.txtRegularExpression.Size = new System.Drawing.Size(130, 20);
			this.txtRegularExpression.TabIndex = 3;
			this.txtRegularExpression.TextChanged += new System.EventHandler(this.txtRegularExpression_TextChanged);
			// 
			// cbxOperator
			// 
			this.cbxOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxOperator.Items.AddRange(new object[] { "Greater than or equal to", "Less than or equal to" });
			this.cbxOperator.Location = new System.Drawing.Point(393, 0);
			this.cbxOperator.Name = "cbxOperator";
			this.cbxOperator.Size = new System.Drawing.Size(170, 20);
			this.cbxOperator.TabIndex = 2;
			// 
			// txtArgument
			// 
			this.txtArgument.Location = new System.Drawing.Point(567, 0);
			this.txtArgument.Name = "txtArgument";
			this.txtArgument.Size = new System.Drawing.Size(100, 20);
			this.txtArgument.TabIndex = 3;
			// 
			// chkRequired
			// 
			this.chkRequired.Location = new System.Drawing.Point(675, 0);
			this.chkRequired.Name = "chkRequired";
			this.chkRequired.Size = new System.Drawing.Size(77, 20);
			this.chkRequired.TabIndex = 4;
			this.chkRequired.Text = "Required";
			// 
			// ValidationConfig
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblTitle,
																		  this.cbxCriterion,
																		  this.cbxPreconfigured,
																		  this.txtRegularExpression,
																		  this.cbxOperator,
																		  this.txtArgument,
																		  this.chkRequired});
			this.Name = "ValidationConfig";
			this.Size = new System.Drawing.Size(752, 20);
			this.ResumeLayout(false);
		}

		public string Title
		{
			get { return this.lblTitle.Text; }
			set { this.lblTitle.Text = value; }
		}

		/// <summary>
		/// Completes "Hint: Enter the ..., which " with what the current entries require.
		/// </summary>
		public string SuggestionText
		{
			get
			{
				string text;

				switch( this.cbxCriterion.SelectedIndex )
				{
					case RegularExpressionIndex:
						PreconfiguredRegularExpression preconfigured = this.cbxPreconfigured.SelectedItem as PreconfiguredRegularExpression;

						// Null for "Custom", which is a plain string, so the typed pattern is
						// quoted instead.
						if( preconfigured != null )
							text = "must be a " + preconfigured.RegexName.ToLower() + " (e.g. " + preconfigured.Example + ")";
						else
							text = "must match the pattern " + this.txtRegularExpression.Text;
						break;

					case ConstantValueIndex:
						text = "must be " + this.cbxOperator.Text.ToLower() + " " + this.txtArgument.Text;
						break;

					// Covers CellValueIndex; the argument is then a field name, e.g. "must be less
					// than or equal to the Price".
					default:
						text = "must be " + this.cbxOperator.Text.ToLower() + " the " + this.txtArgument.Text;
						break;
				}

				return text + ( this.chkRequired.Checked ? ", and cannot be left empty." : ", or be left empty." );
			}
		}

		/// <summary>
		/// True when the arguments of the chosen criterion can build it: a valid pattern, a number,
		/// a field name. The entry at fault is coloured.
		/// </summary>
		public bool EntriesAreValid
		{
			get
			{
				// Colours are reset first so an entry flagged by an earlier check loses its colour
				// once corrected.
				this.txtRegularExpression.BackColor = SystemColors.Window;
				this.txtArgument.BackColor = SystemColors.Window;

				TextBox faulty = null;

				switch( this.cbxCriterion.SelectedIndex )
				{
					case RegularExpressionIndex:
						if( !ValidationConfig.IsValidPattern( this.txtRegularExpression.Text ) )
							faulty = this.txtRegularExpression;
						break;

					case ConstantValueIndex:
						decimal constant;

						// The same styles and culture as decimal.Parse in UIToExpression, so any
						// text accepted here parses there too.
						if( !decimal.TryParse( this.txtArgument.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out constant ) )
							faulty = this.txtArgument;
						break;

					default:
						// Only emptiness is checked; the name is not looked up among the grid's
						// fields.
						if( this.txtArgument.Text.Trim().Length == 0 )
							faulty = this.txtArgument;
						break;
				}

				if( faulty != null )
					faulty.BackColor = Color.MistyRose;

				return ( faulty == null );
			}
		}

		/// <summary>
		/// Shows the criterion's kind and arguments.
		/// </summary>
		public void ExpressionToUI( ValidationExpression expression )
		{
			RegularExpressionCriterion regularExpression = expression as RegularExpressionCriterion;
			ConstantValueCriterion constantValue = expression as ConstantValueCriterion;
			InputCellValueCriterion cellValue = expression as InputCellValueCriterion;

			if( regularExpression != null )
			{
				this.cbxCriterion.SelectedIndex = RegularExpressionIndex;
				// Raises txtRegularExpression_TextChanged, which selects the matching preset or
				// "Custom".
				this.txtRegularExpression.Text = regularExpression.RegularExpression;
				this.chkRequired.Checked = regularExpression.RequiredField;
			}
			else if( constantValue != null )
			{
				this.cbxCriterion.SelectedIndex = ConstantValueIndex;
				// The operator items must stay in the order of CompareValueOperator's values; the
				// index and the enum are cast into each other.
				this.cbxOperator.SelectedIndex = ( int )constantValue.Operator;
				// Written with the current culture so that the parse in UIToExpression reads it
				// back.
				this.txtArgument.Text = Convert.ToString( constantValue.Constant, CultureInfo.CurrentCulture );
				this.chkRequired.Checked = constantValue.RequiredField;
			}
			else if( cellValue != null )
			{
				this.cbxCriterion.SelectedIndex = CellValueIndex;
				this.cbxOperator.SelectedIndex = ( int )cellValue.Operator;
				this.txtArgument.Text = cellValue.FieldName;
				this.chkRequired.Checked = cellValue.RequiredField;
			}
			else
			{
				// Only the three criterion types that this control can build are accepted.
				throw new ArgumentException( "The expression is not a criterion this control can show.", "expression" );
			}
		}

		/// <summary>
		/// A new criterion from the entries (check EntriesAreValid first).
		/// </summary>
		public ValidationExpression UIToExpression()
		{
			ValidationCriterion criterion;

			switch( this.cbxCriterion.SelectedIndex )
			{
				case RegularExpressionIndex:
					RegularExpressionCriterion regularExpression = new RegularExpressionCriterion();
					regularExpression.RegularExpression = this.txtRegularExpression.Text;
					criterion = regularExpression;
					break;

				case ConstantValueIndex:
					ConstantValueCriterion constantValue = new ConstantValueCriterion();
					constantValue.Operator = ( CompareValueOperator )this.cbxOperator.SelectedIndex;
					// Throws FormatException when the text is not a number, so EntriesAreValid
					// must be true before this is called.
					constantValue.Constant = decimal.Parse( this.txtArgument.Text, NumberStyles.Number, CultureInfo.CurrentCulture );
					criterion = constantValue;
					break;

				default:
					InputCellValueCriterion cellValue = new InputCellValueCriterion();
					cellValue.Operator = ( CompareValueOperator )this.cbxOperator.SelectedIndex;
					// Trimmed, as EntriesAreValid trimmed it before the check.
					cellValue.FieldName = this.txtArgument.Text.Trim();
					criterion = cellValue;
					break;
			}

			// For example, a Title of "Price" gives "Price Criterion".
			criterion.CriterionName = this.Title + " Criterion";
			criterion.RequiredField = this.chkRequired.Checked;

			return criterion;
		}

		private static bool IsValidPattern( string pattern )
		{
			// An empty pattern compiles and matches every value, so it is refused here.
			if( pattern.Length == 0 )
				return false;

			try
			{
				new Regex( pattern );
				return true;
			}
			catch( ArgumentException )
			{
				// The Regex constructor reports a malformed pattern by throwing ArgumentException.
				return false;
			}
		}

		private void cbxCriterion_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			bool regularExpression = ( this.cbxCriterion.SelectedIndex == RegularExpressionIndex );

			this.cbxPreconfigured.Visible = regularExpression;
			this.txtRegularExpression.Visible = regularExpression;
			this.cbxOperator.Visible = !regularExpression;
			this.txtArgument.Visible = !regularExpression;
		}

		private void cbxPreconfigured_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			PreconfiguredRegularExpression preconfigured = this.cbxPreconfigured.SelectedItem as PreconfiguredRegularExpression;

			if( preconfigured != null )
				this.txtRegularExpression.Text = preconfigured.Regex;
		}

		private void txtRegularExpression_TextChanged( object sender, System.EventArgs e )
		{
			// A pattern typed by hand (or shown from a criterion) selects its preset when one has it.
			int index = 0;

			// Starts at 1 because item 0 is the "Custom" string, and the cast would throw on it.
			// If no preset matches, index stays 0 ("Custom").
			for( int i = 1; i < this.cbxPreconfigured.Items.Count; i++ )
			{
				if( ( ( PreconfiguredRegularExpression )this.cbxPreconfigured.Items[ i ] ).Regex == this.txtRegularExpression.Text )
					index = i;
			}

			// The guard avoids re-selecting the current item. Selecting a preset writes its
			// pattern back into this box, and that pattern is the same text.
			if( this.cbxPreconfigured.SelectedIndex != index )
				this.cbxPreconfigured.SelectedIndex = index;
		}
	}
}
