/*
 * Reports a length above a maximum, storing both sizes as uint and handing them back as int
 * through the properties; the first constructor fills the default format, while the second uses
 * the caller's message as the format with the same two arguments.
 */
namespace Xceed.SSH.Core
{
  public class InvalidLengthException : SSHException
  {
    public const string DefaultMessageFormat = "Invalid length. The length should have a maximum value of {0}, but the actual value is {1}.";
    /// <summary>
    /// Both sizes reach String.Format as uint, so a negative actual size such as -1 appears in the
    /// text as 4294967295, while ActualSize casts back and returns -1.
    /// </summary>
    public InvalidLengthException( int maximumExpectedSize, int actualSize )
      : base( DefaultMessageFormat, ( uint )( maximumExpectedSize ), ( uint )( actualSize ) )
    {
      this.Initialize( maximumExpectedSize, actualSize );
    }
    public InvalidLengthException( string message, int maximumExpectedSize, int actualSize )
      : base( message, ( uint )( maximumExpectedSize ), ( uint )( actualSize ) )
    {
      this.Initialize( maximumExpectedSize, actualSize );
    }

    private void Initialize( int maximumExpectedSize, int actualSize )
    {
      this.m_maximumExpectedSize = ( uint )maximumExpectedSize;
      this.m_actualSize = ( uint )actualSize;
    }

    public int MaximumExpectedSize
    {
      get
      {
        return ( int )( this.m_maximumExpectedSize );
      }
    }

    public int ActualSize
    {
      get
      {
        return ( int )( this.m_actualSize );
      }
    }

    private uint m_maximumExpectedSize;
    private uint m_actualSize;
  }
}
