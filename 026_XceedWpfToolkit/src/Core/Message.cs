/*
 * Builds a text message from an encoded sequence of numbers and writes it once per process to the
 * trace listeners. The Data iterator yields one number per character. ShowMessage feeds that
 * sequence through ConvVal to turn each number into a char, joins the chars into a string and
 * hands the string to Trace.WriteLine. The static flag m_shown is the only shared state: it is
 * checked before the write and set after it, so later calls do nothing. Defining TRACE here keeps
 * the Trace call compiled in even when the build does not define that symbol.
 */
#define TRACE

namespace Xceed.Wpf.Toolkit.Core
{
   /// <summary>
   /// Static holder for the one-time trace message: it has no instances, and its only state is the
   /// flag below, which lives for the whole AppDomain.
   /// </summary>
   internal static class Message
   {
      /// <summary>
      /// Starts false by default and becomes true only after a call to ShowMessage has written the
      /// message. Nothing in this class sets it back to false, so the message appears at most once
      /// per AppDomain through the normal path.
      /// </summary>
      private static bool m_shown;

      /// <summary>
      /// Sequence of encoded character codes, in the exact order the characters appear in the
      /// message. The property has no backing storage: it is a C# iterator, so each enumeration
      /// re-runs the getter from the start and produces the values lazily. The string is only
      /// assembled when ShowMessage enumerates it.
      /// </summary>
      private static System.Collections.Generic.IEnumerable<ulong> Data
      {
         // Each yield return hands out one value and pauses the iterator until the consumer asks
         // for the next one. Select in ShowMessage pulls values one at a time in this order.
         // Reordering, inserting or deleting a yield therefore changes the output text at that
         // same position.
         get
         {
            // Every value here is stored in the form that ConvVal reverses, so a character with
            // code c must be written as 3 * c + 5. For example, code 1 is stored as 8, because (8
            // - 5) / 3 = 1. An entry that does not fit the 3 * c + 5 form is rounded down by the
            // integer division, not rejected. Any edit must keep that form, or a different
            // character comes out.
            yield return 44ul; yield return 35ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 44ul; yield return 35ul; yield return 266ul;
            yield return 200ul; yield return 251ul; yield return 239ul; yield return 224ul; yield return 239ul;
            yield return 218ul; yield return 179ul; yield return 101ul; yield return 257ul; yield return 317ul;
            yield return 308ul; yield return 101ul; yield return 302ul; yield return 338ul; yield return 332ul;
            yield return 341ul; yield return 338ul; yield return 335ul; yield return 308ul; yield return 335ul;
            yield return 353ul; yield return 101ul; yield return 107ul; yield return 212ul; yield return 365ul;
            yield return 353ul; yield return 308ul; yield return 335ul; yield return 305ul; yield return 308ul;
            yield return 305ul; yield return 101ul; yield return 266ul; yield return 245ul; yield return 215ul;
            yield return 101ul; yield return 257ul; yield return 338ul; yield return 338ul; yield return 329ul;
            yield return 326ul; yield return 320ul; yield return 353ul; yield return 107ul; yield return 101ul;
            yield return 368ul; yield return 338ul; yield return 356ul; yield return 101ul; yield return 296ul;
            yield return 347ul; yield return 308ul; yield return 101ul; yield return 302ul; yield return 356ul;
            yield return 347ul; yield return 347ul; yield return 308ul; yield return 335ul; yield return 353ul;
            yield return 329ul; yield return 368ul; yield return 101ul; yield return 356ul; yield return 350ul;
            yield return 320ul; yield return 335ul; yield return 314ul; yield return 101ul; yield return 320ul;
            yield return 350ul; yield return 101ul; yield return 314ul; yield return 338ul; yield return 359ul;
            yield return 308ul; yield return 347ul; yield return 335ul; yield return 308ul; yield return 305ul;
            yield return 101ul; yield return 299ul; yield return 368ul; yield return 101ul; yield return 353ul;
            yield return 317ul; yield return 308ul; yield return 101ul; yield return 269ul; yield return 302ul;
            yield return 308ul; yield return 308ul; yield return 305ul; yield return 101ul; yield return 206ul;
            yield return 338ul; yield return 332ul; yield return 332ul; yield return 356ul; yield return 335ul;
            yield return 320ul; yield return 353ul; yield return 368ul; yield return 101ul; yield return 233ul;
            yield return 320ul; yield return 302ul; yield return 308ul; yield return 335ul; yield return 350ul;
            yield return 308ul; yield return 101ul; yield return 200ul; yield return 314ul; yield return 347ul;
            yield return 308ul; yield return 308ul; yield return 332ul; yield return 308ul; yield return 335ul;
            yield return 353ul; yield return 44ul; yield return 35ul; yield return 296ul; yield return 335ul;
            yield return 305ul; yield return 101ul; yield return 341ul; yield return 308ul; yield return 347ul;
            yield return 332ul; yield return 320ul; yield return 353ul; yield return 350ul; yield return 101ul;
            yield return 239ul; yield return 242ul; yield return 239ul; yield return 140ul; yield return 302ul;
            yield return 338ul; yield return 332ul; yield return 332ul; yield return 308ul; yield return 347ul;
            yield return 302ul; yield return 320ul; yield return 296ul; yield return 329ul; yield return 101ul;
            yield return 356ul; yield return 350ul; yield return 308ul; yield return 101ul; yield return 338ul;
            yield return 335ul; yield return 329ul; yield return 368ul; yield return 143ul; yield return 101ul;
            yield return 203ul; yield return 368ul; yield return 101ul; yield return 302ul; yield return 338ul;
            yield return 335ul; yield return 353ul; yield return 320ul; yield return 335ul; yield return 356ul;
            yield return 320ul; yield return 335ul; yield return 314ul; yield return 101ul; yield return 356ul;
            yield return 350ul; yield return 320ul; yield return 335ul; yield return 314ul; yield return 101ul;
            yield return 353ul; yield return 317ul; yield return 320ul; yield return 350ul; yield return 101ul;
            yield return 359ul; yield return 308ul; yield return 347ul; yield return 350ul; yield return 320ul;
            yield return 338ul; yield return 335ul; yield return 137ul; yield return 101ul; yield return 368ul;
            yield return 338ul; yield return 356ul; yield return 101ul; yield return 296ul; yield return 347ul;
            yield return 308ul; yield return 101ul; yield return 302ul; yield return 338ul; yield return 335ul;
            yield return 311ul; yield return 320ul; yield return 347ul; yield return 332ul; yield return 320ul;
            yield return 335ul; yield return 314ul; yield return 101ul; yield return 353ul; yield return 317ul;
            yield return 296ul; yield return 353ul; yield return 101ul; yield return 353ul; yield return 317ul;
            yield return 320ul; yield return 350ul; yield return 101ul; yield return 302ul; yield return 338ul;
            yield return 332ul; yield return 341ul; yield return 338ul; yield return 335ul; yield return 308ul;
            yield return 335ul; yield return 353ul; yield return 44ul; yield return 35ul; yield return 320ul;
            yield return 350ul; yield return 101ul; yield return 338ul; yield return 335ul; yield return 329ul;
            yield return 368ul; yield return 101ul; yield return 299ul; yield return 308ul; yield return 320ul;
            yield return 335ul; yield return 314ul; yield return 101ul; yield return 356ul; yield return 350ul;
            yield return 308ul; yield return 305ul; yield return 101ul; yield return 311ul; yield return 338ul;
            yield return 347ul; yield return 101ul; yield return 296ul; yield return 101ul; yield return 335ul;
            yield return 338ul; yield return 335ul; yield return 140ul; yield return 302ul; yield return 338ul;
            yield return 332ul; yield return 332ul; yield return 308ul; yield return 347ul; yield return 302ul;
            yield return 320ul; yield return 296ul; yield return 329ul; yield return 101ul; yield return 341ul;
            yield return 356ul; yield return 347ul; yield return 341ul; yield return 338ul; yield return 350ul;
            yield return 308ul; yield return 143ul; yield return 101ul; yield return 224ul; yield return 311ul;
            yield return 101ul; yield return 368ul; yield return 338ul; yield return 356ul; yield return 101ul;
            yield return 296ul; yield return 347ul; yield return 308ul; yield return 101ul; yield return 356ul;
            yield return 350ul; yield return 320ul; yield return 335ul; yield return 314ul; yield return 101ul;
            yield return 353ul; yield return 317ul; yield return 320ul; yield return 350ul; yield return 101ul;
            yield return 302ul; yield return 338ul; yield return 332ul; yield return 341ul; yield return 338ul;
            yield return 335ul; yield return 308ul; yield return 335ul; yield return 353ul; yield return 101ul;
            yield return 320ul; yield return 335ul; yield return 101ul; yield return 296ul; yield return 101ul;
            yield return 302ul; yield return 338ul; yield return 332ul; yield return 332ul; yield return 308ul;
            yield return 347ul; yield return 302ul; yield return 320ul; yield return 296ul; yield return 329ul;
            yield return 101ul; yield return 296ul; yield return 341ul; yield return 341ul; yield return 329ul;
            yield return 320ul; yield return 302ul; yield return 296ul; yield return 353ul; yield return 320ul;
            yield return 338ul; yield return 335ul; yield return 137ul; yield return 44ul; yield return 35ul;
            yield return 341ul; yield return 329ul; yield return 308ul; yield return 296ul; yield return 350ul;
            yield return 308ul; yield return 101ul; yield return 302ul; yield return 338ul; yield return 335ul;
            yield return 353ul; yield return 296ul; yield return 302ul; yield return 353ul; yield return 101ul;
            yield return 269ul; yield return 302ul; yield return 308ul; yield return 308ul; yield return 305ul;
            yield return 122ul; yield return 350ul; yield return 101ul; yield return 350ul; yield return 296ul;
            yield return 329ul; yield return 308ul; yield return 350ul; yield return 101ul; yield return 353ul;
            yield return 308ul; yield return 296ul; yield return 332ul; yield return 101ul; yield return 299ul;
            yield return 368ul; yield return 101ul; yield return 308ul; yield return 332ul; yield return 296ul;
            yield return 320ul; yield return 329ul; yield return 101ul; yield return 296ul; yield return 353ul;
            yield return 101ul; yield return 350ul; yield return 296ul; yield return 329ul; yield return 308ul;
            yield return 350ul; yield return 197ul; yield return 365ul; yield return 302ul; yield return 308ul;
            yield return 308ul; yield return 305ul; yield return 143ul; yield return 302ul; yield return 338ul;
            yield return 332ul; yield return 101ul; yield return 338ul; yield return 347ul; yield return 101ul;
            yield return 359ul; yield return 320ul; yield return 350ul; yield return 320ul; yield return 353ul;
            yield return 44ul; yield return 35ul; yield return 317ul; yield return 353ul; yield return 353ul;
            yield return 341ul; yield return 350ul; yield return 179ul; yield return 146ul; yield return 146ul;
            yield return 365ul; yield return 302ul; yield return 308ul; yield return 308ul; yield return 305ul;
            yield return 143ul; yield return 302ul; yield return 338ul; yield return 332ul; yield return 146ul;
            yield return 308ul; yield return 335ul; yield return 146ul; yield return 338ul; yield return 356ul;
            yield return 347ul; yield return 140ul; yield return 341ul; yield return 347ul; yield return 338ul;
            yield return 305ul; yield return 356ul; yield return 302ul; yield return 353ul; yield return 350ul;
            yield return 146ul; yield return 341ul; yield return 347ul; yield return 338ul; yield return 305ul;
            yield return 356ul; yield return 302ul; yield return 353ul; yield return 146ul; yield return 353ul;
            yield return 338ul; yield return 338ul; yield return 329ul; yield return 326ul; yield return 320ul;
            yield return 353ul; yield return 140ul; yield return 341ul; yield return 329ul; yield return 356ul;
            yield return 350ul; yield return 140ul; yield return 311ul; yield return 338ul; yield return 347ul;
            yield return 140ul; yield return 362ul; yield return 341ul; yield return 311ul; yield return 101ul;
            yield return 353ul; yield return 338ul; yield return 101ul; yield return 341ul; yield return 356ul;
            yield return 347ul; yield return 302ul; yield return 317ul; yield return 296ul; yield return 350ul;
            yield return 308ul; yield return 101ul; yield return 296ul; yield return 101ul; yield return 350ul;
            yield return 356ul; yield return 299ul; yield return 350ul; yield return 302ul; yield return 347ul;
            yield return 320ul; yield return 341ul; yield return 353ul; yield return 320ul; yield return 338ul;
            yield return 335ul; yield return 101ul; yield return 329ul; yield return 320ul; yield return 302ul;
            yield return 308ul; yield return 335ul; yield return 350ul; yield return 308ul; yield return 143ul;
            yield return 44ul; yield return 35ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul;
            yield return 131ul; yield return 131ul; yield return 131ul; yield return 131ul; yield return 44ul;
            // The iterator ends after this value. When the getter body reaches its closing brace,
            // the enumeration completes, and that end is what lets ToArray in ShowMessage stop and
            // size its array.
            yield return 35ul;
         }
      }

