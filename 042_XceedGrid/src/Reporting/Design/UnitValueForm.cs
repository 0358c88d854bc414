/*
 * Dialog that lets a user type a length in a chosen unit while the value itself stays in
 * hundredths of an inch. The constructor picks the unit, then fills the text box by converting the
 * stored value. Changing the unit rewrites the text from that stored value and records the choice
 * for the session and in the user's registry. Validating the text box parses it and converts it
 * back into the stored value, or restores the text when parsing fails. Value converts the current
 * text on every read.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Security;

namespace Xceed.Grid.Reporting.Design
{
  internal class UnitValueForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label lblValue;
    private System.Windows.Forms.TextBox txtValue;
    private System.Windows.Forms.Label lblUnit;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.ComboBox cboUnits;
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Index of the unit last picked in this process, shared by every instance; -1 until the unit
    /// is first changed.
    /// </summary>
    static private int s_lastUnit = -1;
    /// <summary>
    /// The length in hundredths of an inch, updated only from text that parses.
    /// </summary>
    private int m_currentValue;
    private static readonly string RegistryAddress = @"Software\Xceed Software\Xceed Grid for WinForms\4.3";

    public UnitValueForm( object oldValue )
    {
      if( !( oldValue is int ) )
        throw new GridInternalException( "oldValue must be an integer." );

      InitializeComponent();

      // The order of these items must match the case indexes in Value and
      // ConvertFromHundredthsOfAnInch.
      this.cboUnits.Items.Add( "Centimeters" );
      this.cboUnits.Items.Add( "Millimeters" );
      this.cboUnits.Items.Add( "Inches" );
      this.cboUnits.Items.Add( "Sixteenths of an inch" );
      this.cboUnits.Items.Add( "Hundredths of an inch" );

      bool useDefaults = false;

      try
      {
        // CreateSubKey opens the key or creates it if missing; security and access errors are
        // swallowed so the fallbacks below apply.
        using( RegistryKey reportingKey = Registry.CurrentUser.CreateSubKey( UnitValueForm.RegistryAddress ) )
        {
          object preferredUnit = reportingKey.GetValue( "PreferredUnit" );

          if( preferredUnit != null )
          {
            // Setting SelectedIndex raises SelectedIndexChanged, which runs the handler below.
            // useDefaults becomes true when a stored unit is found, which skips the fallbacks.
            this.cboUnits.SelectedIndex = ( int )preferredUnit;
            useDefaults = true;
          }
        }

      }
      catch( SecurityException ) { }
      catch( UnauthorizedAccessException ) { }

      // Without a stored preference, the session's last unit is used first, else centimeters in
      // metric regions and inches otherwise.
      if( !useDefaults )
      {
        // Set the initial unit based on the users last selection during this session, if any.                                
        if( UnitValueForm.s_lastUnit > -1 )
        {
          cboUnits.SelectedIndex = UnitValueForm.s_lastUnit;
        }
        else if( RegionInfo.CurrentRegion.IsMetric )
        {
          // Default to centimeters if metric
          cboUnits.SelectedIndex = 0;
        }
        else
        {
          // Default to inches if not metric
          cboUnits.SelectedIndex = 2;
        }
      }

      // Initialize the TextBox with the passed value.
      m_currentValue = ( int )oldValue;
      // This must run after a unit is selected, since the conversion reads SelectedIndex. It also
      // replaces text written by the change handler, which ran before m_currentValue was set.
      this.txtValue.Text = ConvertFromHundredthsOfAnInch( m_currentValue ).ToString();
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
        components.Dispose();

      base.Dispose( disposing );
    }

    #region Designer Code

    private void InitializeComponent()
    {
      this.lblValue = new System.Windows.Forms.Label();
      this.txtValue = new System.Windows.Forms.TextBox();
      this.lblUnit = new System.Windows.Forms.Label();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.cboUnits = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // lblValue
      // 
      this.lblValue.Location = new System.Drawing.Point( 8, 43 );
      this.lblValue.Name = "lblValue";
      this.lblValue.TabIndex = 2;
      this.lblValue.Text = "&Length:";
      // 
      // txtValue
      // 
      this.txtValue.Location = new System.Drawing.Point( 120, 40 );
      this.txtValue.Name = "txtValue";
      this.txtValue.Size = new System.Drawing.Size( 72, 20 );
      this.txtValue.TabIndex = 3;
      this.txtValue.Text = "";
      this.txtValue.Validated += new System.EventHandler( this.txtValue_Validated );
      // 
      // lblUnit
      // 
      this.lblUnit.Location = new System.Drawing.Point( 8, 11 );
      this.lblUnit.Name = "lblUnit";
      this.lblUnit.TabIndex = 0;
      this.lblUnit.Text = "&Unit:";
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point( 128, 80 );
      this.btnOK.Name = "btnOK";
      this.btnOK.TabIndex = 4;
      this.btnOK.Text = "OK";
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point( 208, 80 );
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.TabIndex = 5;
      this.btnCancel.Text = "Cancel";
      // 
      // cboUnits
      // 
      this.cboUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboUnits.Location = new System.Drawing.Point( 120, 8 );
      this.cboUnits.Name = "cboUnits";
      this.cboUnits.Size = new System.Drawing.Size( 160, 21 );
      this.cboUnits.TabIndex = 1;
      this.cboUnits.SelectedIndexChanged += new System.EventHandler( this.cboUnits_SelectedIndexChanged );
      // 
      // UnitValueForm
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size( 290, 111 );
      this.Controls.Add( this.cboUnits );
      this.Controls.Add( this.btnCancel );
      this.Controls.Add( this.btnOK );
      this.Controls.Add( this.lblUnit );
      this.Controls.Add( this.txtValue );
      this.Controls.Add( this.lblValue );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UnitValueForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Length Input";
      this.ResumeLayout( false );
    }
    #endregion

    public int Value
    {
      get
      {
        double convertedValue = Convert.ToDouble( this.txtValue.Text );
        // If the value is a magic number then return it.

        if( convertedValue == -1.0 )
          return -1;

        // Example: 2.54 with Centimeters selected becomes 100; 1 with sixteenths selected becomes
        // 6.25, which rounds to 6.
        switch( this.cboUnits.SelectedIndex )
        {
          // centimeters
          case 0: return UnitConverter.ToHundredthsOfAnInch( convertedValue, Unit.Centimeters );
          // millimeters
          case 1: return UnitConverter.ToHundredthsOfAnInch( convertedValue, Unit.Millimeters );
          // inches
          case 2: return UnitConverter.ToHundredthsOfAnInch( convertedValue, Unit.Inches );
          // 1/16 inches
          case 3: return UnitConverter.ToHundredthsOfAnInch( convertedValue, Unit.SixteenthsOfAnInch );
          // 1/100 inches
          case 4: return UnitConverter.ToHundredthsOfAnInch( convertedValue, Unit.HundredthsOfAnInch );

          default: throw new GridInternalException( "Unexpected unit conversion was selected." );
        }
      }
    }

    private double ConvertFromHundredthsOfAnInch( int rawValue )
    {
      double value;
      // -1 is shown as -1 in any unit rather than converted, mirroring Value.
      if( rawValue == -1 )
        value = -1;
      else
      {
        switch( this.cboUnits.SelectedIndex )
        {
          // Results are rounded to two decimals for display; for example, 100 shows as 2.54 in
          // centimeters and 16 in sixteenths.
          case 0: value = Math.Round( UnitConverter.FromHundredthsOfAnInch( rawValue, Unit.Centimeters ), 2 ); break;
          case 1: value = Math.Round( UnitConverter.FromHundredthsOfAnInch( rawValue, Unit.Millimeters ), 2 ); break;
          case 2: value = Math.Round( UnitConverter.FromHundredthsOfAnInch( rawValue, Unit.Inches ), 2 ); break;
          case 3: value = Math.Round( UnitConverter.FromHundredthsOfAnInch( rawValue, Unit.SixteenthsOfAnInch ), 2 ); break;
          case 4: value = Math.Round( UnitConverter.FromHundredthsOfAnInch( rawValue, Unit.HundredthsOfAnInch ), 2 ); break;
          default: throw new GridInternalException( "Unexpected unit conversion was selected." );
        }
      }
      return value;
    }

    private void cboUnits_SelectedIndexChanged( object sender, System.EventArgs e )
    {
      try
      {
        try
        {
          // Redisplays the stored value in the newly chosen unit, so switching units never changes
          // the length itself.
          this.txtValue.Text = ConvertFromHundredthsOfAnInch( m_currentValue ).ToString();
        }
        catch( FormatException ) { }
        catch( OverflowException ) { }

        // Update s_lastUnit so the right default unit can appear as the user opens the dialog again.
        s_lastUnit = this.cboUnits.SelectedIndex;

        RegistryKey reportingKey = Registry.CurrentUser.CreateSubKey( UnitValueForm.RegistryAddress );
        // The preference written here is read back by the constructor on the next open; access
        // errors are ignored.
        reportingKey.SetValue( "PreferredUnit", this.cboUnits.SelectedIndex );
      }

      catch( SecurityException ) { }
      catch( UnauthorizedAccessException ) { }
    }

    private void txtValue_Validated( object sender, System.EventArgs e )
    {
      try
      {
        // Parses only to test the text; an exception skips the assignment, so m_currentValue keeps
        // its last good value.
        Convert.ToDouble( this.txtValue.Text );
        m_currentValue = Value;
      }
      catch( FormatException )
      {
        // Restores the text from the last good value when the input is not a number.
        this.txtValue.Text = ConvertFromHundredthsOfAnInch( m_currentValue ).ToString();
      }
      catch( OverflowException )
      {
        this.txtValue.Text = ConvertFromHundredthsOfAnInch( m_currentValue ).ToString();
      }
    }
  }
}
