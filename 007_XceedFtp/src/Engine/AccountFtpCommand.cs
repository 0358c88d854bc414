/*
 * Represents the FTP ACCT command: it holds one account name, checked to be non-null and non-empty
 * at construction, renders it as command text through ToString, and is cloned by GetCopy through
 * the protected copy constructor.
 */
using System;
using System.Security;

namespace Xceed.Ftp.Engine
{
  internal class AccountFtpCommand : FtpCommand
  {
    private string m_accountName = String.Empty;

    #region Constructors

    /// <summary>
    /// Rejects null and empty names, so any command built here carries a non-empty account.
    /// </summary>
    public AccountFtpCommand( string accountName )
    {
      if( accountName == null )
        throw new ArgumentNullException( "accountName" );
      if( accountName.Length == 0 )
        throw new ArgumentException( "The account name cannot be empty.", "accountName" );

      m_accountName = accountName;
    }

    public AccountFtpCommand()
      : this( String.Empty )
    {
    }

    protected AccountFtpCommand( AccountFtpCommand template )
      : base( template )
    {
      m_accountName = template.m_accountName;
    }

    #endregion

    #region Properties

    public string AccountName
    {
      get
      {
        return m_accountName;
      }
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new AccountFtpCommand( this );
    }

    /// <summary>
    /// Produces the wire text; an account of "billing" gives "ACCT billing".
    /// </summary>
    public override string ToString()
    {
      return "ACCT " + m_accountName;
    }
  }
}
