using System;
using System.Data;

namespace Xceed.Grid
{
   /// <summary>
   /// Provides data for the <see cref="GridControl.InitializingNewDataRow"/> event.
   /// </summary>
   public class InitializingNewDataRowEventArgs : EventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="InitializingNewDataRowEventArgs"/> class.
      /// </summary>
      /// <param name="dataRow">The new <see cref="DataRow"/> being inserted.</param>
      public InitializingNewDataRowEventArgs( DataRow dataRow )
      {
         // No null check here, so DataRow can be null if a caller passes null.
         m_dataRow = dataRow;
      }

      /// <summary>
      /// Gets a reference to the <see cref="DataRow"/> being inserted.
      /// </summary>
      public DataRow DataRow
      {
         // Same instance given to the constructor; edits made by handlers land on that row itself.
         get
         {
            return m_dataRow;
         }
      }

      private DataRow m_dataRow = null;
   }
}
