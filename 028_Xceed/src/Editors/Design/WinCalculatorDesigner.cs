/*
 * Design-time behaviour for the calculator control. It offers an About verb, hides the designer
 * grid, and lets only the bottom and right edges be resized. It keeps a component change service
 * whose setter moves the ComponentChanged subscription to each new service. It also builds unique
 * component names from a base name by filtering characters and appending a number.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Text;

namespace Xceed.Editors.Design
{
  internal class WinCalculatorDesigner : ParentControlDesigner
  {
    #region Constructors

    public WinCalculatorDesigner()
      :base()
    {
      Licenser.Unlock();
    }

    #endregion Constructors

    #region Public Properties

    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = new DesignerVerbCollection();

        verbs.AddRange( new DesignerVerb[] { new DesignerVerb( "About...", new EventHandler( this.WinCalculatorDesigner_About ) )});        

        return verbs;
      }
    }

    public override SelectionRules SelectionRules
    {
      get
      {
        // Clears the top and left sizing flags from whatever the base allows, so only the bottom
        // and right edges can be dragged.
        return base.SelectionRules & ~( SelectionRules.TopSizeable | SelectionRules.LeftSizeable );
      }
    }
    #endregion Public Properties

    #region Internal Properties

    [
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      Browsable( false ),
      DefaultValue( false )
    ]
    protected Size GridSize
    {
      get
      {
        return Size.Empty;
      }
      set
      {
      }
    }

    [
      Browsable( false ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      DefaultValue( false )
    ]
    protected override bool DrawGrid
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    #endregion Internal Properties

    #region Protected Methods

    protected override void PostFilterProperties(IDictionary properties)
    {
      // These removals keep the grid settings out of the property grid.
      properties.Remove( "DrawGrid" );
      properties.Remove( "GridSize" );

      base.PostFilterProperties(properties);
    }

    public override void Initialize(System.ComponentModel.IComponent component)
    {
      base.Initialize (component);

      // Assigning through the property setter also subscribes the ComponentChanged handler.
      ComponentChangeService = ( IComponentChangeService )GetService( typeof( IComponentChangeService ) );
    }

    /// <summary>
    /// Produces a name not yet used in the host container. For example, "My Calc-2" becomes
    /// "MyCalc2", then "myCalc2". With trailingNumber set and "myCalc21" taken, the loop tries
    /// "myCalc22". Without trailingNumber and "myCalc2" taken, it tries "myCalc21".
    /// </summary>
    protected string CreateComponentName( string baseName, bool trailingNumber )
    {
      if ( baseName == null)
      {
        throw new ArgumentNullException( "baseName" );
      }

      Debug.WriteLine( "create component name called for " + baseName );

      IDesignerHost designerHost = ( IDesignerHost )GetService( typeof( IDesignerHost ) );

      if ( designerHost == null )
      {
        throw new Exception( "Internal error designerHost is null." );
      }

      string newBaseName = MakeValidName( baseName );

      if ( newBaseName.Length == 0)
      {
        throw new Exception( "Internal error in the designer. (34)" );
      }

      if ( Char.IsLetter( newBaseName, 0 ) && Char.IsUpper( newBaseName, 0 ) )
      {
        newBaseName = newBaseName.Substring( 0, 1 ).ToLower() + newBaseName.Substring( 1 );
      }

      // 1) First try with no decorations.
      //
      string validNameCandidate = newBaseName;
      int i = 0;
      if ( trailingNumber )
      {
        validNameCandidate += "1";
        i = 1;
      }

      // A name lookup in the container returns null when no component has that name, which ends
      // the search.
      while ( designerHost.Container.Components[validNameCandidate] != null )
      {
        i ++;
        // 2) Now, try with an increasing number postfixed, starting with 1.
        //

        validNameCandidate = newBaseName + i.ToString();
      }

      return validNameCandidate;
    }

    public IComponentChangeService ComponentChangeService
    {
      get
      {
        if ( m_changeService == null)
        {
          ComponentChangeService = ( IComponentChangeService )GetService( typeof( IComponentChangeService ) );
        }

        return m_changeService;
      }
      // Removes the handler from the current service before replacing it and adds it to the
      // resulting one. Setting the same service again therefore leaves exactly one subscription.
      set
      {
        if ( m_changeService != null )
        {
          m_changeService.ComponentChanged -= new ComponentChangedEventHandler( m_changeService_ComponentChanged );
        }


        if ( value != m_changeService )
        {
          m_changeService = value;
        }

        m_changeService.ComponentChanged += new ComponentChangedEventHandler( m_changeService_ComponentChanged );
      }
    }

    private void WinCalculatorDesigner_About( object sender, System.EventArgs e )
    {	  	
      new AboutBox().ShowDialog();
    }

    /// <summary>
    /// Keeps ASCII letters and underscores. A digit is kept only once some character is already
    /// kept, so "9Calc" becomes "Calc". A name with no usable characters yields an empty string,
    /// which CreateComponentName rejects.
    /// </summary>
    private string MakeValidName( string nameToValidate )
    {
      
      StringBuilder validName = new StringBuilder();
      foreach ( char c in nameToValidate.ToCharArray() )
      {
        if ( ( (c >= 'A') && ( c <= 'Z') )
          || ( (c >= 'a') && ( c <= 'z') )
          || ( c == '_' ) )
        {
          validName.Append( c );
        }
        else if ( ( (c >= '0') && ( c <= '9') )
          &&
          ( validName.Length > 0 ) )
        {
          validName.Append( c );
        }
      }

      Debug.WriteLine( "valid name is " + validName );
      return validName.ToString();
    }
    #endregion Protected Methods
    #region Private Methods

    private void m_changeService_ComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
    {
    }
    #endregion Private Methods

    #region Private Fields

    /// <summary>
    /// Backing field for ComponentChangeService; the getter fills it lazily from the designer's
    /// services when it is still null.
    /// </summary>
    private IComponentChangeService m_changeService;

    #endregion Private Fields

  }
}
