namespace Solribex.Desktop.View.Helpers
{
    /// <summary> Defines the view types. </summary>
    public enum EnumViewType
    {
        /// <summary>
        /// Basic is the enum's default value, and it is the fallback in the template selector and
        /// in ViewTypeToBoolConverter.
        /// </summary>
        Basic,
        Advanced
    }
}
