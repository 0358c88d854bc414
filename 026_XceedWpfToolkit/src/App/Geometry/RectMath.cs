using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JTGtO4jbjBDxpwFyn4tP;
using TwmUSujmmhDOca6iAY1d;

namespace App.Geometry
{
	/// <summary>
	/// Contains some handy utility functions to manipulate rects
	/// </summary>
	internal static class RectMath
	{
		/// <summary>
		/// Return the center of a rect
		/// </summary>
		public static Point Center(Rect rect)
			=> new Point(rect.Left + rect.Width / 2.0, rect.Top + rect.Height / 2.0);

		/// <summary>
		/// Gets the intersection of the given line segment with the rect's borders that lies closest to the given point
		/// </summary>
		public static Point? ClosestEdgeIntersection(Rect rect, ISegment line, Point center)
		{
			// p stays null and dist infinite until some edge yields a candidate, so null means no
			// edge produced a point.
			Point? p = null;
			double dist = double.PositiveInfinity;

			// The four edges run round the rect in turn, so each corner is shared by two edges;
			// ties keep the earlier edge because only a strictly smaller distance replaces the
			// current best.
			ISegment left = line.frFjboWbDcN(new ISegment(rect.BottomLeft, rect.TopLeft));
			ISegment top = line.frFjboWbDcN(new ISegment(rect.TopLeft, rect.TopRight));
			ISegment right = line.frFjboWbDcN(new ISegment(rect.TopRight, rect.BottomRight));
			ISegment bottom = line.frFjboWbDcN(new ISegment(rect.BottomRight, rect.BottomLeft));

			UpdateClosestPoint(ref p, ref dist, left, center);
			UpdateClosestPoint(ref p, ref dist, top, center);
			UpdateClosestPoint(ref p, ref dist, right, center);
			UpdateClosestPoint(ref p, ref dist, bottom, center);

			return p;
		}

		/// <summary>
		/// Creates a Rect of the given Size with its center at the given Point
		/// </summary>
		public static Rect RectFromCenter(Point pos, Size size)
			=> new(new Point(pos.X - size.Width / 2.0, pos.Y - size.Height / 2.0), size);

		private static void UpdateClosestPoint(ref Point? shortest, ref double distance, ISegment line, Point center)
		{
			if (line.RuPjb34yBRe())
				return;

			//The center lies on the line, so it is the closest point
			if (line.o2RjbhMQrtu(center))
			{
				distance = 0.0;
				shortest = center;
				return;
			}

			double bot = PointMath.uGvjmbBAwOh(center, line.xipjbVr00PR());
			// Infinity here keeps the second end out of the comparison whenever the check above
			// skips it.
			double top = double.PositiveInfinity;

			if (!line.eC3jbEI4wPC())
				top = PointMath.uGvjmbBAwOh(center, line.tj4jbd1TRnT());

			// Strict comparison: an equal distance never replaces the current point, and a NaN
			// distance is never taken.
			if (!(System.Math.Min(bot, top) < distance))
				return;

			// When both ends are equally far, the else branch picks the second end.
			if (bot < top)
			{
				distance = bot;
				shortest = line.xipjbVr00PR();
			}
			else
			{
				distance = top;
				shortest = line.tj4jbd1TRnT();
			}
		}
	}
}
