/*
 * Looks up, by reflection, the members a numeric type needs in order to be edited as text: a
 * static Parse(string, NumberStyles, IFormatProvider), an instance ToString(string,
 * IFormatProvider), and public MinValue and MaxValue fields. The constructor rejects any type that
 * lacks IComparable or any of these members by throwing NotSupportedException. An instance built
 * through it therefore holds four non-null member handles. Callers then parse, format and read
 * bounds through the Invoke helpers and value properties without knowing the concrete type. For
 * example, typeof(int) passes, since Int32 provides all four members.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace Xceed.Editors
{
  internal struct DataTypeInfo
  {
    /// <summary>
    /// Checks run in this order, so a type missing several members reports the IComparable message
    /// first, then Parse, ToString, MinValue and MaxValue.
    /// </summary>
    public DataTypeInfo( System.Type type )
    {
      // GetInterface matches by interface name; null means the type does not implement
      // IComparable.
      if( type.GetInterface( "IComparable" ) == null )
        throw new NotSupportedException( MSG_IComparableNotImplemented ); 

      m_parseMethodInfo = GetParseMethodInfo( type );
      m_toStringMethodInfo = GetToStringMethodInfo( type );
      m_minValueFieldInfo = GetMinValueFieldInfo( type );
      m_maxValueFieldInfo = GetMaxValueFieldInfo( type );
    }

    public static MethodInfo GetToStringMethodInfo( System.Type type )
    {
      // The parameter types must match exactly, so a type offering only ToString(string) or only
      // ToString(IFormatProvider) is rejected.
      MethodInfo methodInfo = type.GetMethod( "ToString", new Type[]{ typeof( string ), typeof( System.IFormatProvider ) } );
      if( methodInfo == null )
        throw new NotSupportedException( MSG_ToStringMethodInfoNotFound );
      
      return methodInfo;
    }

    public static MethodInfo GetParseMethodInfo( System.Type type )
    {
      // Only the three-argument overload taking NumberStyles qualifies; a type with just
      // Parse(string) is rejected.
      MethodInfo methodInfo = type.GetMethod( "Parse", new Type[]{ typeof( string ), typeof( NumberStyles ), typeof( System.IFormatProvider ) } );
      if( methodInfo == null )
        throw new NotSupportedException( MSG_ParseMethodInfoNotFound );

      return methodInfo;
    }

    public static FieldInfo GetMinValueFieldInfo( System.Type type )
    {
      // GetField looks up a public field by this exact name; const fields such as Int32.MinValue
      // are found as well.
      FieldInfo fieldInfo = type.GetField( "MinValue" );
      if( fieldInfo == null )
        throw new NotSupportedException( MSG_MinValueFieldInfoNotFound );

      return fieldInfo;
    }

    public static FieldInfo GetMaxValueFieldInfo( System.Type type )
    {
      FieldInfo fieldInfo = type.GetField( "MaxValue" );
      if( fieldInfo == null )
        throw new NotSupportedException( MSG_MaxValueFieldInfoNotFound );

      return fieldInfo;
    }

    public MethodInfo ParseMethodInfo
    {
      get
      {
        return m_parseMethodInfo;
      }
    }

    public MethodInfo ToStringMethodInfo
    {
      get
      {
        return m_toStringMethodInfo;
      }
    }

    public FieldInfo MinValueFieldInfo
    {
      get
      {
        return m_minValueFieldInfo;
      }
    }

    public FieldInfo MaxValueFieldInfo
    {
      get
      {
        return m_maxValueFieldInfo;
      }
    }

    public object MinValue
    {
      get
      {
        // A null target is passed because MinValue is read as a static or const field.
        return m_minValueFieldInfo.GetValue( null );
      }
    }

    public object MaxValue
    {
      get
      {
        return m_maxValueFieldInfo.GetValue( null );
      }
    }

    public string InvokeToString( object o, string format, IFormatProvider formatProvider )
    {
      // The result is cast to string; reflection wraps any exception thrown inside ToString in a
      // TargetInvocationException.
      return (string)m_toStringMethodInfo.Invoke( o, new object[]{ format, formatProvider } );
    }

    public object InvokeParse( string s, NumberStyles numberStyles, IFormatProvider formatProvider )
    {
      // The target is null because Parse is static; the boxed result has the reflected type, and a
      // parse failure surfaces as a TargetInvocationException wrapping the original exception.
      return m_parseMethodInfo.Invoke( null, new object[]{ s, numberStyles, formatProvider } );
    }

    private static readonly string MSG_ParseMethodInfoNotFound = "Unsupported datatype. The datatype set on the control must be a numerical datatype and it must implement a static Parse method with the following signature: public static <Type> Parse( string, NumberStyles, IFormatProvider )";
    private static readonly string MSG_ToStringMethodInfoNotFound = "Unsupported datatype. The datatype set on the control must be a numerical datatype and it must implement a ToString method with the following signature: public string ToString( String, IFormatProvider )";
    private static readonly string MSG_MinValueFieldInfoNotFound = "Unsupported datatype. The datatype set on the control must be a numerical datatype and it must implement a MinValue field that returns the datatype's minimal supported value.";
    private static readonly string MSG_MaxValueFieldInfoNotFound = "Unsupported datatype. The datatype set on the control must be a numerical datatype and it must implement a MaxValue field that returns the datatype's maximal supported value.";
    private static readonly string MSG_IComparableNotImplemented = "The datatype must implement the IComparable interface.";

    /// <summary>
    /// Only the constructor fills these fields; a default instance of this struct leaves them null.
    /// </summary>
    private MethodInfo m_parseMethodInfo;
    private MethodInfo m_toStringMethodInfo;
    private FieldInfo  m_minValueFieldInfo;
    private FieldInfo  m_maxValueFieldInfo;
  }
}
