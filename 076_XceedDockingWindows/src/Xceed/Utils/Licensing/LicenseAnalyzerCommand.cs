/*
 * Defines two command codes with explicit values, 0 and 1001.
 */
namespace Xceed.Utils.Licensing
{
	internal enum LicenseAnalyzerCommand 
	{
		DoNothingCommand = 0,
		StartEvaluation  = 1001
	};
}
