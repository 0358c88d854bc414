/*
 * Declares a handler delegate that receives a sender and an OldNewValuesPropertyChangedEventArgs
 * instance.
 */
namespace Xceed.Workbooks.NET
{
	internal delegate void OldNewValuesPropertyChangedEventHandlerCustom( object sender, OldNewValuesPropertyChangedEventArgs e );
}
