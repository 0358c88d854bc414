using System;
using System.Data;

namespace Xceed.Wpf.DataGrid.Samples.SampleData
{
  /// <summary>
  /// The samples' data sets. The music library is read from the embedded MusicLibrary.xml into a new DataSet on
  /// each call, so each caller may change its copy.
  /// </summary>
  public static class DataProvider
  {
    public static DataSet GetMusicLibraryDataSet()
    {
      var dataSet = new DataSet( "MusicLibrary" );
      var songs = dataSet.Tables.Add( "Songs" );
      var id = songs.Columns.Add( "SongID", typeof( int ) );
      songs.Columns.Add( "Title", typeof( string ) );
      songs.Columns.Add( "Artist", typeof( string ) );
      songs.Columns.Add( "Album", typeof( string ) );
      songs.Columns.Add( "Genre", typeof( string ) );
      songs.Columns.Add( "Year", typeof( int ) );
      songs.Columns.Add( "Length", typeof( TimeSpan ) );
      songs.Columns.Add( "Rating", typeof( int ) );
      songs.PrimaryKey = new DataColumn[] { id };

      using( var stream = typeof( DataProvider ).Assembly.GetManifestResourceStream( "Xceed.Wpf.DataGrid.Samples.SampleData.MusicLibrary.xml" ) )
      {
        dataSet.ReadXml( stream, XmlReadMode.IgnoreSchema );
      }

      dataSet.AcceptChanges();
      return dataSet;
    }
  }
}
