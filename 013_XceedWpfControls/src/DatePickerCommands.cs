/*
 * Declares twenty shared routed commands that step the selected or displayed date by day, week,
 * month or year, change one of those parts, or jump to today. The commands contain no logic of
 * their own: an element acts on one only through a CommandBinding or an input handler that names
 * it. Executing a command routes it up the element tree from its target. Each command is created
 * once, in a static readonly field owned by DatePickerCommands.
 */
namespace Xceed.Wpf.Controls
{
	using System.Windows.Input;

	public static class DatePickerCommands
	{
		/// <summary>
		/// The string becomes the command's Name and typeof( DatePickerCommands ) becomes its
		/// OwnerType, and together they identify the command when it is referenced from XAML or
		/// matched in code.
		/// </summary>
		public static readonly RoutedCommand SelectNextYear = new RoutedCommand( "DatePickerCommands.SelectNextYear", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand SelectNextMonth = new RoutedCommand( "DatePickerCommands.SelectNextMonth", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand SelectNextDay = new RoutedCommand( "DatePickerCommands.SelectNextDay", typeof( DatePickerCommands ) );

		public static readonly RoutedCommand SelectPreviousYear = new RoutedCommand( "DatePickerCommands.SelectPreviousYear", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand SelectPreviousMonth = new RoutedCommand( "DatePickerCommands.SelectPreviousMonth", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand SelectPreviousDay = new RoutedCommand( "DatePickerCommands.SelectPreviousDay", typeof( DatePickerCommands ) );

		public static readonly RoutedCommand ChangeSelectedYear = new RoutedCommand( "DatePickerCommands.ChangeSelectedYear", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand ChangeSelectedMonth = new RoutedCommand( "DatePickerCommands.ChangeSelectedMonth", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand ChangeSelectedDay = new RoutedCommand( "DatePickerCommands.ChangeSelectedDay", typeof( DatePickerCommands ) );

		/// <summary>
		/// The three week commands cover selection only and have no Display counterpart, unlike the
		/// year and month commands.
		/// </summary>
		public static readonly RoutedCommand SelectNextWeek = new RoutedCommand( "DatePickerCommands.SelectNextWeek", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand SelectPreviousWeek = new RoutedCommand( "DatePickerCommands.SelectPreviousWeek", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand ChangeSelectedWeek = new RoutedCommand( "DatePickerCommands.ChangeSelectedWeek", typeof( DatePickerCommands ) );

		/// <summary>
		/// SelectToday acts on the selection, while DisplayToday further down is its counterpart
		/// for the displayed month.
		/// </summary>
		public static readonly RoutedCommand SelectToday = new RoutedCommand( "DatePickerCommands.SelectToday", typeof( DatePickerCommands ) );

		/// <summary>
		/// The Display commands use a different Name prefix from the Select commands but keep the
		/// same owner type, so code that matches commands by Name must use these exact strings.
		/// </summary>
		public static readonly RoutedCommand DisplayNextYear = new RoutedCommand( "CalendarDatePickerCommands.DisplayNextYear", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand DisplayNextMonth = new RoutedCommand( "CalendarDatePickerCommands.DisplayNextMonth", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand DisplayPreviousYear = new RoutedCommand( "CalendarDatePickerCommands.DisplayPreviousYear", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand DisplayPreviousMonth = new RoutedCommand( "CalendarDatePickerCommands.DisplayPreviousMonth", typeof( DatePickerCommands ) );

		public static readonly RoutedCommand ChangeDisplayedYear = new RoutedCommand( "CalendarDatePickerCommands.ChangeDisplayedYear", typeof( DatePickerCommands ) );
		public static readonly RoutedCommand ChangeDisplayedMonth = new RoutedCommand( "CalendarDatePickerCommands.ChangeDisplayedMonth", typeof( DatePickerCommands ) );

		public static readonly RoutedCommand DisplayToday = new RoutedCommand( "CalendarDatePickerCommands.DisplayToday", typeof( DatePickerCommands ) );
	}
}
