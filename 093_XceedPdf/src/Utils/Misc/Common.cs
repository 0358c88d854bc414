/*
 * Provides 2-D helpers that take angles in degrees, plus a timer over the Windows high-resolution
 * counter. RotationFactor computes a cosine/sine pair once, and Rotate applies it to any number of
 * points. PerformanceCounter is used as Start, Stop, then Duration.
 */
using System;
using System.Diagnostics;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.Misc
{
  internal class Geometry
  {
    internal static PointF RotationFactor( float angle )
    {
      // Folds any angle into [0, 360): 450 becomes 90, -90 becomes 270 and 360 becomes 0, with
      // loop count growing with magnitude.
      for ( ; angle > 0; angle -= 360f );
      for ( ; angle < 0; angle += 360f );

      angle = (float)(angle*Math.PI/180);

      float x = (float)Math.Cos( angle );
      float y = (float)Math.Sin( angle );

      return new PointF( x, y );
    }

    internal static PointF SkewFactor( float angleAlpha, float angleBeta )
    {
      for ( ; angleAlpha > 0; angleAlpha -= 360f );
      for ( ; angleAlpha < 0; angleAlpha += 360f );

      angleAlpha = (float)(angleAlpha*Math.PI/180);

      for ( ; angleBeta > 0; angleBeta -= 360f );
      for ( ; angleBeta < 0; angleBeta += 360f );

      angleBeta = (float)(angleBeta*Math.PI/180);

      float x = (float)Math.Tan(angleAlpha);
      float y = (float)Math.Tan(angleBeta);

      return new PointF( x, y );
    }

    /// <summary>
    /// With rf = (cos, sin), rotating (1,0) by the factor for 90 gives about (0,1).
    /// </summary>
    internal static PointF Rotate( float x, float y, PointF rf )
    {
      float rotatedX = x*rf.X-y*rf.Y;
      float rotatedY = x*rf.Y+y*rf.X;
      return new PointF( rotatedX, rotatedY );
    }

    internal static PointF Rotate( PointF pt, PointF rf )
    {
      return Rotate( pt.X, pt.Y, rf );
    }

    internal static float Angle( float x1, float y1, float x2, float y2 )
    {
      float dx = x2-x1;
      float dy = y2-y1;

      if ( dx == 0 )
      {
        if ( dy > 0 )
          return 90f;

        if ( dy < 0 )
          return -90f;

        return 0f;
      }

      // Atan of |dy/dx| gives a first-quadrant angle that the checks mirror into the right
      // quadrant: (0,0) to (-1,-1) gives 45, then 180+45 = 225. Only straight down returns a
      // negative value, -90.
      double theta = Math.Atan(Math.Abs(dy/dx));

      if ( (dy >= 0) && (dx < 0) )
        theta = Math.PI-theta;

      if ( (dy < 0) && (dx < 0) )
        theta = Math.PI+theta;

      if ( (dy < 0) && (dx > 0) )
        theta = 2*Math.PI-theta;

      return (float)(theta*180/Math.PI);
    }
  }

  internal class PerformanceCounter
  {
    [System.Runtime.InteropServices.DllImport( "kernel32.dll" )]
    static extern bool QueryPerformanceCounter( out Int64 performanceCount );

    [System.Runtime.InteropServices.DllImport( "kernel32.dll" )]
    static extern bool QueryPerformanceFrequency( out Int64 frequency );
 
    private Int64 _start;
    private Int64 _stop;
    private Int64 _frequency;

    internal PerformanceCounter()
    {
			if ( !QueryPerformanceFrequency( out _frequency ) )
				throw new Exception("Frequency is not supported");
    }

    internal void Start()
    {
			QueryPerformanceCounter( out _start );
    }

    internal void Stop()
    {
			QueryPerformanceCounter( out _stop );
    }

    internal float Duration( int iterations )
    {
			// Ticks divided by ticks per second gives seconds, then per iteration: 2,000,000 ticks
			// at 10,000,000/s over 4 iterations is 0.05 s.
			return (float)(_stop-_start)/(float)_frequency/iterations;
    }
  }
}
