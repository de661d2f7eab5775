/*
 * Declares the contract a value editor implements: one method shows an editor through the Windows
 * Forms drop-down editor service, and the other edits a value with a service provider.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.ComponentModel.Design.Serialization;

namespace DravoTec.WinForms.Financial.Editors
{
	internal interface IValueEditor
	{
		bool ShowDropDownEditor(System.ComponentModel.ITypeDescriptorContext context, System.Windows.Forms.Design.IWindowsFormsEditorService edSvc, object value);

		/// <summary>
		/// The edited result comes back as the return value, typed object like the input value.
		/// </summary>
		object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value);
	}
}
