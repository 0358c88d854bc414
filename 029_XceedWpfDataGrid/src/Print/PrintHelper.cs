/*
 * Wraps print dialog, print queue and print ticket queries from System.Printing so that a null
 * input or a PrintQueueException gives a fallback value (null, Size.Empty, Rect.Empty,
 * PageOrientation.Unknown or false) instead of propagating. GetImageableArea combines
 * GetPrintCapabilities with GetPageOrientation to place the printable area on the page.
 * MergePrintTicket writes a merged ticket back to the queue only when validation finds no
 * conflict.
 */
using System.Printing;
using System.Windows;

namespace Xceed.Wpf.DataGrid.Print
{
  internal static class PrintHelper
  {
    internal static PrintQueue GetPrintQueue( System.Windows.Controls.PrintDialog dialog )
    {
      try
      {
        return dialog?.PrintQueue;
      }
      catch( PrintQueueException )
      {
        return null;
      }
    }

    internal static PrintTicket GetPrintTicket( PrintQueue queue )
    {
      try
      {
        return queue?.UserPrintTicket;
      }
      catch( PrintQueueException )
      {
        return null;
      }
    }

    internal static PrintTicket GetDefaultPrintTicket( PrintQueue queue )
    {
      try
      {
        return queue?.DefaultPrintTicket;
      }
      catch( PrintQueueException )
      {
        return null;
      }
    }

    internal static PrintCapabilities GetPrintCapabilities( PrintQueue queue, PrintTicket ticket )
    {
      if( queue == null )
        return null;

      try
      {
        // When no ticket is given, capabilities are still queried from the queue alone rather than
        // returning null.
        if( ticket != null )
          return queue.GetPrintCapabilities( ticket );

        return queue.GetPrintCapabilities();
      }
      catch( PrintQueueException )
      {
        return null;
      }
    }

    internal static Size GetPageSize( PrintTicket ticket )
    {
      try
      {
        if( ticket != null )
        {
          var pageMediaSize = ticket.PageMediaSize;
          if( pageMediaSize == null )
            return Size.Empty;

          // A missing dimension becomes 0, so a ticket with only a width of 816 yields Size(816,
          // 0); Size.Empty comes only from a null ticket, a null media size or an exception.
          return new Size( pageMediaSize.Width ?? 0, pageMediaSize.Height ?? 0 );
        }
      }
      catch( PrintQueueException )
      {
      }

      return Size.Empty;
    }

    internal static Rect GetImageableArea( PrintQueue queue, PrintTicket ticket )
    {
      try
      {
        var printCapabilities = GetPrintCapabilities( queue, ticket );

        if( printCapabilities != null )
        {
          var area = printCapabilities.PageImageableArea;
          if( area != null )
          {
            var pageOrientation = GetPageOrientation( ticket );

            // Both landscape orientations swap the axes, so an area with origin (10, 20) and
            // extent (500, 700) becomes Rect(20, 10, 700, 500).
            if( ( pageOrientation == PageOrientation.Landscape ) || ( pageOrientation == PageOrientation.ReverseLandscape ) )
              return new Rect( area.OriginHeight, area.OriginWidth, area.ExtentHeight, area.ExtentWidth );

            return new Rect( area.OriginWidth, area.OriginHeight, area.ExtentWidth, area.ExtentHeight );
          }
        }
      }
      catch( PrintQueueException )
      {
      }

      return Rect.Empty;
    }

    internal static PageOrientation GetPageOrientation( PrintTicket ticket )
    {
      try
      {
        if( ticket != null )
          return ticket.PageOrientation ?? PageOrientation.Unknown;
      }
      catch( PrintQueueException )
      {
      }

      return PageOrientation.Unknown;
    }

    internal static bool MergePrintTicket( PrintQueue queue, PrintTicket baseTicket, PrintTicket deltaTicket )
    {
      if( ( queue == null ) || ( baseTicket == null ) || ( deltaTicket == null ) )
        return false;

      try
      {
        // The delta ticket is merged over the base ticket and validated by the queue.
        var validationResult = queue.MergeAndValidatePrintTicket( baseTicket, deltaTicket );
        // On any conflict the queue's user ticket is left unchanged and false is returned.
        if( validationResult.ConflictStatus == ConflictStatus.NoConflict )
        {
          queue.UserPrintTicket = validationResult.ValidatedPrintTicket;
          return true;
        }
      }
      catch( PrintQueueException )
      {
      }

      return false;
    }
  }
}
