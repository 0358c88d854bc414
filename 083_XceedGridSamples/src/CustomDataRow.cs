/*
 * A data row numbered by a NumberedRowSelector indexed by data source position. Its cells are
 * CustomDataCell instances built with the row's CustomUI, and clones made through CreateInstance
 * keep that CustomUI.
 */
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  public class CustomDataRow : DataRow
  {
    private CustomUI m_customUI = null;

    public CustomDataRow( CustomUI customUI )
      : base ( new NumberedRowSelector( customUI, IndexTypeEnum.DataSourceIndex ) ) // Must initialize the rowSelector base class to a NumberedRowSelector
    {
      m_customUI = customUI;
    }

    protected internal CustomDataRow( DataRow template )
      : base ( template )
    {
      // Only a CustomDataRow template supplies a CustomUI; any other DataRow leaves m_customUI
      // null.
      CustomDataRow customTemplate = template as CustomDataRow;

      if( customTemplate != null )
        m_customUI = customTemplate.m_customUI;
    }

    protected override Row CreateInstance()
    {
      return new CustomDataRow( this );
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new CustomDataCell( m_customUI, parentColumn );
    }
  }
}
