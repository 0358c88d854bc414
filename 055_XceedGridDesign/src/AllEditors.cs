/*
 * A single shared table links each designed grid component to its editor.
 */
using System.Collections;

namespace Xceed.Grid.Design
{
  internal class AllEditors
  {
    static public Hashtable Editors = new Hashtable();
  }
}
