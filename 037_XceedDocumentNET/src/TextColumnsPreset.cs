/*
 * Seven column presets; Default is 0, followed by Left and Right.
 */
namespace Xceed.Document.NET
{
    public enum TextColumnsPreset
    {
        Default, Left, Right, One, Two, Three, Custom
    }
}
