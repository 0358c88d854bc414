/*
 * Loads country flag images from PNG resources embedded in the assembly and hands them out through
 * one lazily created shared instance. That instance keeps decoded images in a dictionary keyed by
 * full resource name, so each flag that is found is decoded once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Xceed.Silverlight.Compatibility;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class FlagsProvider
  {
    private const string NotFound = "notfound";

    static FlagsProvider InstanceCache;

    Dictionary<string, BitmapImage> m_flagCache = new Dictionary<string, BitmapImage>();

    private FlagsProvider()
    {
    }

    public static FlagsProvider Instance
    {
      get
      {
        if( InstanceCache == null )
        {
          InstanceCache = new FlagsProvider();
        }

        return InstanceCache;
      }
    }

    public BitmapImage GetFlagFromCountryName( string countryName )
    {
			BitmapImage result = null;

      if( string.IsNullOrEmpty( countryName ) )
      {
        countryName = NotFound;
      }

			// Names are lowercased with the invariant culture, so "France" and "FRANCE" both map
			// to ...Flags.france.png and share one cache entry.
			string countryNameInResource = string.Format( "Xceed.Silverlight.Samples.SampleData.Flags.{0}.png", countryName.ToLowerInvariant() );

      if( ! m_flagCache.TryGetValue( countryNameInResource, out result ) )
			{
				Stream flagFile = GetType().Assembly.GetManifestResourceStream( countryNameInResource );

				if( flagFile == null )
				{
					// The fallback image is cached only under the not-found key, so a missing
					// country queries the assembly again on every call.
					result = GetFlagFromCountryName( NotFound );
				}
				else
				{
					result = new BitmapImage();
					result.SetSource( flagFile );

					m_flagCache.Add( countryNameInResource, result );
				}
			}

      return result;
    }
  }
}
