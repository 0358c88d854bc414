using System;
using System.Data;

namespace Xceed.Grid
{
   /// <summary>
   /// Provides data for the <see cref="GridControl.RowInserted"/> event.
   /// </summary>
   public class RowInsertedEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="RowInsertedEventArgs"/> class.
      /// </summary>
      /// <param name="dataRow">The new <see cref="DataRow"/> that was inserted.</param>
      public RowInsertedEventArgs( DataRow dataRow )
      {
         // No null check here, so DataRow can be null if a caller passes null.
         m_dataRow = dataRow;
      }

      /// <summary>
      /// Gets a reference to the <see cref="DataRow"/> that was inserted.
      /// </summary>
      public DataRow DataRow
      {
         // Returns the row given at construction; handlers see that row, not a snapshot of it.
         get
         {
            return m_dataRow;
         }
      }

      private DataRow m_dataRow = null;
   }
}
