/*
 * Declares a handler delegate taking a sender and OldNewValuesPropertyChangedEventArgs.
 */
namespace Xceed.Workbooks.NET
{
  internal delegate void OldNewValuesPropertyChangedEventHandlerCustom(object sender, OldNewValuesPropertyChangedEventArgs e);
}
