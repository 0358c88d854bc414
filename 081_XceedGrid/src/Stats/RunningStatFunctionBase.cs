/*
 * Base for statistics that can resume from another instance's accumulated state through
 * InitRunningStat instead of starting empty.
 */
using System;

namespace Xceed.Grid.Stats
{
  internal abstract class RunningStatFunctionBase : StatFunctionBase
  {
    public abstract void InitRunningStat( StatFunctionBase previousStatFunction );

    public RunningStatFunctionBase( Type resultDataType, Type accumulationDataType )
      : base( resultDataType, accumulationDataType )
    {
    }
  }
}
