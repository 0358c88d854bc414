using System;

namespace Xceed.Grid.Samples
{
  public partial class DataBinding
  {
    /// <summary>
    /// When a period is picked in the insertion row, empty years are filled with the first and last
    /// years of the composers of that period.
    /// </summary>
    private void PeriodCellValueChanged( object sender, EventArgs e )
    {
      Cell periodCell = ( Cell )sender;

      if( !( periodCell.Value is Period ) )
        return;

      Period period = ( Period )periodCell.Value;
      int firstBirth = int.MaxValue;
      int lastDeath = 0;

      foreach( Data.ComposerData composer in Data.Composers )
      {
        if( composer.Period != period )
          continue;

        firstBirth = Math.Min( firstBirth, composer.BirthYear );
        lastDeath = Math.Max( lastDeath, composer.DeathYear );
      }

      if( lastDeath == 0 )
        return;

      CellRow row = periodCell.ParentRow;

      if( row.Cells[ "BirthYear" ].Value == null || object.Equals( row.Cells[ "BirthYear" ].Value, 0 ) )
        row.Cells[ "BirthYear" ].Value = firstBirth;

      if( row.Cells[ "DeathYear" ].Value == null || object.Equals( row.Cells[ "DeathYear" ].Value, 0 ) )
        row.Cells[ "DeathYear" ].Value = lastDeath;
    }
  }
}
