/*
 * Declares a week-day-name render style adding nothing to StringRenderStyle.
 */
namespace Xceed.Editors
{
    public class WeekDayNameRenderStyle : StringRenderStyle
    {
        public WeekDayNameRenderStyle()
        {
        }
    }
}
