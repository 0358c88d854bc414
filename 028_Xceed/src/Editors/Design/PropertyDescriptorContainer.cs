/*
 * Wraps a PropertyDescriptor so that anything showing the object through ToString shows the
 * property's display name, while the descriptor itself stays reachable through the public field.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Resources;

namespace Xceed.Editors.Design
{
	/// <summary>
	/// Summary description for PropertyDescriptorContainer.
	/// </summary>
	internal class PropertyDescriptorContainer
	{
		public PropertyDescriptor Descriptor;

		public PropertyDescriptorContainer( PropertyDescriptor desc )
		{
			this.Descriptor = desc;
		}

		public override string ToString()
		{
			return this.Descriptor.DisplayName;
		}
	}
}
