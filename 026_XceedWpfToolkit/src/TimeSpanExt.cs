/*
 * Parses loosely typed time text and drives an up/down control that edits a TimeSpan field by
 * field, down to fractions of a second. TimeSpanExt.ExtTryParse splits off a trailing fraction,
 * then reads the rest as seconds, as minutes:seconds, or as a full TimeSpan string. The control
 * calls it both when its text changes and when it turns text into a value. The three display
 * properties share one change callback that rebuilds _dateTimeInfoList, the ordered list of
 * editable fields and read-only separators, whose text positions ParseValueIntoTimeSpanInfo then
 * fills in from Value. Increment and decrement step the selected field by one unit, and the
 * millisecond unit is cached in _msIncrement and derived from MillisecondFormat.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Parsing helpers for time spans written as seconds, minutes:seconds or hours:minutes:seconds,
    /// optionally followed by fractional seconds.
    /// </summary>
    public static class TimeSpanExt
    {
        /// <summary>
        /// Returns whether the text can be parsed as a time span.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool ExtTryParse(string text)
        {
            TimeSpan ret;
            // Only the success flag matters here, so the parsed value is discarded.
            return ExtTryParse(text, out ret);
        }
        /// <summary>
        /// Parses the text into a time span.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool ExtTryParse(string text, out TimeSpan result)
        {
            // Result starts at zero, so every path that returns false leaves TimeSpan.Zero in it.
            result = new TimeSpan();
            TimeSpan retMs = new TimeSpan();
            // The fraction is split off only when the last dot has no colon after it. In
            // "1.02:03:04" the dot belongs to the day prefix and stays in the text, while in
            // "1:05.25" it starts the fraction.
            int msDot = text.LastIndexOf('.');
            if (msDot >= 0 && text.IndexOf(':', msDot) < 0)
            {
                string[] arrMsDiv = { text.Substring(0, msDot), text.Substring(msDot + 1) };
                text = arrMsDiv[0];
                // The fraction is read as milliseconds by padding it or cutting it to exactly
                // three digits: "25" becomes "250" (250 ms), "7" becomes "700", and "123456"
                // becomes "123".
                retMs = TimeSpan.FromMilliseconds(int.Parse(arrMsDiv[1].PadRight(3, '0').Substring(0, 3)));
            }

            // The count of colon-separated parts picks the layout. One part means seconds, two
            // mean minutes:seconds, and three are left to TimeSpan.TryParse.
            string[] arrHoursDiv = text.Split(':');
            int len = arrHoursDiv.Length;
            switch (len)
            {
                case 1:
                    int retSec;
                    if (int.TryParse(arrHoursDiv[0], out retSec))
                    {
                        // A bare number counts as seconds only within 0 to 59. For example, "42.7"
                        // gives 42 s plus 700 ms, while "75" fails.
                        if (retSec < 0 || retSec > 59)
                        {
                            return false;
                        }
                        result = new TimeSpan(0, 0, 0, retSec) + retMs;
                        return true;
                    }

                    break;
                case 2:
                    //min :sec
                    int retMin;
                    if (int.TryParse(arrHoursDiv[0], out retMin) &&
                        int.TryParse(arrHoursDiv[1], out retSec))
                    {
                        // Both parts must lie within 0 to 59, so "1:05" gives 1 min 5 s but
                        // "90:00" fails.
                        if (retMin < 0 || retMin > 59 || retSec < 0 || retSec > 59)
                        {
                            return false;
                        }
                        result = new TimeSpan(0, 0, retMin, retSec) + retMs;
                        return true;
                    }

                    break;
                case 3:
                    //hh:min :sec
                    TimeSpan retFrom;
                    // The whole fraction-free text is handed to TimeSpan.TryParse, which also
                    // accepts a "d." day prefix. So "1.02:03:04.5" yields 1 day, 2 h 3 min 4 s and
                    // 500 ms.
                    if (TimeSpan.TryParse(text, out retFrom))
                    {
                        result = retFrom + retMs;
                        return true;
                    }

                    break;
            }
            // Texts with four or more parts, or whose parts are not integers, fall through to here
            // with result still zero.
            return false;
        }
    }

    /// <summary>
    /// Represents a control that allows the user to select
    /// a time, displaying it in hours:minutes(optional):sceond(optional):millisecond format
    /// </summary>
    public class TimeSpanMSUpDown : TimeSpanUpDown
    {
        #region  new

        /// <summary>
        /// Holds the step size in milliseconds for the millisecond field. Null means it is worked
        /// out from MillisecondFormat on the next millisecond step. The setter resets it to null
        /// for a valid format and sets it to 1 for an invalid one.
        /// </summary>
        private int? _msIncrement = null;
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Blocks typed input unless every character is a digit, the current culture's decimal
            // separator, or its time separator. Setting Handled to true drops the input.
            if (!e.Text.All(c => Char.IsNumber(c) || c.ToString(System.Globalization.CultureInfo.InvariantCulture) == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator || c.ToString(System.Globalization.CultureInfo.InvariantCulture) == System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator))
                e.Handled = true;
            else
                e.Handled = false;
        }

        #endregion



        #region MillisecondFormat

        /// <summary>
        /// MillisecondFormat Dependency Property
        /// </summary>
        public static readonly DependencyProperty MillisecondFormatProperty =
            DependencyProperty.Register("MillisecondFormat", typeof(string), typeof(TimeSpanMSUpDown),
                new FrameworkPropertyMetadata(
                @".fffffff", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnFormatChanged),
                    null, false, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Gets or sets the MillisecondFormat property. This dependency property 
        /// indicates millisecond format.
        /// </summary>
        public string MillisecondFormat
        {
            get { return (string)GetValue(MillisecondFormatProperty); }
            set
            {
                // A valid format is a dot followed by one to seven 'f' characters, such as ".ff".
                // Anything else stores an empty format, which hides the fraction both in the text
                // and in the field list.
                if (value.Length >= 2 && value.Length <=8 && value[0]=='.' && value.Substring(1).All(ch=>ch=='f')==true)
                {
                    _msIncrement = null;
                    // The validation and the reset of _msIncrement run only when the value is set
                    // through this wrapper. WPF bindings and styles call SetValue on the
                    // dependency property directly.
                    SetValue(MillisecondFormatProperty, value);
                }
                else
                {
                    _msIncrement = 1;
                    SetValue(MillisecondFormatProperty, "");
                }
            }
        }
        /// <summary>
        /// Shared by MillisecondFormat, ShowHours and ShowMinutes, so any change to them rebuilds
        /// the field layout.
        /// </summary>
        private static void OnFormatChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TimeSpanMSUpDown updown = o as TimeSpanMSUpDown;
            if (updown != null)
                updown.InitializeDateTimeInfoList();
        }
        #endregion //MillisecondFormat

        #region ShowHours

        /// <summary>
        /// ShowHours Dependency Property
        /// </summary>
        public static readonly DependencyProperty ShowHoursProperty =
            DependencyProperty.Register("ShowHours", typeof(bool), typeof(TimeSpanMSUpDown),
                new FrameworkPropertyMetadata(
                true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnFormatChanged),
                    null, false, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Gets or sets the ShowHours property. This dependency property 
        /// indicates for display hours.
        /// </summary>
        public bool ShowHours
        {
            get { return (bool)GetValue(ShowHoursProperty); }
            set { SetValue(ShowHoursProperty, value); }
        }

        #endregion //ShowHours

        #region ShowMinutes

        /// <summary>
        /// ShowMinutes Dependency Property
        /// </summary>
        public static readonly DependencyProperty ShowMinutesProperty =
            DependencyProperty.Register("ShowMinutes", typeof(bool), typeof(TimeSpanMSUpDown),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnFormatChanged),
                    null, false, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Gets or sets the ShowMinutes property. This dependency property 
        /// indicates for display minutes.
        /// </summary>
        public bool ShowMinutes
        {
            get { return (bool)GetValue(ShowMinutesProperty); }
            set { SetValue(ShowMinutesProperty, value); }
        }
        #endregion //ShowMinutes        


        #region Base Class Overrides

        protected override void OnIncrement()
        {
            // The first step on an empty control only sets a starting value, DefaultValue or zero,
            // without also stepping a field.
            if (Value == null)
            {
                Value = DefaultValue ?? TimeSpan.Zero;
                return;
            }
            UpdateTimeSpan(1);
        }
        protected override void OnDecrement()
        {
            if (Value == null)
            {
                Value = DefaultValue ?? TimeSpan.Zero;
                return;
            }
            UpdateTimeSpan(-1);
        }

        protected override TimeSpan? ConvertTextToValue(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            TimeSpan newTimeSpan;
            // The return value is ignored, so text that does not parse becomes TimeSpan.Zero
            // rather than null.
            TimeSpanExt.ExtTryParse(text, out newTimeSpan);

            if (ClipValueToMinMax)
                return GetClippedMinMaxValue(newTimeSpan);

            // When clipping is off, the parsed value is returned unchanged after the
            // ValidateDefaultMinMax call.
            ValidateDefaultMinMax(newTimeSpan);
            return newTimeSpan;
        }

        protected override string ConvertValueToText()
        {
            if (!Value.HasValue)
                return string.Empty;

            // The pattern is built to match InitializeDateTimeInfoList: hours only when both hours
            // and minutes are shown. For example, ShowHours, ShowMinutes and ".fff" give
            // hh\:mm\:ss\.fff, so 1 h 2 min 3.45 s shows as "01:02:03.450".
            string format = "";
            if (ShowHours && ShowMinutes)
                format += @"hh\:";
            if (ShowMinutes)
                format += @"mm\:";
            format += @"ss";

            if (!string.IsNullOrEmpty(MillisecondFormat))
                format += @"\" + MillisecondFormat;
            return Value.Value.ToString(format);


        }

        private void ParseValueIntoTimeSpanInfo()
        {
            string text = string.Empty;
            // The running string is used only to compute each field's StartPosition from the
            // lengths before it; it is never assigned to the text box.
            _dateTimeInfoList.ForEach(delegate(DateTimeInfo info)
            {
                if(info.Format==null)
                {
                    // Read-only separators keep their fixed Content and advance the position by
                    // its length.
                    info.StartPosition = text.Length;
                    info.Length = info.Content.Length;
                    text += info.Content;
                }
              
                else
                {
                    // Each field is formatted through a DateTime built from the same tick count,
                    // except the day field, which is taken from the day count itself. The string
                    // round-trip assumes Value is set, which the caller checks.
                    var ts = TimeSpan.Parse(Value.ToString());
                    info.StartPosition = text.Length;
                    var dt = new DateTime(ts.Ticks);
                    info.Content = dt.ToString(info.Format);
                    if (info.Format == "dd")
                        info.Content = ts.Days.ToString();
                    // Length is reset from the formatted content, so a later field's StartPosition
                    // follows the actual text width rather than the width set when the list was
                    // built.
                    info.Length = info.Content.Length;
                    text += info.Content;
                }
               
            });
        }

        protected override void InitializeDateTimeInfoList()
        {
            // Records whether a day field existed before the list is rebuilt, so the caret can be
            // moved when the day field appears or disappears.
            var dayElement = _dateTimeInfoList.FirstOrDefault(x => x.Type == DateTimePart.Day);
            var dayInfo = dayElement != null;
            _dateTimeInfoList.Clear();
            if (Value != null && Value.Value.Days != 0)
            {
                // The day field is only as wide as the day count's digits. For example, 12 days
                // gives length 2 plus one for the "." separator.
                var dayLen = Value.Value.Days.ToString().Length;
                _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Day, Length = dayLen, Format = @"dd" });
                _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Other, Length = 1, Content = ".", IsReadOnly = true });
                if (!dayInfo)
                    TextBox.SelectionStart += dayLen + 1;
            }
            else
            {
                if(dayInfo)
                    TextBox.SelectionStart = System.Math.Max(0, TextBox.SelectionStart - dayElement.Length-1);
            }


            if (ShowHours && ShowMinutes)
            {
                _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Hour24, Length = 2, Format = @"hh" });
                _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Other, Length = 1, Content = ":", IsReadOnly = true });
            }
            if (ShowMinutes)
            {
                _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Minute, Length = 2, Format = "mm" });
                _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Other, Length = 1, Content = ":", IsReadOnly = true });
            }

            _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Second, Length = 2, Format = "ss" });

            if (!string.IsNullOrEmpty(MillisecondFormat))
            {
                _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Other, Length = 1, Content = ".", IsReadOnly = true });
                // The field length excludes the format's dot, so ".fff" gives a three-digit field.
                _dateTimeInfoList.Add(new DateTimeInfo { Type = DateTimePart.Millisecond, Length = MillisecondFormat.Length - 1,Format=MillisecondFormat });
            }

            // Positions can only be filled from a value. Without one, the fields keep the lengths
            // set above.
            if (Value != null)
                ParseValueIntoTimeSpanInfo();
        }


        private void UpdateTimeSpan(int value)
        {
            // Selection-change handling is switched off while the value and selection are
            // rewritten, and switched back on at the end.
            this._fireSelectionChangedEvent = false;
            DateTimeInfo info = this._selectedDateTimeInfo;
            if (info == null)
                info = this._dateTimeInfoList[0];

            TimeSpan? previousValue = null;
            try
            {
                switch (info.Type)
                {
                    case DateTimePart.Day:
                       previousValue = Value.Value.Add(new TimeSpan(value, 0, 0, 0, 0));
                        break;
                    case DateTimePart.Hour24:
                        previousValue = Value.Value.Add(new TimeSpan(0, value, 0, 0, 0));
                        break;
                    case DateTimePart.Minute:
                        previousValue = Value.Value.Add(new TimeSpan(0, 0, value, 0, 0));
                        break;
                    case DateTimePart.Second:
                        previousValue = Value.Value.Add(new TimeSpan(0, 0, 0, value, 0));

                        break;
                    case DateTimePart.Millisecond:

                        if (!_msIncrement.HasValue)
                        {
                            // The step follows the number of fraction digits shown: ".f" steps 100
                            // ms, ".ff" steps 10 ms, and longer formats step 1 ms. For example,
                            // with ".ff", 1.20 s steps down to 1.19 s.
                            switch (MillisecondFormat.Length)
                            {
                                case 2:
                                    _msIncrement = 100;
                                    break;
                                case 3:
                                    _msIncrement = 10;
                                    break;
                                default:
                                    _msIncrement = 1;
                                    break;
                            }
                        }
                        previousValue = Value.Value.Add(new TimeSpan(0, 0, 0, 0, value * _msIncrement.Value));
                        break;
                    case DateTimePart.DayName:
                    case DateTimePart.AmPmDesignator:
                    case DateTimePart.Hour12:
                    default:
                        break;
                }
            }
            catch
            {

            }
            // A step that lands on zero or below is replaced by DefaultValue. For example,
            // decrementing the seconds of 00:00:01 gives 0 ms total, so DefaultValue is used.
            previousValue = previousValue.HasValue ? (previousValue.Value.TotalMilliseconds > 0 ? previousValue.Value : this.DefaultValue) : previousValue;
            Value = CoerceValueMinMax(previousValue);

            // Reselects the stepped field so repeated steps keep acting on it.
            this.TextBox.Select(info.StartPosition, info.Length);
            this._fireSelectionChangedEvent = true;
        }

        protected override void OnTextChanged(string previousValue, string currentValue)
        {
            // Text changes are ignored while _processTextChanged is false.
            if (!this._processTextChanged) return;
            if (string.IsNullOrEmpty(currentValue))
            {
                Value = null;
                return;
            }

            TimeSpan all;
            TimeSpanExt.ExtTryParse(currentValue, out all);
            // Normalizes the typed text to TimeSpan's standard form before syncing. For example,
            // "1:05.25" becomes "00:01:05.2500000", and unparseable text becomes "00:00:00".
            currentValue = all.ToString();

            SyncTextAndValueProperties(true, currentValue);
        }

        #endregion //Base Class Overrides
    }
}
