using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.FileSystem
{
  /// <summary>
  /// The options of nested file system operations: each operation pushes the options object it
  /// was given (e.g. a compression options object) and pops it when it ends. A lookup walks from
  /// the innermost options outward.
  /// </summary>
  public class FileSystemOperationOptionStack
  {
    public FileSystemOperationOptionStack()
    {
    }

    public int Count
    {
      get
      {
        lock( m_options )
        {
          return m_options.Count;
        }
      }
    }

    public void Push( object options )
    {
      lock( m_options )
      {
        m_options.Add( options );
      }
    }

    public object Pop()
    {
      lock( m_options )
      {
        if( m_options.Count == 0 )
          throw new InvalidOperationException( "The option stack is empty." );

        object options = m_options[ m_options.Count - 1 ];
        m_options.RemoveAt( m_options.Count - 1 );

        return options;
      }
    }

    /// <summary>
    /// The innermost option object that is an instance of one of the types; an options entry that
    /// is a collection is searched element by element. Returns defaultObject when none matches or
    /// the stack is null.
    /// </summary>
    public static object GetOptionObjectFromTypes( FileSystemOperationOptionStack stack, object defaultObject, Type[] types )
    {
      if( types == null )
        throw new ArgumentNullException( "types" );

      if( stack == null )
        return defaultObject;

      object[] options;

      lock( stack.m_options )
      {
        options = stack.m_options.ToArray();
      }

      for( int i = options.Length - 1; i >= 0; i-- )
      {
        object found = FindOptionObject( options[ i ], types );

        if( found != null )
          return found;
      }

      return defaultObject;
    }

    private static object FindOptionObject( object options, Type[] types )
    {
      if( options == null )
        return null;

      if( IsOfOneType( options, types ) )
        return options;

      IEnumerable collection = options as IEnumerable;

      if( ( collection != null ) && !( options is string ) )
      {
        foreach( object option in collection )
        {
          if( ( option != null ) && IsOfOneType( option, types ) )
            return option;
        }
      }

      return null;
    }

    private static bool IsOfOneType( object option, Type[] types )
    {
      foreach( Type type in types )
      {
        if( ( type != null ) && type.IsInstanceOfType( option ) )
          return true;
      }

      return false;
    }

    private List<object> m_options = new List<object>();
  }

  /// <summary>
  /// Pushes an operation's options on a stack for the length of a using block. With a null stack
  /// a new one is made.
  /// </summary>
  public class AutoPopFileSystemOperationOptions : IDisposable
  {
    public AutoPopFileSystemOperationOptions( object options, FileSystemOperationOptionStack optionStack )
    {
      m_optionStack = ( optionStack == null ) ? new FileSystemOperationOptionStack() : optionStack;
      m_optionStack.Push( options );
    }

    public FileSystemOperationOptionStack OptionStack
    {
      get { return m_optionStack; }
    }

    public void Dispose()
    {
      if( !m_disposed )
      {
        m_disposed = true;
        m_optionStack.Pop();
      }
    }

    private FileSystemOperationOptionStack m_optionStack;
    private bool m_disposed; // = false
  }

  /// <summary>
  /// An object that groups several changes into one update (e.g. a zip archive rewritten once at
  /// the end of the batch). Each BeginUpdate is matched by an EndUpdate of the same form.
  /// </summary>
  public interface IBatchUpdateable
  {
    void BeginUpdate();

    void BeginUpdate( object options );

    void BeginUpdate( FileSystemEvents events, object userData );

    void BeginUpdate( FileSystemEvents events, object userData, object options );

    void EndUpdate();

    void EndUpdate( object options );

    void EndUpdate( FileSystemEvents events, object userData );

    void EndUpdate( FileSystemEvents events, object userData, object options );
  }
}
