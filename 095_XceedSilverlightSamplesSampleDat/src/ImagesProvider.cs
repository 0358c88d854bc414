/*
 * Loads images embedded in this assembly by short name and returns them either as Silverlight
 * BitmapImage objects or as raw streams. GetImageSourceFromResourceName builds on
 * GetImageStreamFromResourceName. Both methods cache their results by name in dictionaries on the
 * one shared instance that Instance exposes. Each resource is copied into memory once, and the
 * stream is rewound before it is returned, so every caller gets the same MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Xceed.Silverlight.Compatibility;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class ImagesProvider
  {
    #region Private fields

    Dictionary<string, BitmapImage> m_imageSourceCache = new Dictionary<string, BitmapImage>();
    Dictionary<string, Stream> m_imageStreamCache = new Dictionary<string, Stream>();

    #endregion //Private fields

    #region Constructors

    private ImagesProvider()
    {
    }

    #endregion //Constructors

    #region Static

    /// <summary>
    /// Created on first access to Instance; the private constructor makes that property the only
    /// way to get an object.
    /// </summary>
    static ImagesProvider InstanceCache;
    public static ImagesProvider Instance
    {
      get
      {
        if( InstanceCache == null )
        {
          InstanceCache = new ImagesProvider();
        }

        return InstanceCache;
      }
    }

    #endregion //Static

    #region Public Methods

    public BitmapImage GetImageSourceFromResourceName( string resourceName )
    {
      BitmapImage imageSource = null;
      if( string.IsNullOrEmpty( resourceName ) )
        return null;

      // Only successful loads are cached, so a name with no matching resource is looked up again
      // on every call.
      if( !m_imageSourceCache.TryGetValue( resourceName, out imageSource ) )
      {
        Stream imageStream = GetImageStreamFromResourceName( resourceName );
        if( imageStream != null )
        {
          imageSource = new BitmapImage();
          imageSource.SetSource( imageStream );
          m_imageSourceCache.Add( resourceName, imageSource );
        }
      }

      return imageSource;
    }

    public Stream GetImageStreamFromResourceName( string resourceName )
    {
      Stream imageStream = null;
      if( string.IsNullOrEmpty( resourceName ) )
        return null;

      // Only the resource lookup uses the lowercased name; both caches use the name as given, so
      // "A.png" and "a.png" get separate entries for the same resource.
      string fullResourceName = string.Format( "Xceed.Silverlight.Samples.SampleData.Images.{0}", resourceName.ToLowerInvariant() );

      if( !m_imageStreamCache.TryGetValue( resourceName, out imageStream ) )
      {
        imageStream = GetType().Assembly.GetManifestResourceStream( fullResourceName );
        if( imageStream != null )
        {
          int nBytes = ( int )( imageStream.Length );
          Byte[] imageSourceData = new Byte[ nBytes ];
          imageStream.Read( imageSourceData, 0, nBytes );
          imageStream = new MemoryStream( imageSourceData );
          m_imageStreamCache.Add( resourceName, imageStream );
        }
      }

      if( imageStream != null )
      {
        // The cached stream is shared, so an earlier reader may have left its position at the end.
        imageStream.Seek( 0, SeekOrigin.Begin );
      }

      return imageStream;
    }

    #endregion //Public Methods
  }
}
