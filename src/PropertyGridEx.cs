/*
 * Gives a property grid its own IUIService that declines every dialog, message and component
 * editor request, so UI requests raised during editing are never shown. The grid returns that
 * service from GetService, and the constructor also pushes it into the grid's private view through
 * reflection. Service lookups made by the view then route back through GetServiceInternal to the
 * grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace DravoTec.WinForms.Financial {
	[ToolboxItem( false )]
	public class PropertyGridEx: PropertyGrid {
		UIServiceProvider uiService;

		public PropertyGridEx() {
			uiService = new UIServiceProvider( this );
			// Reads the non-public gridView field of PropertyGrid and replaces that view's
			// serviceProvider. If either field is missing or the view is null, this step is
			// skipped and only GetService supplies the service.
			FieldInfo gridViewField = typeof( PropertyGrid ).GetField( "gridView", BindingFlags.NonPublic | BindingFlags.Instance );
			if ( gridViewField != null ) {
				object gridView = gridViewField.GetValue( this );
				FieldInfo serviceProviderField = gridViewField.FieldType.GetField( "serviceProvider", BindingFlags.NonPublic | BindingFlags.Instance );
				if ( serviceProviderField != null && gridView != null ) {
					serviceProviderField.SetValue( gridView, uiService );
				}
			}
		}

		protected override object GetService( Type service ) {
			return GetServiceInternal( service );
		}

		public object GetServiceInternal( Type service ) {
			if ( service == typeof( System.Windows.Forms.Design.IUIService ) ) {
				return uiService;
			}

			return base.GetService( service );
		}
	}

	internal class UIServiceProvider: IServiceProvider, System.Windows.Forms.Design.IUIService {
		protected PropertyGridEx outer;

		public UIServiceProvider( PropertyGridEx outer ) {
			this.outer = outer;
		}
		#region IServiceProvider Members

		/// <summary>
		/// Forwards to the grid, so IUIService resolves to this object and every other service
		/// resolves to the grid's own provider.
		/// </summary>
		public object GetService( Type service ) {
			return outer.GetServiceInternal( service );
		}
		#endregion

		#region IUIService Members

		/// <summary>
		/// The form is never displayed and callers receive Cancel; the message box overload
		/// likewise reports None.
		/// </summary>
		public DialogResult ShowDialog( Form form ) {
			return DialogResult.Cancel;
		}

		public DialogResult ShowMessage( string message, string caption, MessageBoxButtons buttons ) {
			return DialogResult.None;
		}

		void System.Windows.Forms.Design.IUIService.ShowMessage( string message, string caption ) {
		}

		void System.Windows.Forms.Design.IUIService.ShowMessage( string message ) {
		}

		public bool ShowComponentEditor( object component, IWin32Window parent ) {
			return false;
		}

		System.Collections.IDictionary System.Windows.Forms.Design.IUIService.Styles {
			get {
				return null;
			}
		}

		public bool ShowToolWindow( Guid toolWindow ) {
			return false;
		}

		public IWin32Window GetDialogOwnerWindow() {
			return null;
		}

		public bool CanShowComponentEditor( object component ) {
			return false;
		}

		public void ShowError( Exception ex, string message ) {
		}

		void System.Windows.Forms.Design.IUIService.ShowError( Exception ex ) {
		}

		void System.Windows.Forms.Design.IUIService.ShowError( string message ) {
		}

		public void SetUIDirty() {
		}
		#endregion
	}
}
