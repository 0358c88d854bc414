using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// Calculator designer that hides grid options and allows resizing only from the bottom and right
  /// edges.
  /// </summary>
  internal class WinCalculatorDesigner : ParentControlDesigner
  {
    private IComponentChangeService m_changeService = null;

    public WinCalculatorDesigner()
    {
      Licenser.Unlock();
    }

    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = new DesignerVerbCollection();
        verbs.AddRange( new DesignerVerb[] 
        {
          new DesignerVerb("About...", new System.EventHandler( WinCalculatorDesigner_About ) )
        } );

        return verbs;
      }
    }

		public override SelectionRules SelectionRules
		{
			get
			{
				// Top and left sizing are removed so the control can only grow or shrink from its
				// bottom-right corner.
				return base.SelectionRules & ~( SelectionRules.TopSizeable | SelectionRules.LeftSizeable );
			}
		}

    #region Unused properties

    [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		[System.ComponentModel.Browsable( false )]
		[System.ComponentModel.DefaultValue( false )]
		protected Size GridSize
		{
			get { return Size.Empty; }
			set {}
		}

		[System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		[System.ComponentModel.Browsable( false )]
		[System.ComponentModel.DefaultValue( false )]
		protected override bool DrawGrid
		{
			get
			{
				return false;
			}
			set {}
		}
    #endregion
    
    /// <summary>
    /// The grid properties are taken out so they do not appear in the property grid.
    /// </summary>
    protected override void PostFilterProperties( System.Collections.IDictionary properties )
    {
      properties.Remove( "DrawGrid" );
      properties.Remove( "GridSize" );

      base.PostFilterProperties( properties );
    }

    public override void Initialize( System.ComponentModel.IComponent component )
    {
      base.Initialize( component );
      // Goes through the property setter so the ComponentChanged handler is attached straight
      // away.
      this.ComponentChangeService = ( IComponentChangeService )this.GetService( typeof( IComponentChangeService ) );
    }

    // Define a method to create a valid, unique name for a new component from 
    // a valid identifier string.
    /// <summary>
    /// Determines the names to use for the components that are created.  Clease the name to check and
    /// make sure that it doesn't conflict with another component already in the project.
    /// If the name is not unique, increment and check it again, until a unique name is found.
    /// </summary>
    protected string CreateComponentName( string baseName, bool trailingNumber )
    {
      //Input Errors
      if( baseName == null )
      {
        throw new System.ArgumentNullException( "baseName" );
      }

      //Retrieve the associated Designer Host service
      IDesignerHost designerHost = ( IDesignerHost )this.GetService( typeof( IDesignerHost ) );

      if( designerHost == null )
      {
        throw new System.Exception( "Internal error designerHost is null." );
      }

      //Modify the name that was passed, to trim out any invalid characters.
      string name = MakeValidName( baseName );

      //Name resolves to blank
      if( name.Length == 0 )
      {
        // Thrown when no letter or underscore survives cleaning, for example with baseName "123".
        throw new System.Exception( "Internal error in the designer. (34)" );
      }

      //Start the Control name with a lower Case.
      if( ( char.IsLetter( name, 0 ) ) && ( char.IsUpper( name, 0 ) ) )
        name = name.Substring( 0, 1 ).ToLower() + name.Substring( 1 );

      //Change the name, if appropriate
      string retVal = name;

      int counter = 0;

      // With trailingNumber the first name tried is name + "1"; without it the plain name is tried
      // first and numbering starts at 1.
      if( trailingNumber )
      {
        retVal += "1";
        counter = 1;
      }

      //Do a case insenstive comparison of the newname
      //against what is already in the container.
      while( designerHost.Container.Components[ retVal ] != null )
      {
        counter++;
        retVal = name + counter.ToString();
      }

      return retVal;
    }

    public IComponentChangeService ComponentChangeService
    {
      get
      {
        if( this.m_changeService == null )
          this.ComponentChangeService = ( IComponentChangeService )this.GetService( typeof( IComponentChangeService ) );

        return this.m_changeService;
      }
      set
      {
        // If we have been hooked for events from another change service, remove
        // the "link" to the old service before linking to the new one.
        if( this.m_changeService != null )
          this.m_changeService.ComponentChanged -= new ComponentChangedEventHandler( m_changeService_ComponentChanged );

        if( value != m_changeService )
          this.m_changeService = value;

        // A null value would throw here, because the handler is attached without a null check.
        this.m_changeService.ComponentChanged += new ComponentChangedEventHandler( m_changeService_ComponentChanged );
      }
    }

    private void WinCalculatorDesigner_About( object sender, System.EventArgs e )
    {
      AboutBox abb = new AboutBox();
      abb.ShowDialog();
    }

    /// <summary>
    /// Keeps ASCII letters and underscores, and digits only once something has been kept, so the
    /// result never starts with a digit; "9a-1" gives "a1".
    /// </summary>
    private string MakeValidName( string nameToValidate )
    {
      System.Text.StringBuilder validName = new StringBuilder();

      //Remove all unacceptable Control name characters
      foreach( char curChar in nameToValidate.ToCharArray() )
      {
        // valid Control name characters
        if( ( ( curChar >= 'A' ) && ( curChar <= 'Z' ) ) ||
          ( ( curChar >= 'a' ) && ( curChar <= 'z' ) ) ||
          ( curChar == '_' ) )
        {
          validName.Append( curChar );
        } // Handle 0-9
        else if( ( ( curChar >= '0' ) && ( curChar <= '9' ) ) && ( validName.Length > 0 ) )
        {
          validName.Append( curChar );
        }
      } //foreach

      return validName.ToString();
    }

    private void m_changeService_ComponentChanged( object sender, ComponentChangedEventArgs e )
    {
    }
  }//Class WinCalculatorDesigner
}//Namespace
