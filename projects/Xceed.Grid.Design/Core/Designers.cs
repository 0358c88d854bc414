using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Base designer of the grid's cells (column manager cells, value cells).
  /// </summary>
  internal class CellDesigner : ComponentDesigner
  {
  }

  /// <summary>
  /// Base designer of the grid's columns.
  /// </summary>
  internal class BaseColumnDesigner : ComponentDesigner
  {
  }

  /// <summary>
  /// Base CodeDOM serializer of the grid's columns: the column is written and read by the
  /// standard component serializer; derived serializers add their statements after it.
  /// </summary>
  internal class BaseColumnSerializer : CodeDomSerializer
  {
    private CodeDomSerializer GetBaseSerializer( IDesignerSerializationManager manager )
    {
      return (CodeDomSerializer)manager.GetSerializer( typeof( Component ), typeof( CodeDomSerializer ) );
    }

    public override object Deserialize( IDesignerSerializationManager manager, object codeDomObject )
    {
      return this.GetBaseSerializer( manager ).Deserialize( manager, codeDomObject );
    }

    public override object Serialize( IDesignerSerializationManager manager, object value )
    {
      return this.GetBaseSerializer( manager ).Serialize( manager, value );
    }
  }
}
