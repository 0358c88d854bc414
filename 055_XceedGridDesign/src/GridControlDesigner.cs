/*
 * Supplies design-time behaviour for a GridControl by forwarding almost all work to a
 * GridControlEditor. Initialize creates that editor only for non-inherited components, registers
 * it in the shared AllEditors table keyed by the component, and hands it the host's designer
 * services. Dispose removes the entry again. Verbs, OnSetComponentDefaults and hit testing all
 * check for a missing editor and fall back to neutral results. The verb handlers reach the editor
 * directly, and they are only offered once the editor exists. PreFilterProperties rewrites the
 * DataSource property's attributes according to the running runtime version.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;

namespace Xceed.Grid.Design
{
  internal class GridControlDesigner : System.Windows.Forms.Design.ControlDesigner
	{
    public static readonly string RegistryBasePath =
      "Software\\Xceed Software\\Xceed Grid for WinForms\\4.3";
    public static readonly string RegistryDesignerPath =
      RegistryBasePath + "\\Designer";
    /// <summary>
    /// Stays null for inherited components and before Initialize, which Verbs,
    /// OnSetComponentDefaults and InternalGetHitTest test for.
    /// </summary>
    private GridControlEditor m_editor = null;
    /// <summary>
    /// Menu shown by the "Add row..." verb; it is created together with the editor and bound to it.
    /// </summary>
    private AddRowContextMenu m_addRowMenu = null;

		/// <summary>
		/// Both licensers are unlocked on construction, before Initialize creates any editor.
		/// </summary>
		public GridControlDesigner() : base()
		{
			Xceed.Grid.Licenser.Unlock();
			Xceed.Editors.Licenser.Unlock();
		}
			
		public override System.ComponentModel.Design.DesignerVerbCollection Verbs
		{
			get
			{
        // ComponentDesigner.Verbs return an empty DesignerVerbCollection (and not null)
        // if either disposed or uninitialized.
				if( m_editor == null )
          return new DesignerVerbCollection();
        
        // A new collection is built on every get, so the offered verbs follow the editor's current
        // state rather than a cached list.
        DesignerVerbCollection verbs = new DesignerVerbCollection();

        verbs.AddRange( new DesignerVerb[] 
          {
            new DesignerVerb( "Add column (unbound)", 
              new EventHandler( this.GridDesigner_AddColumn ) ),
            new DesignerVerb( "Add group", 
              new EventHandler( this.GridDesigner_AddGroupVerb ) ),
            new DesignerVerb( "Add row...", 
              new EventHandler( this.GridDesigner_AddRowVerb ) ),
            new DesignerVerb("Add data row style", 
              new EventHandler( this.GridDesigner_AddDataRowStyle ) ),
            new DesignerVerb("Apply style sheet...", 
              new EventHandler( this.GridDesigner_ShowStyles ) ),
						new DesignerVerb("Add detail grid",
							new EventHandler( this.GridDesigner_AddDetailGrid ) ),
          }
        );

        // Only one of the two section verbs is offered, so the menu acts as a toggle: with
        // sections visible the user sees "Hide empty sections", and after choosing it the next get
        // offers "Show empty sections".
        if( m_editor.EmptySectionsVisible == true )
        {
          verbs.Add( new DesignerVerb( "Hide empty sections", 
            new EventHandler( this.GridDesigner_HideEmptySections ) ) );
        }
        else
        {
          verbs.Add( new DesignerVerb( "Show empty sections", 
            new EventHandler( this.GridDesigner_ShowEmptySections ) ) );
        }

				// The restore verb appears only while the editor reports no component for the
				// grid's current DataRowTemplate.
				if( m_editor.GridElementComponentExist( ((GridControl)this.Control).DataRowTemplate ) == false )
				{
					verbs.Add( new DesignerVerb( "Restore DataRowTemplate component", 
						new EventHandler( this.GridDesigner_RestoreDataRowTemplate ) ) );
				}

				verbs.Add( new DesignerVerb( "About...", 
					new EventHandler( this.GridDesigner_AboutVerb ) ) );

        return verbs;
			}
		}

    public override System.Collections.ICollection AssociatedComponents
    {
      get
      {
        // Lists the grid's sub-elements so the design environment handles them together with the
        // grid, for example when copying it. Collections are added with AddRange, while the single
        // DataRowTemplate is added as one item.
        ArrayList resultList = new ArrayList();

        resultList.AddRange( ( ( GridControl )Component ).DetailGridTemplates );

        resultList.AddRange( ( ( GridControl )Component ).Columns );
        resultList.AddRange( ( ( GridControl )Component ).FixedHeaderRows );
        resultList.AddRange( ( ( GridControl )Component ).HeaderRows );
        resultList.AddRange( ( ( GridControl )Component ).GroupTemplates );
        resultList.AddRange( ( ( GridControl )Component ).FooterRows );
        resultList.AddRange( ( ( GridControl )Component ).FixedFooterRows );
        resultList.AddRange( ( ( GridControl )Component ).DataRowTemplateStyles );
        resultList.Add( ( ( GridControl )Component ).DataRowTemplate );

        return resultList;
      }
    }

    public override void OnSetComponentDefaults()
    {
      // ComponentDesigner.OnSetComponentDefaults will assert if m_editor is disposed or 
      // not initialized (bahaviour not documented).

      // Note that this method will be called at the right time but will
      // not be called on the current GridControl component.
      if( m_editor == null )
        return;

      // Builds the grid's starting rows through the editor when a new grid is dropped.
      m_editor.CreateDefaultRows();
    }

		public override void Initialize( System.ComponentModel.IComponent component )
		{
			base.Initialize( component );

			// An inherited grid gets no editor and no registry entry, so it shows no verbs and
			// passes mouse input through.
			if( this.Inherited == false )
			{
				m_editor = new GridControlEditor( this );
				// Hashtable.Add throws if the component is already a key, so each component must
				// be removed in Dispose before it can be registered again.
				AllEditors.Editors.Add( component, m_editor );

        m_editor.SelectionService = 
          ( ISelectionService )this.GetService( typeof( ISelectionService ) );

        m_editor.DesignerHost = 
          ( IDesignerHost )this.GetService( typeof(IDesignerHost ) );

        m_editor.ComponentChangeService = 
          ( IComponentChangeService )this.GetService( typeof( IComponentChangeService ) );

        m_editor.DesignerLoader = 
          ( IDesignerLoaderService )this.GetService( typeof( IDesignerLoaderService ) );

        m_editor.UIService = 
          ( IUIService )this.GetService( typeof( IUIService ) );

        m_editor.MenuCommandService = 
          ( IMenuCommandService )base.GetService(typeof(IMenuCommandService) );

				// Child controls are hooked before the add-row menu exists; the menu only needs
				// the editor reference set afterwards.
				HookChildControls( m_editor );

				m_addRowMenu = new AddRowContextMenu();
				m_addRowMenu.GridControlEditor = m_editor;
			}
		}

    /// <summary>
    /// The point argument is ignored; the live Cursor.Position in screen coordinates is tested
    /// instead. True lets the grid handle the mouse. Without an editor, outside the grid's client
    /// area, over a child control, or over any element other than a RowSelectorPane, the result is
    /// true. Over a RowSelectorPane, or where no element is found, it is false and the designer
    /// keeps the input.
    /// </summary>
    public bool InternalGetHitTest( Point point )
    {
      if( m_editor == null )
        return true;

      // Do not assert if mouse is out side igridcontrolder bounds
      if( ! m_editor.IDEGridControl.RectangleToScreen( m_editor.IDEGridControl.ClientRectangle ).Contains( Cursor.Position ) )
        return true;

      // Ignores point over control over the gridcontrol (example: valuecombo)
      foreach( Control childControl in m_editor.IDEGridControl.Controls )
      {
        if( childControl.RectangleToScreen( childControl.ClientRectangle ).Contains( Cursor.Position ) )
          return true;
      }

      // The screen cursor position is converted to grid client coordinates before looking up the
      // element beneath it.
      VisualGridElement element = m_editor.IDEGridControl.GetVisualGridElementAtPoint( m_editor.IDEGridControl.PointToClient( Cursor.Position ) );

      // Do not assert if Asserted Element is a RowSelkectorPane
      if( element != null )
        return ! ( element is RowSelectorPane );

      return false;
    }

		protected override bool GetHitTest( Point point )
		{
			return InternalGetHitTest( point );
		}
		
    protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				// Hashtable.Remove ignores keys that are not present, so inherited grids that were
				// never registered are handled too.
				AllEditors.Editors.Remove( this.Component );
			}

			base.Dispose( disposing );
		}

		protected override void PreFilterProperties( IDictionary properties )
		{
			base.PreFilterProperties( properties );

			// Environment.Version reports the runtime version, which decides which attributes
			// replace those on DataSource.
			Version version = System.Environment.Version;
			// On runtime 2 and later, DataSource takes the attributes declared on IListSource.
			// Older runtimes get DataSourceConverter instead, loaded from the System.Design
			// assembly that ComponentDesigner comes from.
			if( version.Major >= 2 )
			{
				Attribute[] dataSourceAttrib;
				// The attributes declared on IListSource are copied into an Attribute array so
				// they can be applied to the DataSource descriptor.
				object[] attribs = typeof( IListSource ).GetCustomAttributes( false );
				dataSourceAttrib = new Attribute[ attribs.Length ];
				for( int i = 0; i < attribs.Length; i++ )
					dataSourceAttrib[ i ] = attribs[ i ] as Attribute;

				// The entry is replaced by a descriptor that is based on the existing one, with
				// the chosen attributes added.
				properties[ "DataSource" ] = 
					TypeDescriptor.CreateProperty( typeof( GridControl ),
					( PropertyDescriptor )properties[ "DataSource" ], dataSourceAttrib );
			}
			else
			{
        // The converter is named by a string, and the assembly part is taken from
        // ComponentDesigner's own assembly so it resolves to the same design assembly.
        Attribute dataSourceAttrib = new TypeConverterAttribute(
          "System.Windows.Forms.Design.DataSourceConverter, " + typeof( ComponentDesigner ).Assembly.FullName );
				properties[ "DataSource" ] = 
					TypeDescriptor.CreateProperty( typeof( GridControl ),
					( PropertyDescriptor )properties[ "DataSource" ], dataSourceAttrib );
			}
		}

    private void GridDesigner_AboutVerb(object sender, EventArgs e)
    {
      AboutBox aboutBox = new AboutBox();
      aboutBox.ShowDialog();
    }

    private void GridDesigner_AddGroupVerb(object sender, EventArgs e)
    {
      m_editor.AddGroup();
    }

    private void GridDesigner_AddRowVerb( object sender, EventArgs e)
    {
			// Shows the add-row menu that Initialize bound to this editor.
			m_editor.ShowContextMenu( m_addRowMenu );
    }

    private void GridDesigner_AddColumn(object sender, EventArgs e)
    {
      // Passing null for both arguments adds an unbound column with the editor's own defaults.
      m_editor.InsertColumn( null, null );
    }

    private void GridDesigner_AddDataRowStyle(object sender, EventArgs e)
    {
      m_editor.AddDataRowStyle();
    }

		private void GridDesigner_AddDetailGrid(object sender, EventArgs e)
		{
			m_editor.AddDetailGrid();
		}

    private void GridDesigner_ShowStyles(object sender, EventArgs e)
    {
      StyleEditor styleEditor = new StyleEditor();
      StyleSheet styleSheet = 
        styleEditor.ShowDialog( this.Control as IWin32Window );
      
      // A null result from the dialog leaves the grid unchanged.
      if( styleSheet != null )
        m_editor.ApplyStyleSheet( styleSheet );
    }

		private void GridDesigner_RestoreDataRowTemplate(object sender, EventArgs e)
		{
			m_editor.RestoreDataRowTemplateComponent( false );
		}

    private void GridDesigner_HideEmptySections( object sender, EventArgs e )
    {
      m_editor.EmptySectionsVisible = false;
      // Selecting the parent and then the grid moves the selection away and back, so the grid is
      // selected anew after the visibility change.
      m_editor.SelectComponent( this.Control.Parent, true );
      m_editor.SelectComponent( this.Control, true );
    }


    private void GridDesigner_ShowEmptySections(object sender, EventArgs e)
    {
      m_editor.EmptySectionsVisible = true;
      // Same reselection as when hiding, so the grid is selected anew after the sections are
      // shown.
      m_editor.SelectComponent( this.Control.Parent, true );
      m_editor.SelectComponent( this.Control, true );
    }
	}
}
