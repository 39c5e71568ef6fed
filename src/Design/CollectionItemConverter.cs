/*
 * Type converter of the objects held in the library's collections (groups, items, links): they
 * expand in the property grid, and designer code creates each one with its parameterless
 * constructor and then sets the properties that differ from their defaults.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace Solvonex.Design
{
	public class CollectionItemConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor)) return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) && value != null)
				return new InstanceDescriptor(value.GetType().GetConstructor(Type.EmptyTypes), null, false);

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
