/*
 * Holds one Type value, read and written through the Type property without checks.
 */
using System;
using System.ComponentModel.Design;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
  public class TargetConverterType
  {
    private Type _converterType;
    public Type Type
    {
      get { return _converterType; }
      set { _converterType = value; }
    }
  }
}
