/*
 * Defines two serializable exception types for the docking library: a general one derived from
 * ApplicationException and an internal one derived from it, so code catching the general type also
 * catches internal ones. Each type offers the usual four constructors, and every one passes its
 * arguments straight to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Xceed.DockingWindows
{
	#region DockingWindowsException Class

	[Serializable]
  public class DockingWindowsException : ApplicationException
  {
    #region Constructors
    public DockingWindowsException()
    {
    }

    public DockingWindowsException( string message ) : base( message )
    {
    }

    public DockingWindowsException( string message, Exception inner ) : base( message, inner )
    {
    }

    /// <summary>
    /// Used when an instance is deserialized; protected so a derived type can chain to it.
    /// </summary>
    protected DockingWindowsException( SerializationInfo info, StreamingContext context )
      : base( info, context )
    {
    }
    #endregion
  }
  #endregion

	#region DockingWindowsInternalException Class

	[Serializable]
  public class DockingWindowsInternalException : DockingWindowsException
  {
    #region Constructors
    public DockingWindowsInternalException()
    {
    }

    public DockingWindowsInternalException( string message ) : base( message )
    {
    }

    public DockingWindowsInternalException( string message, Exception inner ) : base( message, inner )
    {
    }

    protected DockingWindowsInternalException( SerializationInfo info, StreamingContext context )
      : base( info, context )
    {
    }
    #endregion
  }
  #endregion
}
