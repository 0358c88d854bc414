/*
 * Holds the per-slice values that DoughnutLayout.ArrangePrimitives computes: the slice and hole
 * geometries, the center, the radius, and the untrimmed start and end angles in radians. Each
 * setter stores its value and raises PropertyChanged through the base class only when the value
 * differs, so bindings in the slice template refresh only on real changes.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit.Chart
{
    public class DoughnutPrimitiveInfo : PrimitiveInfoBase
    {
        #region Members

        private Geometry m_geometry;
        private double m_radius;
        private double m_centerX;
        private double m_centerY;
        private double m_startAngle;
        private double m_endAngle;
        private Geometry m_centerCircleGeometry;

        #endregion

        public Geometry CenterCircleGeometry
        {
            get
            {
                return m_centerCircleGeometry;
            }
            set
            {
                // Geometries are compared by reference, so assigning a new but identical geometry
                // still raises the event; ArrangePrimitives creates new geometries on each pass.
                if( value != m_centerCircleGeometry )
                {
                    m_centerCircleGeometry = value;
                    OnPropertyChanged( new PropertyChangedEventArgs( "CenterCircleGeometry" ) );
                }
            }
        }

        public Geometry Geometry
        {
            get
            {
                return m_geometry;
            }
            set
            {
                if( value != m_geometry )
                {
                    m_geometry = value;
                    OnPropertyChanged( new PropertyChangedEventArgs( "Geometry" ) );
                }
            }
        }

        /// <summary>
        /// DoughnutLayout sets this from 0.7 times half the bounds width, while the slice
        /// geometry's outer radius uses the smaller bounds side.
        /// </summary>
        public double Radius
        {
            get
            {
                return m_radius;
            }
            set
            {
                if( value != m_radius )
                {
                    m_radius = value;
                    OnPropertyChanged( new PropertyChangedEventArgs( "Radius" ) );
                }
            }
        }

        /// <summary>
        /// These center coordinates are relative to the layout bounds, not offset by their
        /// position.
        /// </summary>
        public double CenterX
        {
            get
            {
                return m_centerX;
            }
            set
            {
                if( value != m_centerX )
                {
                    m_centerX = value;
                    OnPropertyChanged( new PropertyChangedEventArgs( "CenterX" ) );
                }
            }
        }

        public double CenterY
        {
            get
            {
                return m_centerY;
            }
            set
            {
                if( value != m_centerY )
                {
                    m_centerY = value;
                    OnPropertyChanged( new PropertyChangedEventArgs( "CenterY" ) );
                }
            }
        }

        /// <summary>
        /// In radians and before the spacing trim, so adjacent slices share an end and start value.
        /// </summary>
        public double StartAngle
        {
            get
            {
                return m_startAngle;
            }
            set
            {
                if( value != m_startAngle )
                {
                    m_startAngle = value;
                    OnPropertyChanged( new PropertyChangedEventArgs( "StartAngle" ) );
                }
            }
        }

        public double EndAngle
        {
            get
            {
                return m_endAngle;
            }
            set
            {
                if( value != m_endAngle )
                {
                    m_endAngle = value;
                    OnPropertyChanged( new PropertyChangedEventArgs( "EndAngle" ) );
                }
            }
        }

    }
}
