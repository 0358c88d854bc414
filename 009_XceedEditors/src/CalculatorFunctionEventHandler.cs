/*
 * Declares the calculator function event delegate and the enum naming each calculator key
 * function.
 */
using System;
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void CalculatorFunctionEventHandler( object sender, CalculatorFunctionEventArgs e ); 

  /// <summary>
  /// Values run contiguously from 0x0 to 0x18, 25 entries, so a value can index a 25-element array;
  /// digits are not numbered by face value, e.g. Seven is 0x6 and Zero is 0x15.
  /// </summary>
  public enum CalculatorFunctions 
  {
    Clear           = 0x0,
    BackSpace       = 0x1,
    OpenParenthesis = 0x2,
    CloseParenthesis= 0x3,
    Divide          = 0x4,
    MemoryClear     = 0x5,
    Seven           = 0x6,
    Eight           = 0x7,
    Nine            = 0x8,
    Multiply        = 0x9,
    MemoryEqual     = 0xA,
    Four            = 0xB,
    Five            = 0xC,
    Six             = 0xD,
    Subtract        = 0xE,
    MemoryAdd       = 0xF,
    One             = 0x10,
    Two             = 0x11,
    Three           = 0x12,
    Add             = 0x13,
    MemoryRecall    = 0x14,
    Zero            = 0x15,
    ChangeSign      = 0x16,
    Decimal         = 0x17,
    Equal           = 0x18
  }
}
