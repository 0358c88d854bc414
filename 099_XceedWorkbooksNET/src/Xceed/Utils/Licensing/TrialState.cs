/*
 * Three trial stages in declared order, Welcome first at 0.
 */
namespace Xceed.Utils.Licensing
{
	internal enum TrialState
	{
		Welcome,
		FirstTrial,
		Trial
	}
}
