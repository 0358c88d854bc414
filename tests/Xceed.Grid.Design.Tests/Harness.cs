using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Grid.Design.Tests
{
  /// <summary>
  /// The framework's own design surface (System.ComponentModel.Design.DesignSurface) with a form as
  /// its root: the designer host, selection, component-change and name-creation services the grid
  /// designers ask for. The grid's attributes name the design assembly with other versions, a
  /// versioned assembly name and a public key token; the resolver below maps those names to the
  /// assembly built here, as a designer's type resolution service would.
  /// </summary>
  internal sealed class DesignHost : IDisposable
  {
    static DesignHost()
    {
      AppDomain.CurrentDomain.AssemblyResolve += DesignHost.ResolveDesignAssembly;

      // Mono's ControlDesigner does not implement InheritanceAttribute (read by
      // GridControlDesigner.Initialize through Inherited) nor InitializeNewComponent; the grid gets
      // the same designer with those two answered.
      TypeDescriptor.AddAttributes( typeof( GridControl ), new DesignerAttribute( typeof( MonoGridControlDesigner ), typeof( IDesigner ) ) );
    }

    internal static Assembly ResolveDesignAssembly( object sender, ResolveEventArgs e )
    {
      string name = new AssemblyName( e.Name ).Name;

      if( name.StartsWith( "Xceed.Grid." ) && name.EndsWith( ".Design" ) )
        return typeof( GridControlDesigner ).Assembly;

      return null;
    }

    /// <summary>
    /// Makes sure the resolver is in place before a test resolves a type name.
    /// </summary>
    internal static void EnsureResolver()
    {
    }

    public DesignHost()
    {
      // The design-time path: the grid designer's constructor unlocks the grid and the editors,
      // so the grid the host creates next passes the licence check.
      GC.KeepAlive( new GridControlDesigner() );

      this.Surface = new FormSurface();
      this.Host = ( IDesignerHost )this.Surface.GetService( typeof( IDesignerHost ) );
    }

    public DesignSurface Surface { get; private set; }

    public IDesignerHost Host { get; private set; }

    public Form Form
    {
      get { return ( Form )this.Host.RootComponent; }
    }

    /// <summary>
    /// A grid dropped on the form: the host creates it and its designer.
    /// </summary>
    public GridControl AddGrid()
    {
      // As from the toolbox: the host creates the grid and its designer, which then sets the new
      // grid's defaults (InitializeNewComponent).
      GridControl grid = ( GridControl )this.Host.CreateComponent( typeof( GridControl ) );
      ( ( IComponentInitializer )this.Host.GetDesigner( grid ) ).InitializeNewComponent( null );
      this.Form.Controls.Add( grid );
      return grid;
    }

    /// <summary>
    /// The verb of the component's designer, with the component selected (as when the user picks
    /// the verb from the component's menu).
    /// </summary>
    public DesignerVerb Verb( IComponent component, string text )
    {
      this.Select( component );

      foreach( DesignerVerb verb in this.Host.GetDesigner( component ).Verbs )
      {
        if( verb.Text == text )
          return verb;
      }

      throw new InvalidOperationException( "No verb " + text );
    }

    public void Select( IComponent component )
    {
      ( ( ISelectionService )this.Host.GetService( typeof( ISelectionService ) ) ).SetSelectedComponents( new object[] { component } );
    }

    public void Dispose()
    {
      this.Surface.Dispose();
    }
  }

  /// <summary>
  /// A design surface whose root is a form. Mono's selection service casts every selected
  /// component to a control, and the grid designer selects rows, columns and groups: the surface
  /// keeps the selection of the components added after the form in a plain service.
  /// </summary>
  internal sealed class FormSurface : DesignSurface
  {
    public FormSurface()
    {
      this.BeginLoad( typeof( Form ) );
      this.ServiceContainer.RemoveService( typeof( ISelectionService ) );
      this.ServiceContainer.AddService( typeof( ISelectionService ), new SelectionService() );
      this.ServiceContainer.AddService( typeof( INameCreationService ), new NameCreationService() );
    }
  }

  /// <summary>
  /// Names new components as a forms designer does: the type name with a lower-case first letter
  /// and the first number free in the container (column1, column2, ...).
  /// </summary>
  internal sealed class NameCreationService : INameCreationService
  {
    public string CreateName( IContainer container, Type dataType )
    {
      string baseName = char.ToLowerInvariant( dataType.Name[ 0 ] ) + dataType.Name.Substring( 1 );

      for( int i = 1; ; i++ )
      {
        string name = baseName + i.ToString( System.Globalization.CultureInfo.InvariantCulture );

        if( ( container == null ) || ( container.Components[ name ] == null ) )
          return name;
      }
    }

    public bool IsValidName( string name )
    {
      return System.CodeDom.Compiler.CodeGenerator.IsValidLanguageIndependentIdentifier( name );
    }

    public void ValidateName( string name )
    {
      if( !this.IsValidName( name ) )
        throw new ArgumentException( "Invalid name: " + name );
    }
  }

  /// <summary>
  /// The components selected on the design surface, in selection order (the first is primary).
  /// </summary>
  internal sealed class SelectionService : ISelectionService
  {
    public event EventHandler SelectionChanging;
    public event EventHandler SelectionChanged;

    public object PrimarySelection
    {
      get { return ( m_selection.Count > 0 ) ? m_selection[ 0 ] : null; }
    }

    public int SelectionCount
    {
      get { return m_selection.Count; }
    }

    public bool GetComponentSelected( object component )
    {
      return m_selection.Contains( component );
    }

    public System.Collections.ICollection GetSelectedComponents()
    {
      return m_selection.ToArray();
    }

    public void SetSelectedComponents( System.Collections.ICollection components )
    {
      this.SetSelectedComponents( components, SelectionTypes.Replace );
    }

    public void SetSelectedComponents( System.Collections.ICollection components, SelectionTypes selectionType )
    {
      if( this.SelectionChanging != null )
        this.SelectionChanging( this, EventArgs.Empty );

      if( ( selectionType & ( SelectionTypes.Add | SelectionTypes.Toggle ) ) == 0 )
        m_selection.Clear();

      if( components != null )
      {
        foreach( object component in components )
        {
          if( ( ( selectionType & SelectionTypes.Toggle ) != 0 ) && m_selection.Contains( component ) )
            m_selection.Remove( component );
          else if( !m_selection.Contains( component ) )
            m_selection.Add( component );
        }
      }

      if( this.SelectionChanged != null )
        this.SelectionChanged( this, EventArgs.Empty );
    }

    private System.Collections.Generic.List<object> m_selection = new System.Collections.Generic.List<object>();
  }

  /// <summary>
  /// GridControlDesigner with the two ControlDesigner members Mono's System.Design leaves
  /// unimplemented answered as the framework does for a new, not inherited component.
  /// </summary>
  internal class MonoGridControlDesigner : GridControlDesigner
  {
    public override void InitializeNewComponent( System.Collections.IDictionary defaultValues )
    {
#pragma warning disable 618
      this.OnSetComponentDefaults();
#pragma warning restore 618
    }

    protected override InheritanceAttribute InheritanceAttribute
    {
      get { return InheritanceAttribute.NotInherited; }
    }
  }
}
