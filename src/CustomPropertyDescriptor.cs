/*
 * Wraps another property descriptor so a property grid shows a display name looked up in resources
 * and shows doubles rounded to three decimals. Reset, serialization, writes and type queries pass
 * straight through to the wrapped descriptor. The category given at construction is used only to
 * build the lookup key for the display name.
 */
using System;
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial {
	[ToolboxItem( false )]
	public sealed class CustomPropertyDescriptor: PropertyDescriptor {
		PropertyDescriptor descriptor;
		internal ChartResources displayNameResolver;
		string category;

		/// <summary>
		/// The base constructor copies the name and attributes from pd, which is why Description
		/// and the fallback DisplayName come from it.
		/// </summary>
		internal CustomPropertyDescriptor( PropertyDescriptor pd, string category, ChartResources displayNameResolver )
			: base( pd ) {
			this.descriptor = pd;
			this.category = category;
			this.displayNameResolver = displayNameResolver;
		}

		public override bool CanResetValue( object component ) {
			return descriptor.CanResetValue( component );
		}

		public override Type ComponentType {
			get {
				return descriptor.ComponentType;
			}
		}

		public override string DisplayName {
			get {
				// The key is the category, a dot and the wrapped name, for example Style.Color; an
				// empty lookup result falls back to the plain name.
				string name = displayNameResolver.GetString( category + "." + base.DisplayName );
				return name.Length> 0 ? name : base.DisplayName;
			}
		}

		public override string Description {
			get {
				return base.Description;
			}
		}

		public override object GetValue( object component ) {
			if ( descriptor.PropertyType == typeof( double ) ) {
				// Only the shown value is rounded, so 2.34567 becomes 2.346, while SetValue passes
				// values through unchanged.
				return Math.Round( (double)descriptor.GetValue( component ), 3 );
			} else {
				return descriptor.GetValue( component );
			}
		}

		public override bool IsReadOnly {
			get {
				return descriptor.IsReadOnly;
			}
		}

		public override string Name {
			get {
				return descriptor.Name;
			}
		}

		public override Type PropertyType {
			get {
				return descriptor.PropertyType;
			}
		}

		public override void ResetValue( object component ) {
			descriptor.ResetValue( component );
		}

		public override bool ShouldSerializeValue( object component ) {
			return descriptor.ShouldSerializeValue( component );
		}

		public override void SetValue( object component, object value ) {
			descriptor.SetValue( component, value );
		}
	}
}
