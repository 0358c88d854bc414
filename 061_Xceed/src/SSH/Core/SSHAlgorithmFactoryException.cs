/*
 * Reports that an algorithm factory could not create an object for a named algorithm, keeping the
 * factory type and the name; the two short constructors route through the full one, which hands
 * the format and arguments to SSHException.
 */
using System;

namespace Xceed.SSH.Core
{
  public class SSHAlgorithmFactoryException : SSHException
  {
    public const string DefaultMessage = "The algorithm factory '{0}' could not create an object for '{1}'";
    /// <summary>
    /// factory and algorithmName go in twice, once to be stored and once as format arguments, so
    /// {0} shows the type's string form (its full name) and {1} the algorithm name.
    /// </summary>
    public SSHAlgorithmFactoryException( Type factory, string algorithmName )
      : this( factory, algorithmName, null, DefaultMessage, factory, algorithmName )
    {
    }
    public SSHAlgorithmFactoryException( Type factory, string algorithmName, Exception innerException )
      : this( factory, algorithmName, innerException, DefaultMessage, factory, algorithmName )
    {
    }
    public SSHAlgorithmFactoryException( Type factory, string algorithmName, Exception innerException, string format, params object[] args )
      : base( innerException, format, args )
    {
      this.AlgorithmFactoryInternal = factory;
      this.AlgorithmNameInternal = algorithmName;
    }

    public Type AlgorithmFactory
    {
      get
      {
        return this.AlgorithmFactoryInternal;
      }
    }

    public string AlgorithmName
    {
      get
      {
        return this.AlgorithmNameInternal;
      }
    }

    protected Type AlgorithmFactoryInternal;
    protected string AlgorithmNameInternal;
  }
}
