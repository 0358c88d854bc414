/*
 * Defines an attribute that carries one settable string, which is read and written through Name.
 */
using System;using System.Linq;

namespace Xceed.Wpf.Toolkit
{
   /// <summary>
   /// Summary description for ShowName.
   /// </summary>
   public class ShowNameAttribute : Attribute
   {  
      /// <summary>
      /// Holds Name's value and stays null until it is assigned.
      /// </summary>
      string _ShowName;
      public string Name 
      {
         get { return _ShowName; }
         set { _ShowName = value; }
      }
   }
}
