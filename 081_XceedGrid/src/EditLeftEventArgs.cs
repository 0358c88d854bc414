/*
 * Event data holding one boolean, set only by the constructor and exposed read-only through
 * Commited, so handlers cannot change it.
 */
using System;
using System.Security.Permissions;
using System.Drawing.Design;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Editors;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
public class EditLeftEventArgs : EventArgs
{
   public EditLeftEventArgs( bool commited )
   {
      m_commited = commited;
   }

   public bool Commited
   {
      get
      {
         return m_commited;
      }
   }

   private bool m_commited = false;
}
}
