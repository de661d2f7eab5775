/*
 * Converts a Study to an InstanceDescriptor built from the study type's public parameterless
 * constructor, with no arguments, and marked as incomplete so that its properties are written
 * after it. Every other conversion falls through to ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace DravoTec.WinForms.Financial.Internal
{
	// lets the designer write a study as "new X()" followed by its properties
	public class StudyInstanceDescriptorConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) && value is Study)
			{
				ConstructorInfo ctor = value.GetType().GetConstructor(Type.EmptyTypes);
				// A study type without a public parameterless constructor gets no descriptor here
				// and goes to the base conversion.
				if (ctor != null)
					return new InstanceDescriptor(ctor, null, false);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
