/*
 * Exposes one shared RoutedCommand, created once and returned unchanged by the static property.
 */
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public static class DateTimePickerCommands
    {
        /// <summary>
        /// Because it is static, every handler and binding refers to this same instance.
        /// </summary>
        private static RoutedCommand _todayCommand = new RoutedCommand();

        public static RoutedCommand TodayCommand
        {
            get
            {
                return _todayCommand;
            }
        }
    }
}
