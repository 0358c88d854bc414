/*
 * Marks a class with the type of its default renderer; it may appear once per class, is inherited
 * by subclasses, and a null type throws ArgumentNullException.
 */
using System;

namespace Xceed.Reporting.Paper
{
  [AttributeUsage( AttributeTargets.Class, Inherited = true, AllowMultiple = false )]
  internal class DefaultRendererAttribute : Attribute
  {
    public DefaultRendererAttribute( Type rendererType )
    {
      if( rendererType == null )
      {
        throw new ArgumentNullException( "rendererType" );
      }

      m_rendererType = rendererType;
    }

    public Type RendererType
    {
      get
      {
        return m_rendererType;
      }
    }

    private Type m_rendererType;
  }
}
