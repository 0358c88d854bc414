/*
 * Internal delegate signature: a sender object plus OldNewValuesPropertyChangedEventArgs
 * arguments.
 */
namespace Xceed.Workbooks.NET
{
  internal delegate void OldNewValuesPropertyChangedEventHandler( object sender, OldNewValuesPropertyChangedEventArgs e );
}
