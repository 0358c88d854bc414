using System;
using System.Collections.Generic;
using System.IO;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.FileSystem.Tests
{
  public class BatchUpdateTests
  {
    /// <summary>
    /// A disk folder that batches the changes made in it, recording the calls.
    /// </summary>
    private class BatchedFolder : DiskFolder, IBatchUpdateable
    {
      public BatchedFolder( string path ) : base( path ) { }

      public readonly List<string> Calls = new List<string>();

      /// <summary>
      /// Returning this makes the folder its own batch target, so operations on it call the
      /// overloads below.
      /// </summary>
      protected override IBatchUpdateable BatchUpdateable { get { return this; } }

      private void Record( string call, object userData, object options )
      {
        // Each entry is call:userData:options:whether a.txt exists at that moment, which shows if
        // a change happened inside the bracket.
        Calls.Add( call + ":" + userData + ":" + options + ":" + File.Exists( System.IO.Path.Combine( this.FullName, "a.txt" ) ) );
      }

      public void BeginUpdate() { Record( "Begin", null, null ); }
      public void BeginUpdate( object options ) { Record( "Begin", null, options ); }
      public void BeginUpdate( FileSystemEvents events, object userData ) { Record( "BeginEvents", userData, null ); }
      public void BeginUpdate( FileSystemEvents events, object userData, object options ) { Record( "BeginOptions", userData, options ); }
      public void EndUpdate() { Record( "End", null, null ); }
      public void EndUpdate( object options ) { Record( "End", null, options ); }
      public void EndUpdate( FileSystemEvents events, object userData ) { Record( "EndEvents", userData, null ); }
      public void EndUpdate( FileSystemEvents events, object userData, object options ) { Record( "EndOptions", userData, options ); }
    }

    [Fact]
    public void AutoBatchUpdateBracketsTheChangesOfAnOperation()
    {
      using( TempFolder temp = new TempFolder() )
      {
        string source = temp.Write( "a.txt", "alpha" );
        BatchedFolder target = new BatchedFolder( temp.Combine( "target" ) );
        target.Create();
        // Create alone brackets itself with events but no user data or options.
        Assert.Equal( new[] { "BeginEvents:::False", "EndEvents:::False" }, target.Calls );
        target.Calls.Clear();

        // the copy is done inside the destination's batch, begun and ended with its options
        new DiskFile( source ).CopyTo( new FileSystemEvents(), "data", "opts", target, true );
        // a.txt is absent at Begin and present at End, so the copy ran between them.
        Assert.Equal( new[] { "BeginOptions:data:opts:False", "EndOptions:data:opts:True" }, target.Calls );

        target.Calls.Clear();
        // Nested scopes end in reverse order: outer Begin, inner Begin, inner End, outer End.
        using( new AutoBatchUpdate( target ) )
        using( new AutoBatchUpdate( target, FileSystemEvents.Empty, null ) )
        {
        }
        Assert.Equal( new[] { "Begin:::True", "BeginEvents:::True", "EndEvents:::True", "End:::True" }, target.Calls );

        // an object that cannot batch is ignored, but the events are still required
        using( new AutoBatchUpdate( "not batchable" ) ) { }
        Assert.Throws<ArgumentNullException>( () => new AutoBatchUpdate( target, null, null ) );
      }
    }
  }
}
