namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Base for the group box skin; only the idle state exists.
    /// </summary>
    internal abstract class GroupBox : WindowsXPPaintable
    {
        protected GroupBox()
        {
        }

        internal class GroupBoxIdle : GroupBox
        {
            public GroupBoxIdle( ResourceManager resourceManager )
            {
                Skin = ImageSkinBuilder.BuildFromResource( resourceManager, "GroupBox" );
            }
        }
    }
}
