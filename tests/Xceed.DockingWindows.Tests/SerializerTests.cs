using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xceed.DockingWindows.TabbedMdi;
using Xceed.DockingWindows.TabStrip;
using Xunit;

namespace Xceed.DockingWindows.Tests
{
  public class SerializerTests
  {
    /// <summary>
    /// A TabbedMdiManager dropped on a form in the framework's DesignSurface is written by
    /// its TabbedMdiManagerSerializer: the properties set in the designer, then
    /// SubscribeToHostForm( this ) so the generated form subscribes the manager to itself. (Mono's
    /// serializer writes no content property of a plain object: TabStripAppearance's values are
    /// not written here.)
    /// </summary>
    [Fact]
    public void ManagerIsWrittenWithItsPropertiesThenSubscribesToTheForm()
    {
      Harness.Unlock();

      using( DesignSurface surface = new DesignSurface() )
      {
        surface.BeginLoad( typeof( Form ) );
        IDesignerHost host = ( IDesignerHost )surface.GetService( typeof( IDesignerHost ) );

        TabbedMdiManager tabbedMdiManager = ( TabbedMdiManager )host.CreateComponent( typeof( TabbedMdiManager ), "tabbedMdiManager1" );
        tabbedMdiManager.Style = RenderStyle.VS2005;
        tabbedMdiManager.AllowClose = false;

        DesignerSerializationManager manager = new DesignerSerializationManager( host );
        // The provider type is internal, so it is fetched by name and created non-publicly.
        // throwOnError makes a missing type fail here rather than later.
        Type provider = typeof( CodeDomSerializer ).Assembly.GetType( "System.ComponentModel.Design.Serialization.CodeDomSerializationProvider", true );
        ( ( IDesignerSerializationManager )manager ).AddSerializationProvider( ( IDesignerSerializationProvider )Activator.CreateInstance( provider, true ) );

        // DesignerSerializationManager serves serializers and serializes only inside an open
        // session.
        using( manager.CreateSession() )
        {
          CodeDomSerializer serializer = ( CodeDomSerializer )manager.GetSerializer( typeof( TabbedMdiManager ), typeof( CodeDomSerializer ) );
          // The manager's own serializer must be chosen, not the default component one.
          Assert.IsType<TabbedMdiManagerSerializer>( serializer );

          CodeStatementCollection statements = Assert.IsType<CodeStatementCollection>( serializer.Serialize( manager, tabbedMdiManager ) );
          StringWriter code = new StringWriter();

          using( CSharpCodeProvider csharp = new CSharpCodeProvider() )
          {
            foreach( CodeStatement statement in statements )
              csharp.GenerateCodeFromStatement( statement, code, new CodeGeneratorOptions() );
          }

          string text = code.ToString();
          Assert.Contains( "Style = Xceed.DockingWindows.TabStrip.RenderStyle.VS2005;", text );
          Assert.Contains( "AllowClose = false;", text );
          // Properties left at their default are not written.
          Assert.DoesNotContain( "TabGroupOrientation", text );
          // EndsWith: the subscribe call must follow every property assignment.
          Assert.EndsWith( "tabbedMdiManager1.SubscribeToHostForm(this);", text.TrimEnd() );
        }
      }
    }
  }
}
