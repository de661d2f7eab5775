/*
 * Supplies property-grid drop-down editing and value previews for line-style properties of chart
 * objects. EditValue picks a control by the property's type, or by the name LineWidth, and hands
 * it to the grid's editor service only when the control implements IValueEditor; otherwise the
 * base UITypeEditor behaviour applies. The control's ShowDropDownEditor receives the service and
 * the current value first, the drop-down then runs, and the control's EditValue supplies the
 * result afterwards. DropDownControlBase provides a borderless list that fills the control,
 * translucent selection painting and closing on a new selection, and DashStyleEditorControl uses
 * it to list and draw each DashStyle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.WinForms.Financial.Editors
{

/// <summary>
/// <include file='Doc/Financial/Editors/ExternalEditor.xml' path='doc/class[@name="ExternalEditor"]/*' />
/// </summary>
public class ExternalEditor : UITypeEditor {
	/// <summary>
	/// Set on every EditValue call from the provider, so it refers to the service of the grid
	/// currently editing.
	/// </summary>
	IWindowsFormsEditorService editorService;
	/// <summary>
	/// Loaded once per editor with the "Commands" resource set and passed to some of the drop-down
	/// controls it creates.
	/// </summary>
	ChartResources resources;

	/// <summary>
	/// Initializes a new instance of the <see cref="DravoTec.WinForms.Financial.Editors.ExternalEditor"/> class.
	/// </summary>
	public ExternalEditor() {
		this.resources = new ChartResources();
		this.resources.LoadExecutingResourceSet("Commands", null);
	} //ExternalEditor

	IValueEditor AsValueEditor(object control) {
		return control as IValueEditor;
	}

	/// <summary>
	/// <include file='Doc/Financial/Editors/ExternalEditor.xml' path='doc/method[@name="EditValue"]/*' />
	/// </summary>
	override public object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
		// Without a context, a target instance or a provider there is nothing to edit against, so
		// the value goes back unchanged.
		if (context == null  ||  context.Instance == null  ||  provider == null)
			return value;
		this.editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
		if (this.editorService == null)
			return value;

		PropertyDescriptor descriptor = context.PropertyDescriptor;
		Type propertyType = descriptor.PropertyType;
		System.Windows.Forms.Control control = null;
		string propertyName = descriptor.Name;

		// Enum properties are matched by exact type, and a non-enum property only by the name
		// LineWidth; any other property leaves control null.
		if (propertyType.IsEnum) {
			if (propertyType == typeof(DashStyle))
				control = new DashStyleEditorControl(this.GetLineColor(context));
			else if (propertyType == typeof(DrawSeries))
				control = new PriceSeriesEditor(context, this.resources);
			else if (propertyType == typeof(DataSeriesEditor))
				control = new DataSeriesEditorBox(context, this.resources);
		} else if (propertyName == "LineWidth")
			control = new ColorSeparatorEditor(this.GetLineColor(context));

		if (control == null)
			return base.EditValue(context, provider, value);

		// A control that does not implement IValueEditor cannot report a result, so editing falls
		// back to the base editor.
		IValueEditor editor = this.AsValueEditor(control);
		if (editor == null)
			return base.EditValue(context, provider, value);

		// Must run before DropDownControl so the control holds the service and shows the current
		// value as selected.
		editor.ShowDropDownEditor(context, this.editorService, value);
		control.Height = 80;
		control.Visible = true;
		// Blocks until the drop-down closes, which for the base list happens as soon as the
		// selection changes; only then is the edited value read.
		this.editorService.DropDownControl(control);
		value = editor.EditValue(context, provider, value);
		return value;
	}
	/// <summary>
	/// Offers the drop-down only when there is an object being edited, matching the early return in
	/// EditValue.
	/// </summary>
	override public UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
		if (context != null  &&  context.Instance != null)
			return UITypeEditorEditStyle.DropDown;
		return base.GetEditStyle(context);
	} //GetEditStyle
	
	override public bool GetPaintValueSupported( ITypeDescriptorContext context ) {
		PropertyDescriptor descriptor = context.PropertyDescriptor;
		if ( descriptor.Name == "LineWidth"  ||  descriptor.PropertyType == typeof(DashStyle) )
			return true;
		return base.GetPaintValueSupported(context);
	}
	
	override public void PaintValue( PaintValueEventArgs e ) {
		Pen pen = null;
		base.PaintValue(e);
		e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
		// For LineWidth the pen is one pixel wider than the value, capped to leave 2 pixels above
		// and below: in a 16-pixel-high cell a value of 20 gives 21, reduced to 12, while 5 gives
		// 6.
		int width = (int)e.Value + 1;
		PropertyDescriptor descriptor = e.Context.PropertyDescriptor;
		if ( descriptor.Name == "LineWidth" ) {
			if( width > e.Bounds.Height - 4 ) {
				width = e.Bounds.Height - 4;
			}
			pen = this.CreatePen(width, DashStyle.Solid, e.Context);
		} else
			pen = this.CreatePen(2, (DashStyle)e.Value, e.Context);
		// The preview line runs horizontally through the vertical centre, inset 2 pixels at each
		// end.
		int middle = ( e.Bounds.Y + e.Bounds.Bottom ) / 2;
		e.Graphics.DrawLine(pen, e.Bounds.X + 2, middle, e.Bounds.Right - 2, middle);
		pen.Dispose();
	}
	
	/// <summary>
	/// The color comes from a DrawingFeature being edited; any other instance gives Color.Empty,
	/// which CreatePen turns into black and DashStyleEditorControl ignores.
	/// </summary>
	Color GetLineColor(ITypeDescriptorContext context) {
		DrawingFeature feature = context.Instance as DrawingFeature;
		if( feature == null )
			return Color.Empty;
		return feature.Line.Color;
	}
	
	Pen CreatePen(int width, DashStyle dashStyle, ITypeDescriptorContext context) {
		Color color = this.GetLineColor(context);
		if( color.IsEmpty )
			color = Color.Black;
		Pen pen = new Pen(color, width);
		pen.DashStyle = dashStyle;
		return pen;
	}
}

#region DropDownControlBase
class DropDownControlBase : System.Windows.Forms.Control {
	private Brush selectionBrush;
	protected ListBox ItemList;
	protected IWindowsFormsEditorService EditorService;
	protected Color LineColor;

	public DropDownControlBase() {
		// Highlight color at alpha 64, so a selected row is tinted rather than covered.
		selectionBrush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight.R, SystemColors.Highlight.G, SystemColors.Highlight.B));
		ItemList = new ListBox();
		ConfigureList(ItemList, false);
		// The selection brush is released together with the list, since the list is torn down with
		// this control.
		ItemList.Disposed += new EventHandler(this.OnListDisposed);
		LineColor = Color.Black; // default - use black pen to draw in the control
	}

	private void ConfigureList(ListBox box, bool sorted) {
		box.Visible = true;
		box.Dock = DockStyle.Fill;
		box.IntegralHeight = false;
		box.BorderStyle = BorderStyle.None;
		box.Sorted = sorted;
		// Parenting the list to this control is what lets Fill docking size it to the drop-down.
		ItemList.Parent = this;
	}

	protected void FillItemsFromEnum(ListBox list, Type type) {
		Array values = Enum.GetValues( type );
		foreach( object item in values ) {
			list.Items.Add( item );
		}
	}								// End FillItemsFromEnum

	protected void AddItemRange(ListBox list, int from, int to) {
		for (int i = from; i <= to ; i++) {
			list.Items.Add(i);
		}
	}								// End AddItemRange

	internal Pen CreateDashPen(int penWidth, DashStyle dashStyle) {
		Pen customPen = new Pen(LineColor, penWidth);
		customPen.DashStyle = dashStyle;
		return customPen;
	}

	internal void DrawItemBackground(object sender, DrawItemEventArgs e) {
		// Disabled lists get the control color; enabled ones get the tinted highlight on the
		// selected row and the window color elsewhere.
		e.Graphics.FillRectangle(((System.Windows.Forms.Control)sender).Enabled ? ((e.State & DrawItemState.Selected) != 0) ? selectionBrush : SystemBrushes.Window : SystemBrushes.Control, e.Bounds);
	}
#region Event Handler
	protected void OnSelectionChanged(object sender, EventArgs e) {
		// Any selection change ends the drop-down, which returns control to the blocking
		// DropDownControl call in ExternalEditor.EditValue.
		if(EditorService != null) EditorService.CloseDropDown();
	}											// End OnSelectionChanged

	private void OnListDisposed(object sender, EventArgs e) {
		if(selectionBrush != null) selectionBrush.Dispose();
	}											// End OnListDisposed
#endregion
}													// End class DropDownControlBase
#endregion

#region DashStyleEditorControl
class DashStyleEditorControl : DropDownControlBase, IValueEditor {
		public DashStyleEditorControl(Color customColor) : base() {
			if(!customColor.IsEmpty)
				LineColor = customColor;
			// Items are added in Enum.GetValues order, so each row's index equals its DashStyle
			// value, which OnDrawItem and EditValue rely on when casting the index.
			FillItemsFromEnum(ItemList, typeof(System.Drawing.Drawing2D.DashStyle ));
			ItemList.DrawMode = DrawMode.OwnerDrawFixed;
			ItemList.DrawItem += new DrawItemEventHandler(this.OnDrawItem);
		} //DashStyleEditorControl
		bool IValueEditor.ShowDropDownEditor(ITypeDescriptorContext context, IWindowsFormsEditorService service, object value) {
			this.EditorService = service;
			ItemList.SelectedIndexChanged += new EventHandler(OnSelectionChanged);
			// A value at or beyond the item count leaves the list without a selection.
			if (ItemList.Items.Count > (int)value)
				ItemList.SelectedIndex = (int)value;
			return true;
		}
		object IValueEditor.EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return (DashStyle)ItemList.SelectedIndex;
		}
		
		protected void OnDrawItem(object sender, DrawItemEventArgs e) {
			this.DrawItemBackground(sender, e);
			// Each row previews its own dash style with a 2-pixel pen in the line color.
			Pen pen = CreateDashPen(2, (DashStyle)e.Index);
			int middle = ( e.Bounds.Y + e.Bounds.Bottom ) / 2;
			e.Graphics.DrawLine(pen, e.Bounds.X + 2, middle, e.Bounds.Right - 2, middle );
			pen.Dispose();
		} //OnDrawItem
} //DashStyleEditorControl
#endregion

}
