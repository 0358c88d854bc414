/*
 * Designer for the editor text boxes and base of the date picker and numeric text box designers.
 * Its verbs let a developer add plain side buttons or a drop-down button, reset or clear them, and
 * pick a mask through a dialog. Each verb creates or destroys components through the designer
 * host, so they are sited and persisted. CreateComponentName gives new buttons unused names in the
 * container, and AssociatedComponents reports the side buttons together with the text box. Grid
 * and snap properties are hidden from the property list.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// Derives from ParentControlDesigner so side buttons can be hosted as child components at design
  /// time.
  /// </summary>
  public class WinTextBoxDesigner : ParentControlDesigner
  {
    /// <summary>
    /// Raised around the verb handlers that create buttons or labels and cleared in their finally
    /// blocks.
    /// </summary>
    private bool m_addingTroughVerb;

    public WinTextBoxDesigner()
    {
      Licenser.Unlock();
    }

    /// <summary>
    /// Rebuilt on every read from the control's current state: Add drop down button appears only
    /// when DropDownButton is null and the reset verb only when it is set. Remove all buttons
    /// appears only when there are side buttons, and Set mask... for every control except a
    /// WinDatePicker.
    /// </summary>
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = new DesignerVerbCollection();

        WinTextBox box = ( WinTextBox )this.Component;

        verbs.Add( new DesignerVerb( "Add button", new EventHandler( this.WinTextBoxDesigner_AddButton ) ) );

        if( box.DropDownButton == null )
          verbs.Add( new DesignerVerb( "Add drop down button", new EventHandler( this.WinTextBoxDesigner_AddDropDownButton ) ) );
        else
          verbs.Add( new DesignerVerb( "Reset dropdown button appeareance", new EventHandler( this.WinTextBoxDesigner_ResetDropDownButton ) ) );

        if( box.SideButtons.Count > 0 )
          verbs.Add( new DesignerVerb( "Remove all buttons", new EventHandler( this.WinTextBoxDesigner_ClearButtons ) ) );

        if( !( box is WinDatePicker ) )
          verbs.Add( new DesignerVerb( "Set mask...", new EventHandler( this.WinTextBoxDesigner_SetupMask ) ) );

        verbs.Add( new DesignerVerb( "About...", new EventHandler( this.WinTextBoxDesigner_AboutVerb ) ) );

        return verbs;
      }
    }

    public override ICollection AssociatedComponents
    {
      get
      {
        ArrayList associatedComponents = new ArrayList();
        // Starts from the base list and appends SideButtons whenever one of its buttons is not yet
        // in the list, so the buttons are reported with the text box.
        associatedComponents.AddRange( base.AssociatedComponents );

        WinTextBoxBase textBox = (WinTextBoxBase)this.Component;
        foreach( object o in textBox.SideButtons )
        {
          if( ! associatedComponents.Contains( o ) )
          {
            associatedComponents.AddRange( textBox.SideButtons );
          }
        }
      
        return associatedComponents;
      }
    }

    /// <summary>
    /// Reports an empty size and ignores writes; PostFilterProperties drops it from the property
    /// list.
    /// </summary>
    [
    DefaultValue( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Browsable( false )
    ]
    protected Size GridSize
    {
      get
      {
        return Size.Empty;
      }
      set
      {
        // Nothing, cannot surface
      }
    }

    /// <summary>
    /// Pinned to false so no grid is drawn; writes are discarded.
    /// </summary>
    [
    DefaultValue( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Browsable( false )
    ]
    protected override bool DrawGrid
    {
      get
      {
        return false;
      }
      set
      {
        // Cannot surface
      }
    }

    protected bool AddingTroughVerb
    {
      get
      {
        return m_addingTroughVerb;
      }
      set
      {
        m_addingTroughVerb = value;
      }
    }

    protected override void PostFilterProperties( IDictionary properties )
    {
      properties.Remove( "DrawGrid" );
      properties.Remove( "GridSize" );
      // SnapToGrid is hidden as well as the two grid entries.
      properties.Remove( "SnapToGrid" );

      base.PostFilterProperties( properties );
    }
    
    /// <summary>
    /// Forwards to the base with no extra cleanup.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    /// <summary>
    /// Returns an unused container name: the base is filtered by MakeValidName, a leading uppercase
    /// letter is lowered, and a suffix is raised from 1 while the name is taken. WinButton yields
    /// winButton1, then winButton2 once winButton1 exists; derived designers call it with
    /// DropDownButton and get dropDownButton1.
    /// </summary>
    protected string CreateComponentName( string baseName, bool trailingNumber )
    {
      if( baseName == null )
        throw new System.ArgumentNullException( "baseName" );

      IDesignerHost designerHost = ( IDesignerHost )GetService( typeof( IDesignerHost ) );

      if( designerHost == null )
        throw new System.Exception( "Internal error designerHost is null." );

      string validName = this.MakeValidName( baseName );

      // Thrown when filtering leaves nothing, for example for a base made only of digits or
      // punctuation.
      if( validName.Length == 0 )
        throw new System.Exception( "Internal error in the grid designer. (34)" );

      if( char.IsLetter( validName, 0 ) && char.IsUpper( validName, 0 ) )
        validName = validName.Substring( 0, 1 ).ToLower() + validName.Substring( 1 );

      string nameToTest = validName;
      int suffix = 0;
      if( trailingNumber )
      {
        nameToTest += "1";
        suffix = 1;
      }

      while( designerHost.Container.Components[ nameToTest ] != null )
        nameToTest = validName + ( ++suffix ).ToString();

      return nameToTest;
    }

    /// <summary>
    /// ASCII letters and underscores are kept, digits only after a kept character, and everything
    /// else is dropped: _3 stays _3, while 3a becomes a.
    /// </summary>
    private string MakeValidName( string nameToValidate )
    {
      System.Text.StringBuilder validString = new System.Text.StringBuilder();

      foreach( char c in nameToValidate.ToCharArray() )
      {
        if( ( ( c >= 'A' ) && ( c <= 'Z' ) ) || ( ( c >= 'a' ) && ( c <= 'z' ) ) || ( c == '_' ) )
          validString.Append( c );
        else if( ( ( c >= '0' ) && ( c <= '9' ) ) && ( validString.Length > 0 ) )
          validString.Append( c );
      }

      return validString.ToString();
    }

    /// <summary>
    /// Creates a host-named label that shows its own name and puts it in the text box's parent,
    /// left of the box: with the box at (100, 40), a label 60 wide and a top dock padding of 2, the
    /// label lands at (40, 42).
    /// </summary>
    private void WinTextBoxDesigner_AddLabelLeft( object sender, EventArgs e )
    {
      WinTextBoxBase box = this.Component as WinTextBoxBase;

      this.m_addingTroughVerb = true;
      try
      {
        IDesignerHost designerHost = ( IDesignerHost )this.Component.Site.GetService( typeof( IDesignerHost ) );
        Label label = designerHost.CreateComponent( typeof( Label ) ) as Label;
        label.Text = label.Name;
        label.Location = box.Location;
        label.Location = new Point( box.Left - label.Width, box.Top + box.DockPadding.Top );
        box.Parent.Controls.Add( label );
      }
      finally
      {
        this.m_addingTroughVerb = false;
      }

    }

    /// <summary>
    /// Places a new label directly above the box, aligned with the box's left edge less its left
    /// dock padding: a box at (100, 40) with a label 23 high and a left padding of 2 puts the label
    /// at (98, 17).
    /// </summary>
    private void WinTextBoxDesigner_AddLabelTop( object sender, EventArgs e )
    {
      WinTextBoxBase box = this.Component as WinTextBoxBase;

      this.m_addingTroughVerb = true;
      try
      {
        IDesignerHost designerHost = ( IDesignerHost )this.Component.Site.GetService( typeof( IDesignerHost ) );
        Label label = designerHost.CreateComponent( typeof( Label ) ) as Label;
        label.Text = label.Name;
        WinTextBoxBase textBox = this.Component as WinTextBoxBase;
        label.Location = new Point( textBox.Left - textBox.DockPadding.Left, textBox.Top - label.Height );
        label.TextAlign = ContentAlignment.MiddleLeft;
        textBox.Parent.Controls.Add( label );
      }
      finally
      {
        this.m_addingTroughVerb = false;
      }

    }

    /// <summary>
    /// Replaces the drop-down button with a fresh one carrying the control's defaults, keeping its
    /// place among the side buttons.
    /// </summary>
    private void WinTextBoxDesigner_ResetDropDownButton( object sender, EventArgs e )
    {
      this.AddingTroughVerb = true;
      try
      {
        WinTextBox numericTextBox = ( WinTextBox )this.Component;

        IDesignerHost designerHost = ( IDesignerHost )this.Component.Site.GetService( typeof( IDesignerHost ) );
        String dropDownButtonName = this.CreateComponentName( "DropDownButton", true );
        WinButton dropDownButton = designerHost.CreateComponent( typeof( WinButton ), dropDownButtonName ) as WinButton;
        numericTextBox.SetDropDownButtonDefaults( dropDownButton );

        WinButton oldDropDownButton = numericTextBox.DropDownButton;
        if( oldDropDownButton != null )
        {
          // The new button is inserted at the old one's index before the old one is removed, so
          // IndexOf still finds it; with the old button at index 2, the new one takes index 2 and
          // the old one moves to 3 until it is removed.
          numericTextBox.SideButtons.Insert( numericTextBox.SideButtons.IndexOf( oldDropDownButton ), dropDownButton );
          numericTextBox.SideButtons.Remove( oldDropDownButton );
          // Destroying the old button raises ComponentRemoving, which in the date picker and
          // numeric designers sets DropDownButton to null while it still refers to the old button;
          // the assignment below must therefore come after this call.
          designerHost.DestroyComponent( oldDropDownButton );
        }
        else
          numericTextBox.SideButtons.Insert( 0, dropDownButton );

        numericTextBox.DropDownButton = dropDownButton;
      }
      finally
      {
        this.AddingTroughVerb = false;
      }
    }

    /// <summary>
    /// Offered only while DropDownButton is null; unlike the reset verb, it appends the new button
    /// at the end of SideButtons.
    /// </summary>
    private void WinTextBoxDesigner_AddDropDownButton( object sender, EventArgs e )
    {
      this.AddingTroughVerb = true;
      try
      {
        WinTextBox numericTextBox = ( WinTextBox )this.Component;

        IDesignerHost designerHost = ( IDesignerHost )this.Component.Site.GetService( typeof( IDesignerHost ) );
        String dropDownButtonName = this.CreateComponentName( "DropDownButton", true );
        WinButton dropDownButton = designerHost.CreateComponent( typeof( WinButton ), dropDownButtonName ) as WinButton;
        numericTextBox.SetDropDownButtonDefaults( dropDownButton );

        numericTextBox.SideButtons.Add( dropDownButton );
        numericTextBox.DropDownButton = dropDownButton;
      }
      finally
      {
        this.AddingTroughVerb = false;
      }
    }

    /// <summary>
    /// Adds a sited WinButton docked to the right of the box, with validation off when it takes
    /// focus.
    /// </summary>
    private void WinTextBoxDesigner_AddButton( object sender, EventArgs e )
    {
      WinTextBoxBase box = ( WinTextBoxBase )this.Component;

      this.m_addingTroughVerb = true;
      try
      {
        IDesignerHost designerHost = ( IDesignerHost )this.Component.Site.GetService( typeof( IDesignerHost ) );
        string buttonName = this.CreateComponentName( "WinButton", true );
        Control button = designerHost.CreateComponent( typeof( WinButton ), buttonName ) as Control;
        button.Dock = DockStyle.Right;
        // The name from CreateComponentName starts with the nine characters winButton, so the
        // caption is the numeric suffix: winButton3 gets the text 3.
        button.Text = button.Name.Substring( 9, button.Name.Length - 9 );
        button.CausesValidation = false;

        (( IList )(( WinTextBoxBase )this.Component).SideButtons).Add( button );
      }
      finally
      {
        this.m_addingTroughVerb = false;
      }

    }

    /// <summary>
    /// Does nothing when no control is attached. The dialog is seeded from the TextBoxArea, and the
    /// mask is applied only on OK, inside a changing/changed pair on the TextBoxArea property.
    /// </summary>
    private void WinTextBoxDesigner_SetupMask( object sender, EventArgs e )
    {
      if( this.Control != null )
      {
        MaskSelector dialog = new MaskSelector();
        TextBoxArea box = ( this.Control as WinTextBoxBase ).TextBoxArea;
        dialog.SetEditorProps( box );

        dialog.ShowDialog();

        if( DialogResult.OK == dialog.DialogResult )
        {
          IComponentChangeService changeService = this.GetService( typeof( IComponentChangeService ) ) as IComponentChangeService;
          PropertyDescriptor propertyToChange = TypeDescriptor.GetProperties( this.Component )[ "TextBoxArea" ];
          changeService.OnComponentChanging( this.Component, propertyToChange );
          // The chosen mask is applied to an emptied editor, so no earlier mask or text carries
          // into it.
          box.Mask = string.Empty;
          box.RawText = string.Empty;
          box.Text = string.Empty;
          TypeDescriptor.GetProperties( box )[ "Mask" ].SetValue( box, dialog.ChosenMask );
          changeService.OnComponentChanged( this.Component, propertyToChange, null, null );
        }

      }
    }

    /// <summary>
    /// Destroys every side button through the designer host, which also removes it from the
    /// container; the buttons are first copied to an array so the loop does not walk SideButtons
    /// while it shrinks.
    /// </summary>
    private void WinTextBoxDesigner_ClearButtons( object sender, EventArgs e )
    {
      IDesignerHost designerHost = ( IDesignerHost )this.Component.Site.GetService( typeof( IDesignerHost ) );
      WinTextBoxBase box = ( WinTextBoxBase )this.Component;
      WinButton[] buttons = new WinButton[ box.SideButtons.Count ];
      box.SideButtons.CopyTo( buttons, 0 );

      // It is important to enumerate them in reverse order since
      // their index property is changed when they are removed (Destroyed).
      for( int i = buttons.GetLength( 0 ) - 1; i >= 0; i-- )
        designerHost.DestroyComponent( buttons[ i ] );
    }

    private void WinTextBoxDesigner_AboutVerb( object sender, EventArgs e )
    {
      // Shows the About box modally.
      new AboutBox().ShowDialog();
    }
  }
}
