/*
 * Describes a background for one month, given either as a Brush or as an image Uri with an
 * opacity. Month is kept between 1 and 12 and Year at zero or above. Every constructor chains to
 * the parameterless one, so each instance passes through Licenser.VerifyLicense, and the
 * year-taking constructors set Year last.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class MonthlyBackgroundData
    {
        private int _month;
        private int _year;

        public Brush Brush { get; set; }

        /// <summary>
        /// The range check runs only when the value differs from the stored one, so assigning the
        /// current value never throws. For example, 13 throws and 12 is stored.
        /// </summary>
        public int Month
        {
            get
            {
                return _month;
            }
            set
            {
                if( value != _month )
                {
                    if( ( value < 1 ) || ( value > 12 ) )
                    {
                        throw new ArgumentOutOfRangeException( "MonthlyBackgroundData should target a month between 1 and 12." );
                    }

                    _month = value;
                }
            }
        }

        public Uri Image { get; set; }

        public double Opacity { get; set; }

        /// <summary>
        /// Zero passes the check. It is also the value left by the constructors that take no year.
        /// </summary>
        public int Year
        {
            get
            {
                return _year;
            }
            set
            {
                if( value != _year )
                {
                    if( value < 0 )
                    {
                        throw new ArgumentOutOfRangeException( "MonthlyBackgroundData should target a year greater than 0." );
                    }

                    _year = value;
                }
            }
        }

        public MonthlyBackgroundData()
        {
            Licenser.VerifyLicense();
        }

        public MonthlyBackgroundData( int pMonth, Uri pImage, double pOpacity )
          : this()
        {
            this.Month = pMonth;
            this.Image = pImage;
            this.Opacity = pOpacity;
        }

        /// <summary>
        /// Year is set after the chained constructor, so an invalid month throws before the year is
        /// checked.
        /// </summary>
        public MonthlyBackgroundData( int pYear, int pMonth, Uri pImage, double pOpacity )
          : this( pMonth, pImage, pOpacity )
        {
            this.Year = pYear;
        }

        public MonthlyBackgroundData( int pMonth, Brush pbrush )
          : this()
        {
            this.Month = pMonth;
            this.Brush = pbrush;
        }

        public MonthlyBackgroundData( int pYear, int pMonth, Brush pbrush )
          : this( pMonth, pbrush )
        {
            this.Year = pYear;
        }
    }
}
