/*
 * Holds reference-identity keys, each a distinct new object that equals only itself, for looking
 * up property values and event handlers by key. Most settings have a value key and a matching
 * ChangedEvent key. Some keys stand alone: the first three are event keys only, and ThemeKey and
 * ResourceAssemblyKey are value keys only.
 */
namespace Xceed.Editors
{
  internal abstract class StaticPropertyKeys
  {
    /// <summary>
    /// Being abstract with a protected constructor, the class can be derived from but not created
    /// directly, so the keys are reached through the type.
    /// </summary>
    protected StaticPropertyKeys()
    {
    }

    public static readonly object DropDownControlChangedEventKey = new object();
    public static readonly object DroppedDownChangedEventKey = new object();
    public static readonly object DropDownOpeningEventKey = new object();
    /// <summary>
    /// Each static readonly key is created once per application domain, so every user of a name
    /// shares one instance.
    /// </summary>
    public static readonly object DropDownAllowFocusKey = new object();
    public static readonly object DropDownAllowFocusChangedEventKey = new object();
    public static readonly object DropDownGripLocationKey = new object();
    public static readonly object DropDownGripLocationChangedEventKey = new object();
    public static readonly object DropDownDirectionKey = new object();
    public static readonly object DropDownDirectionChangedEventKey = new object();
    public static readonly object DropDownMinSizeKey = new object();
    public static readonly object DropDownMinSizeChangedEventKey = new object();
    public static readonly object DropDownMaxSizeKey = new object();
    public static readonly object DropDownMaxSizeChangedEventKey = new object();
    public static readonly object DropDownResizableKey = new object();
    public static readonly object DropDownResizableChangedEventKey = new object();
    public static readonly object DropDownAnchorKey = new object();
    public static readonly object DropDownAnchorChangedEventKey = new object();

    /// <summary>
    /// These style, theme and resource keys sit apart from the drop-down keys above.
    /// </summary>
    public static readonly object UIStyleKey = new object();
    public static readonly object UIStyleChangedEventKey = new object();
    public static readonly object ThemeKey = new object();
    public static readonly object ResourceAssemblyKey = new object();
  }
}
