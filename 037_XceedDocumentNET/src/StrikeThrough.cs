/*
 * Three strike options; StrikeThroughType lists the same three in order.
 */
namespace Xceed.Document.NET
{
	public enum StrikeThrough
    {
       none,strike,doubleStrike
    }
}
