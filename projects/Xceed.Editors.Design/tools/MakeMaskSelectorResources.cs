// Writes projects/Xceed.Editors.Design/Resources/MaskSelector.resources: MaskSelector's two button images (its .resx
// is in no folder), as blank 16x16 placeholders.
// Build and run from the worktree root:
//   mcs -r:System.Drawing projects/Xceed.Editors.Design/tools/MakeMaskSelectorResources.cs -out:/tmp/ms.exe && mono /tmp/ms.exe projects/Xceed.Editors.Design/Resources/MaskSelector.resources
using System.Drawing;
using System.Resources;

static class MakeMaskSelectorResources
{
  static void Main( string[] args )
  {
    using( ResourceWriter writer = new ResourceWriter( args[ 0 ] ) )
    {
      writer.AddResource( "RemoveButton.Image", new Bitmap( 16, 16 ) );
      writer.AddResource( "SaveEntryButton.Image", new Bitmap( 16, 16 ) );
      writer.Generate();
    }
  }
}