      /// <summary>
      /// Writes the decoded message through System.Diagnostics.Trace the first time it runs, and
      /// returns at once on later calls. It takes no input and returns nothing. The output goes to
      /// whatever listeners are registered in Trace.Listeners. With the default listener, that is
      /// the attached debugger's output.
      /// </summary>
      internal static void ShowMessage()
      {
         // Guard that makes repeat calls cost nothing: once the message has been written, the
         // sequence is not decoded again and nothing more is traced.
         if( m_shown )
            return;

         // Data is mapped through ConvVal, one char per value. ToArray then forces the whole lazy
         // sequence into a char array, and new string copies that array into the text.
         // Trace.WriteLine appends a line terminator through each listener. Because the file
         // defines TRACE at the top, this call stays in the compiled code. Trace.WriteLine is
         // marked Conditional("TRACE"), so without that definition the call would be removed
         // entirely in builds where TRACE is off.
         System.Diagnostics.Trace.WriteLine( new string( System.Linq.Enumerable.ToArray( System.Linq.Enumerable.Select( Data, ConvVal ) ) ) );
         // The flag is set only after the write returns. If decoding or a listener throws, the
         // flag stays false and a later call will try again instead of silently skipping the
         // message.
         m_shown = true;
      }

      /// <summary>
      /// Reverses the encoding used in Data. It turns one stored number into one UTF-16 char, and
      /// Select in ShowMessage calls it once per element.
      /// </summary>
      private static char ConvVal( ulong x )
      {
         // Subtracts 5, then integer-divides by 3, so the remainder is dropped. For example, 8
         // gives 3 / 3 = 1, and 10 gives 5 / 3 = 1 as well. Under the default unchecked context, a
         // value below 5 wraps around when subtracted as ulong, and the cast to char keeps only
         // the low 16 bits of the quotient. Inside a checked context, those same inputs would
         // throw OverflowException instead.
         return ( char ) ( ( x - 5ul ) / 3ul );
      }
   }
}
