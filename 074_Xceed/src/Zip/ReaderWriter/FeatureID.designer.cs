namespace Xceed.Zip.ReaderWriter
{
	internal enum FeatureID
	{
		NoFeatureSpecified = 0
	}

}
