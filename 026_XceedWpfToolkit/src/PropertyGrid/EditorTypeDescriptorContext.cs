/*
 * Supplies a fixed type-descriptor context to a TypeConverter: the container, component instance
 * and property descriptor given at construction are returned unchanged by the explicit interface
 * members, and it offers no services or change handling. The constructor is internal, so instances
 * come only from within this assembly.
 */
using System;
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public class EditorTypeDescriptorContext : ITypeDescriptorContext
    {
        IContainer _container;
        object _instance;
        PropertyDescriptor _propertyDescriptor;
        internal EditorTypeDescriptorContext(IContainer container, object instance, PropertyDescriptor pd)
        {
            _container = container;
            _instance = instance;
            _propertyDescriptor = pd;
        }
        IContainer ITypeDescriptorContext.Container
        {
            get
            {
                return _container;
            }
        }

        object ITypeDescriptorContext.Instance
        {
            get
            {
                return _instance;
            }
        }

        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
        {
            get
            {
                return _propertyDescriptor;
            }
        }

        void ITypeDescriptorContext.OnComponentChanged()
        {
        }

        /// <summary>
        /// Returning false reports that the pending change may not proceed; OnComponentChanged
        /// above does nothing at all.
        /// </summary>
        bool ITypeDescriptorContext.OnComponentChanging()
        {
            return false;
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // No service is offered for any requested type.
            return null;
        }
    }
}
