/*
 * Event data carrying the already scaled point total that Ball sends with PointsEarned.
 */
using System;

namespace Xceed.Grid.Samples
{
    public class PointsEarnedEventArgs : EventArgs
    {
      private int m_pointsEarned;

      public PointsEarnedEventArgs( int pointsEarned )
      {
        m_pointsEarned = pointsEarned;
      }

      public int PointsEarned
      {
        get { return m_pointsEarned; }
      }
    }
}
