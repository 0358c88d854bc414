using System;
using System.Linq;
using Xceed.Wpf.DataGrid.Samples.SampleData;
using Xunit;

namespace Xceed.Wpf.DataGrid.Tests
{
  /// <summary>
  /// ThemeExplorer's grids show DataProvider.GetMusicLibraryDataSet().Tables["Songs"].DefaultView.
  /// </summary>
  public class SampleDataTests
  {
    [Fact]
    public void TheSongsTableIsReadWithItsTypedColumns()
    {
      var songs = DataProvider.GetMusicLibraryDataSet().Tables[ "Songs" ];

      Assert.Equal( 20, songs.DefaultView.Count );
      // Find looks up by primary key, so the table must have one; Length, Year and Rating come
      // back typed, not as text.
      var first = songs.Rows.Find( 1 );
      Assert.Equal( "Cold Coffee", first[ "Title" ] );
      Assert.Equal( new TimeSpan( 0, 4, 47 ), first[ "Length" ] );
      Assert.Equal( 2005, first[ "Year" ] );
      Assert.True( songs.Rows.Cast<System.Data.DataRow>().All( row => ( int )row[ "Rating" ] >= 1 && ( int )row[ "Rating" ] <= 5 ) );
    }
  }
}
