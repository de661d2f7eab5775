/*
 * Shows a DropDown as the property grid's drop-down for a component instance. It returns the
 * chosen chart or the placeholder text. The value comes back unchanged when the context, instance,
 * provider or service is missing, or when no chart exists.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// This is the editor for the DropDown dialog window
	/// </summary>
	public sealed class DropDownEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			#region variable

			IWindowsFormsEditorService		svc		= null;
			DropDown						dlg		= null;

			#endregion variable

			if ((context != null) && (context.Instance != null) && (provider != null))
			{
				svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

				if (svc != null)
				{
					dlg = new DropDown((IComponent)context.Instance);

					// A false result means no chart was found, so nothing is shown and the value
					// is returned as given.
					if (dlg.Init(context, svc, value))
					{
						dlg.Height = 80;
						dlg.Visible = true;

						// This call blocks until the drop-down closes, which DropDown triggers on
						// a selection change.
						svc.DropDownControl(dlg);
					
						value = dlg.GetValue(context, value);
					}
				}
			}

			return (value);
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if ((context != null) && (context.Instance != null))
			{
				return (UITypeEditorEditStyle.DropDown);
			}

			return (base.GetEditStyle(context));
		}
	}
}
