/*
 * Shows a drop-down list whose owner-drawn rows each show a solid horizontal line, so the user
 * picks a 1-based number that matches a row's position. ShowDropDownEditor selects the row for the
 * current number, and EditValue turns the chosen row back into a number.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Financial.Editors
{
	internal class ColorSeparatorEditor : DropDownControlBase, IValueEditor
	{
		public ColorSeparatorEditor(Color color)
		{
			// An empty color leaves LineColor at whatever value the base class gives it.
			if (!color.IsEmpty)
			{
				this.LineColor = color;
			}
			
			AddItemRange(this.ItemList, 1, 6);
			this.ItemList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.ItemList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.DrawSeparator);
		}

		#region IValueEditor Members
		bool IValueEditor.ShowDropDownEditor(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			EditorService = edSvc;
			
			this.ItemList.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
			// The stored number is 1-based and list indexes are 0-based, so the number 3 selects
			// index 2. A number past the item count leaves the selection unchanged.
			if (ItemList.Items.Count > (int)value - 1)
				ItemList.SelectedIndex = (int)value - 1;
			return true;
		}

		object IValueEditor.EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Index 2 is returned as 3, and no selection (-1) is returned as 0.
			return ItemList.SelectedIndex + 1;
		}
		#endregion

		protected void DrawSeparator(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			DrawItemBackground(sender, e);
			// The pen is built from the 1-based row number, so row 0 is drawn with the argument 1.
			Pen pen = CreateDashPen(e.Index + 1, DashStyle.Solid);
			// Vertical centre of the row: for Y 20 and Bottom 36 the line is drawn at 28.
			int middle = ((e.Bounds.Y + e.Bounds.Bottom) / 2);
			e.Graphics.DrawLine(pen, e.Bounds.X + 2, middle, e.Bounds.Right - 2, middle);
			pen.Dispose();
		}
	}
}
