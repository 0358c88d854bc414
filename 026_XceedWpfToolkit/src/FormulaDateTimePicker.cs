/*
 * Lets a date-time picker take a text formula alongside its value. Setting Formula parses it and
 * pushes the resulting date into Value, while a non-null Value set any other way clears Formula. A
 * static flag marks the formula-driven assignment so the value-change handler can tell the two
 * paths apart and keep the formula.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public class FormulaDateTimePicker : DateTimePicker
    {
        /// <summary>
        /// Defaults to null and binds two-way by default, so a bound source also sees Formula
        /// cleared when a date is picked directly.
        /// </summary>
        public static readonly DependencyProperty FormulaProperty = DependencyProperty.Register("Formula", typeof(string), typeof(FormulaDateTimePicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFormulaChanged));

        public string Formula
        {
            get => (string)GetValue(FormulaProperty);
            set => SetValue(FormulaProperty, value);
        }

        private static void OnFormulaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (FormulaDateTimePicker)d;
            var formula = e.NewValue as string;
            // Null, empty or whitespace formulas leave Value untouched.
            if (!string.IsNullOrWhiteSpace(formula))
            {
                if (TryParseFormula(formula, out DateTime dateTimeValue))
                {
                    // Raised around the assignment so OnValueChanged keeps the formula; the
                    // finally block lowers it even if setting Value throws.
                    IsParsingFormula = true;
                    try
                    {
                        picker.Value = dateTimeValue;
                    }
                    finally
                    {
                        IsParsingFormula = false;
                    }
                }
                else
                {
                    // An unparseable formula clears the value, and a null value never clears
                    // Formula, so the text stays.
                    picker.Value = null;
                }
            }
        }

        protected override void OnValueChanged(DateTime? oldValue, DateTime? newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (newValue != null && !IsParsingFormula)
            {
                Formula = null;
            }
        }

        /// <summary>
        /// Static, so one flag is shared by every picker instance.
        /// </summary>
        private static bool IsParsingFormula = false;

        private static bool TryParseFormula(string formula, out DateTime result)
        {
            IsParsingFormula = true;
            try
            {
                // For example, "Today" yields midnight of the current date, and other text falls
                // through to DateTime.TryParse with the current culture.
                if (formula.Equals("now", StringComparison.OrdinalIgnoreCase))
                {
                    result = DateTime.Now;
                    return true;
                }
                else if (formula.Equals("today", StringComparison.OrdinalIgnoreCase))
                {
                    result = DateTime.Today;
                    return true;
                }
                else if (DateTime.TryParse(formula, out result))
                {
                    return true;
                }
                else
                {
                    result = default;
                    return false;
                }
            }
            finally
            {
                IsParsingFormula = false;
            }
        }
    }
}
