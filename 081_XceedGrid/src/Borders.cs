using System;

namespace Xceed.Grid
{
   /// <summary>
   /// Represents borders for a rectangle.
   /// </summary>
   public struct Borders
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="Borders" /> structure
      /// with the specified borders width as integer values.
      /// </summary>
      /// <param name="left">
      /// <para>Left border.</para>
      /// <para>A negative value cannot be set to the property.</para>
      /// </param>
      /// <param name="top">
      /// <para>Top border.</para>
      /// <para>A negative value cannot be set to the property.</para>
      /// </param>
      /// <param name="right">
      /// <para>Right border.</para>
      /// <para>A negative value cannot be set to the property.</para>
      /// </param>
      /// <param name="bottom">
      /// <para>Bottom border.</para>
      /// <para>A negative value cannot be set to the property.</para>
      /// </param>
      public Borders( int left, int top, int right, int bottom )
      {
         // Each side is checked before any field is assigned; the argument name in the exception
         // tells which side was negative, and zero is allowed.
         if( left < 0 )
            throw new ArgumentOutOfRangeException(
               "left",
               left,
               "A border value cannot be negative." );
         if( top < 0 )
            throw new ArgumentOutOfRangeException(
               "top",
               top,
               "A border value cannot be negative." );
         if( right < 0 )
            throw new ArgumentOutOfRangeException(
               "right",
               right,
               "A border value cannot be negative." );
         if( bottom < 0 )
            throw new ArgumentOutOfRangeException(
               "bottom",
               bottom,
               "A border value cannot be negative." );

         // Reached only when all four values are zero or more, so a constructed Borders never
         // holds a negative width.
         m_left = left;
         m_top = top;
         m_right = right;
         m_bottom = bottom;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="Borders" /> structure
      /// with the same width for each borders.
      /// </summary>
      /// <param name="all">
      /// Width to set to all borders.
      /// A negative value cannot be set to the property.
      /// </param>
      public Borders( int all )
         : this( all, all, all, all )
      {
      }

      /// <summary>
      /// Gets or sets the left border.
      /// </summary>
      /// <value>
      /// <para>The left border whose type is an integer.</para>
      /// <para>A negative value cannot be set to the property.</para>
      /// </value>
      public int Left
      {
         get
         {
            return m_left;
         }

         // Because Borders is a struct, this setter changes only the copy it is called on; setting
         // it on a copy returned by another property leaves the original unchanged.
         set
         {
            // Same rule as the constructor, so no assignment path can store a negative width.
            if( value < 0 )
               throw new ArgumentOutOfRangeException(
                  "Left",
                  value,
                  "A border value cannot be negative." );

            m_left = value;
         }
      }

      /// <summary>
      /// Gets or sets the top border.
      /// </summary>
      /// <value>
      /// <para>The top border whose type is an integer.</para>
      /// <para>A negative value cannot be set to the property.</para>
      /// </value>
      public int Top
      {
         get
         {
            return m_top;
         }

         set
         {
            // Zero passes and means no top border; only values below zero throw.
            if( value < 0 )
               throw new ArgumentOutOfRangeException(
                  "Top",
                  value,
                  "A border value cannot be negative." );

            m_top = value;
         }
      }

      /// <summary>
      /// Gets or sets the right border.
      /// </summary>
      /// <value>
      /// <para>The right border whose type is an integer.</para>
      /// <para>A negative value cannot be set to the property.</para>
      /// </value>
      public int Right
      {
         get
         {
            return m_right;
         }

         set
         {
            // The exception names the property, not a constructor parameter, so messages differ
            // between setting Right and constructing with right.
            if( value < 0 )
               throw new ArgumentOutOfRangeException(
                  "Right",
                  value,
                  "A border value cannot be negative." );

            m_right = value;
         }
      }

      /// <summary>
      /// Gets or sets the bottom border.
      /// </summary>
      /// <value>
      /// <para>The bottom border whose type is an integer.</para>
      /// <para>A negative value cannot be set to the property.</para>
      /// </value>
      public int Bottom
      {
         get
         {
            return m_bottom;
         }

         set
         {
            // Checked before assigning, so a failed set leaves the previous bottom width in place.
            if( value < 0 )
               throw new ArgumentOutOfRangeException(
                  "Bottom",
                  value,
                  "A border value cannot be negative." );

            m_bottom = value;
         }
      }

      /// <summary>
      /// Default value of the struct is all four at zero, which meets the non-negative rule without
      /// calling the checking constructor.
      /// </summary>
      private int m_left;
      private int m_top;
      private int m_right;
      private int m_bottom;

      /// <summary>
      /// Usually used to indicate missing borders.
      /// This field is read-only.
      /// </summary>
      public static readonly Borders Empty = new Borders();
   }
}
