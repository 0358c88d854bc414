using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit.Chart
{
    /// <summary>
    /// Represents the primitive line element states used in the chart controls.
    /// </summary>    
    public class LineElementInfo : PrimitiveInfoBase
    {
        double m_xStart;
        double m_yStart;
        double m_xEnd;
        double m_yEnd;
        /// <summary>
        /// Stays null until assigned; readers of Points must handle null.
        /// </summary>
        PointCollection m_points;
        Boolean m_isSmooth;

        /// <summary>
        /// Gets or sets the starting horizontal point coordinate of this Line
        /// </summary>
        public double XStart
        {
            get
            {
                return m_xStart;
            }
            set
            {
                // With a NaN coordinate this test is always true, so assigning NaN again raises a
                // notice every time.
                if (value != m_xStart)
                {
                    // The field is set before the notice so that handlers reading XStart see the
                    // new value.
                    m_xStart = value;
                    // The name passed must match the property name exactly, or bound visuals will
                    // not pick up the change.
                    OnPropertyChanged(new PropertyChangedEventArgs("XStart"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the starting vertical point coordinate of this Line
        /// </summary>
        public double YStart
        {
            get
            {
                return m_yStart;
            }
            set
            {
                if (value != m_yStart)
                {
                    m_yStart = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("YStart"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ending horizontal point coordinate of this Line
        /// </summary>
        public double XEnd
        {
            get
            {
                return m_xEnd;
            }
            set
            {
                if (value != m_xEnd)
                {
                    m_xEnd = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("XEnd"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ending vertical point coordinate of this Line
        /// </summary>
        public double YEnd
        {
            get
            {
                return m_yEnd;
            }
            set
            {
                if (value != m_yEnd)
                {
                    m_yEnd = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("YEnd"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the collection of points which will be used by the rendering routine to draw an smooth line
        /// </summary>
        public PointCollection Points
        {
            get
            {
                return m_points;
            }
            set
            {
                // Compared by reference, so adding or moving points inside the same collection
                // raises no notice, while assigning a new collection with equal contents always
                // raises one.
                if (value != m_points)
                {
                    m_points = value;                    
                    OnPropertyChanged(new PropertyChangedEventArgs("Points"));
                }
            }
        }

        /// <summary>
        /// Gets or sets wether this ChartLine is smooth or not 
        /// </summary>
        public Boolean IsSmooth
        {
            get
            {
                return m_isSmooth;
            }
            set
            {
                // A notice is raised only when the flag actually flips, so setting the same value
                // again causes no redraw.
                if (value != m_isSmooth)
                {
                    m_isSmooth = value;                    
                    OnPropertyChanged(new PropertyChangedEventArgs("IsSmooth"));
                }
            }
        }

    }
}
