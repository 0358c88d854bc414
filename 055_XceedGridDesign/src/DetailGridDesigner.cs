/*
 * Forms-designer designer for DetailGrid components. Its verbs and helpers reach the
 * GridControlEditor by looking up the detail grid's GridControl in AllEditors.Editors and then
 * forward the work to it. AssociatedComponents gathers the detail grid's columns, header and
 * footer rows, data row styles, DataRowTemplate, data rows and nested detail grid templates.
 * PreFilterProperties replaces the DataSource property descriptor with one whose attributes depend
 * on the runtime version.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace Xceed.Grid.Design
{
  internal class DetailGridDesigner : GridElementDesigner
  {
    private AddRowContextMenu m_addRowMenu;

    /// <summary>
    /// The verb collection is rebuilt on every read. The restore verb is added only when the
    /// DataRowTemplate is no longer among the grid element components.
    /// </summary>
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = new DesignerVerbCollection();

        verbs.AddRange( new DesignerVerb[] {
          new DesignerVerb( "Add column (unbound)", new EventHandler( this.DetailGridDesigner_AddColumn ) ),
          new DesignerVerb( "Add detail grid", new EventHandler( this.DetailGridDesigner_AddDetailGridVerb ) ),
          new DesignerVerb( "Add data row style", new EventHandler( this.DetailGridDesigner_AddDataRowStyle ) ),
          new DesignerVerb( "Add group", new EventHandler( this.DetailGridDesigner_AddGroupVerb ) ),
          new DesignerVerb( "Add row...", new EventHandler( this.DetailGridDesigner_AddRowVerb ) ) } );

        if( !this.Editor.GridElementComponentExist( ( ( DetailGrid )this.Component ).DataRowTemplate ) )
          verbs.Add( new DesignerVerb( "Restore DataRowTemplate component", new EventHandler( this.DetailGridDesigner_RestoreDataRowTemplate ) ) );

        return verbs;
      }
    }

    /// <summary>
    /// A new list is built on every read, and the DataRowTemplate is added as a single entry among
    /// the collections. The GroupBase casts reach HeaderRows and FooterRows.
    /// </summary>
    public override ICollection AssociatedComponents
    {
      get
      {
        ArrayList associatedComponents = new ArrayList();

        associatedComponents.AddRange( ( ( DetailGrid )this.Component ).Columns );
        associatedComponents.AddRange( ( ( GroupBase )( DetailGrid )this.Component ).HeaderRows );
        associatedComponents.AddRange( ( ( GroupBase )( DetailGrid )this.Component ).FooterRows );
        associatedComponents.AddRange( ( ( DetailGrid )this.Component ).DataRowTemplateStyles );
        associatedComponents.Add( ( ( DetailGrid )this.Component ).DataRowTemplate );
        associatedComponents.AddRange( ( ( DetailGrid )this.Component ).DataRows );
        associatedComponents.AddRange( ( ( DetailGrid )this.Component ).DetailGridTemplates );

        return associatedComponents;
      }
    }

    protected override void PreFilterProperties( System.Collections.IDictionary properties )
    {
      base.PreFilterProperties( properties );

      Version osVersion = Environment.Version;

      // On runtime 2 or later the DataSource property takes the attributes declared on
      // IListSource; earlier runtimes get an explicit DataSourceConverter from the loaded
      // System.Design assembly.
      if( osVersion.Major >= 2 )
      {
        // We reuse the attributes declared on IListSource.
        object[] attributesArray = typeof( IListSource ).GetCustomAttributes( false );

        // Covert the array of objects (attributes) into an array of attributes.
        Attribute[] attributesAttr = new Attribute[ attributesArray.Length ];
        // Each entry is converted with "as", so an entry that is not an Attribute would become
        // null.
        for( int i = 0; i < attributesArray.Length; i++ )
        {
          attributesAttr[ i ] = ( attributesArray[ i ] as Attribute );
        }

        // The existing DataSource descriptor is replaced by a copy for DetailGrid that carries
        // these attributes.
        properties[ "DataSource" ] = TypeDescriptor.CreateProperty(
          typeof( DetailGrid ), ( PropertyDescriptor )properties[ "DataSource" ], attributesAttr );
      }
      else
      {
        // The converter type name is qualified with the full name of the assembly that contains
        // ComponentDesigner, so the type is resolved from that assembly.
        Attribute dataSourceConverterAttr =
          new TypeConverterAttribute(
          "System.Windows.Forms.Design.DataSourceConverter, " +
          typeof( ComponentDesigner ).Assembly.FullName );

        properties[ "DataSource" ] = TypeDescriptor.CreateProperty(
          typeof( DetailGrid ), ( PropertyDescriptor )properties[ "DataSource" ], dataSourceConverterAttr );
      }
    }

    private GridControl GridControl
    {
      get
      {
        return ( ( GridElement )( DetailGrid )this.Component ).GridControl;
      }
    }

    /// <summary>
    /// Throws when the component has no GridControl. It returns null when the lookup holds no
    /// GridControlEditor for that grid.
    /// </summary>
    private GridControlEditor Editor
    {
      get
      {
        GridControl gridControl = this.GridControl;

        if( gridControl == null )
          throw new System.Exception( "Internal error in the grid designer. (68)" );

        return AllEditors.Editors[ gridControl ] as GridControlEditor;
      }
    }

    private void DetailGridDesigner_AddDataRowStyle( object sender, System.EventArgs e )
    {
      this.Editor.AddDataRowStyle( ( DetailGrid )this.Component );
    }

    /// <summary>
    /// AddDetailGrid and AddGroup take no argument, so the editor decides where to add rather than
    /// this designer's component.
    /// </summary>
    private void DetailGridDesigner_AddDetailGridVerb( object sender, System.EventArgs e )
    {
      this.Editor.AddDetailGrid();
    }

    private void DetailGridDesigner_RestoreDataRowTemplate( object sender, System.EventArgs e )
    {
      this.Editor.RestoreDataRowTemplateComponent( ( DetailGrid )this.Component, false );
    }

    private void DetailGridDesigner_AddGroupVerb( object sender, System.EventArgs e )
    {
      this.Editor.AddGroup();
    }

    private void DetailGridDesigner_AddRowVerb( object sender, System.EventArgs e )
    {
      // The menu is created on first use and reused afterwards, with its editor set only at
      // creation.
      if( m_addRowMenu == null )
      {
        m_addRowMenu = new AddRowContextMenu();
        m_addRowMenu.GridControlEditor = this.Editor;
      }

      this.Editor.ShowContextMenu( m_addRowMenu );
    }

    private void DetailGridDesigner_AddColumn( object sender, System.EventArgs e )
    {
      DetailGrid detailGrid = ( DetailGrid )this.Component;

      // Inserts an unbound column into this designer's detail grid.
      this.Editor.InsertColumn( detailGrid, null );
    }
  }
}
