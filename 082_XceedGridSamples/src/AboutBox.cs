using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class AboutBox : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label lblProduct;
    private System.Windows.Forms.Label lblCopyright;
    private System.Windows.Forms.Label lblVersion;
    private System.Windows.Forms.Label lblSupportText1;
    private System.Windows.Forms.Label lblXceedGridNetHome;
    private System.Windows.Forms.LinkLabel lnkXceedGridNetHome;
    private System.Windows.Forms.Label lblXceedHome;
    private System.Windows.Forms.LinkLabel lnkXceedHome;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public AboutBox()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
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
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof(AboutBox) );
      this.lblProduct = new System.Windows.Forms.Label();
      this.lblCopyright = new System.Windows.Forms.Label();
      this.lblVersion = new System.Windows.Forms.Label();
      this.lblSupportText1 = new System.Windows.Forms.Label();
      this.lblXceedGridNetHome = new System.Windows.Forms.Label();
      this.lnkXceedGridNetHome = new System.Windows.Forms.LinkLabel();
      this.lblXceedHome = new System.Windows.Forms.Label();
      this.lnkXceedHome = new System.Windows.Forms.LinkLabel();
      this.SuspendLayout();
      // 
      // lblProduct
      // 
      this.lblProduct.AutoSize = true;
      this.lblProduct.BackColor = System.Drawing.Color.Transparent;
      this.lblProduct.Font = new System.Drawing.Font( "Verdana", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold) ), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0) ) );
      this.lblProduct.ForeColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lblProduct.Location = new System.Drawing.Point( 32, 120 );
      this.lblProduct.Name = "lblProduct";
      this.lblProduct.Size = new System.Drawing.Size( 134, 14 );
      this.lblProduct.TabIndex = 9;
      this.lblProduct.Text = "Xceed Grid Arkanoid";
      this.lblProduct.Click += new System.EventHandler( this.AboutBox_Click );
      // 
      // lblCopyright
      // 
      this.lblCopyright.AutoSize = true;
      this.lblCopyright.BackColor = System.Drawing.Color.Transparent;
      this.lblCopyright.ForeColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lblCopyright.Location = new System.Drawing.Point( 32, 136 );
      this.lblCopyright.Name = "lblCopyright";
      this.lblCopyright.Size = new System.Drawing.Size( 226, 14 );
      this.lblCopyright.TabIndex = 10;
      this.lblCopyright.Text = "Copyright © 2002-2007 Xceed Software Inc.";
      this.lblCopyright.Click += new System.EventHandler( this.AboutBox_Click );
      // 
      // lblVersion
      // 
      this.lblVersion.AutoSize = true;
      this.lblVersion.BackColor = System.Drawing.Color.Transparent;
      this.lblVersion.ForeColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lblVersion.Location = new System.Drawing.Point( 32, 152 );
      this.lblVersion.Name = "lblVersion";
      this.lblVersion.Size = new System.Drawing.Size( 51, 14 );
      this.lblVersion.TabIndex = 11;
      this.lblVersion.Text = "Version ";
      this.lblVersion.Click += new System.EventHandler( this.AboutBox_Click );
      // 
      // lblSupportText1
      // 
      this.lblSupportText1.BackColor = System.Drawing.Color.Transparent;
      this.lblSupportText1.ForeColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lblSupportText1.Location = new System.Drawing.Point( 32, 184 );
      this.lblSupportText1.Name = "lblSupportText1";
      this.lblSupportText1.Size = new System.Drawing.Size( 416, 48 );
      this.lblSupportText1.TabIndex = 12;
      this.lblSupportText1.Text = "This sample application uses the Xceed Grid for .NET control from Xceed Software Inc. If you wish to use this control in your own applications, please download the free trial version.";
      this.lblSupportText1.Click += new System.EventHandler( this.AboutBox_Click );
      // 
      // lblXceedGridNetHome
      // 
      this.lblXceedGridNetHome.AutoSize = true;
      this.lblXceedGridNetHome.BackColor = System.Drawing.Color.Transparent;
      this.lblXceedGridNetHome.ForeColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lblXceedGridNetHome.Location = new System.Drawing.Point( 32, 248 );
      this.lblXceedGridNetHome.Name = "lblXceedGridNetHome";
      this.lblXceedGridNetHome.Size = new System.Drawing.Size( 189, 14 );
      this.lblXceedGridNetHome.TabIndex = 13;
      this.lblXceedGridNetHome.Text = "Xceed Grid for .NET home page:";
      this.lblXceedGridNetHome.Click += new System.EventHandler( this.AboutBox_Click );
      // 
      // lnkXceedGridNetHome
      // 
      this.lnkXceedGridNetHome.AutoSize = true;
      this.lnkXceedGridNetHome.BackColor = System.Drawing.Color.Transparent;
      this.lnkXceedGridNetHome.ForeColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lnkXceedGridNetHome.LinkColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lnkXceedGridNetHome.Location = new System.Drawing.Point( 40, 272 );
      this.lnkXceedGridNetHome.Name = "lnkXceedGridNetHome";
      this.lnkXceedGridNetHome.Size = new System.Drawing.Size( 260, 14 );
      this.lnkXceedGridNetHome.TabIndex = 15;
      this.lnkXceedGridNetHome.TabStop = true;
      this.lnkXceedGridNetHome.Text = "http://www.componentvendor.example/products/GridNet";
      this.lnkXceedGridNetHome.VisitedLinkColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lnkXceedGridNetHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.lnkXceedGridNetHome_LinkClicked );
      // 
      // lblXceedHome
      // 
      this.lblXceedHome.AutoSize = true;
      this.lblXceedHome.BackColor = System.Drawing.Color.Transparent;
      this.lblXceedHome.ForeColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lblXceedHome.Location = new System.Drawing.Point( 32, 296 );
      this.lblXceedHome.Name = "lblXceedHome";
      this.lblXceedHome.Size = new System.Drawing.Size( 166, 14 );
      this.lblXceedHome.TabIndex = 16;
      this.lblXceedHome.Text = "Xceed Software home page:";
      this.lblXceedHome.Click += new System.EventHandler( this.AboutBox_Click );
      // 
      // lnkXceedHome
      // 
      this.lnkXceedHome.AutoSize = true;
      this.lnkXceedHome.BackColor = System.Drawing.Color.Transparent;
      this.lnkXceedHome.ForeColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lnkXceedHome.LinkColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lnkXceedHome.Location = new System.Drawing.Point( 40, 320 );
      this.lnkXceedHome.Name = "lnkXceedHome";
      this.lnkXceedHome.Size = new System.Drawing.Size( 157, 14 );
      this.lnkXceedHome.TabIndex = 17;
      this.lnkXceedHome.TabStop = true;
      this.lnkXceedHome.Text = "http://www.componentvendor.example";
      this.lnkXceedHome.VisitedLinkColor = System.Drawing.Color.FromArgb( 37, 59, 149 );
      this.lnkXceedHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.lnkXceedHome_LinkClicked );
      // 
      // AboutBox
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size( 6, 14 );
      this.BackgroundImage = ( (System.Drawing.Image)( resources.GetObject( "$this.BackgroundImage" ) ) );
      this.ClientSize = new System.Drawing.Size( 474, 368 );
      this.Controls.AddRange( new System.Windows.Forms.Control[] {
                                                                   this.lnkXceedHome,
                                                                   this.lblXceedHome,
                                                                   this.lnkXceedGridNetHome,
                                                                   this.lblXceedGridNetHome,
                                                                   this.lblSupportText1,
                                                                   this.lblVersion,
                                                                   this.lblCopyright,
                                                                   this.lblProduct} );
      this.Font = new System.Drawing.Font( "Verdana", 8.25F, ( (System.Drawing.FontStyle)( System.Drawing.FontStyle.Regular ) ), System.Drawing.GraphicsUnit.Point, ( (System.Byte)( 0 ) ) );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutBox";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "About Xceed Grid Arkanoid";
      this.Click += new System.EventHandler( this.AboutBox_Click );
      this.Load += new System.EventHandler( this.AboutBox_Load );
      this.ResumeLayout( false );
    }
    #endregion

    #region Methods

    /// <summary>
    /// Hooked to the form and every plain label but not to the link labels, so following a link
    /// leaves the dialog open.
    /// </summary>
    private void AboutBox_Click( object sender, System.EventArgs e )
    {
      this.Close();
    }

    private void AboutBox_Load( object sender, System.EventArgs e )
    {
      lblVersion.Text += this.GetType().Assembly.GetName().Version.ToString();
    }

    private void lnkXceedGridNetHome_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )
    {
      // The address is repeated here, not read from the link text; change both together.
      System.Diagnostics.Process.Start( "http://www.componentvendor.example/products/GridNet" );
    }

    private void lnkXceedHome_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )
    {
      System.Diagnostics.Process.Start( "http://www.componentvendor.example" );
    }
    #endregion
  }
}
