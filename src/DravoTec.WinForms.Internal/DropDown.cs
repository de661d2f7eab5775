/*
 * Fills a borderless list with a placeholder entry followed by each Chart in the extension's site
 * container. It preselects the entry matching the current value and closes the editor service's
 * drop-down as soon as the selection changes. Init must run before GetValue. Init returns false,
 * after showing a warning, when the container holds no chart.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.WinForms.Internal
{
	// The list of the charts on the form that DropDownEditor shows for the Chart property of a linked extension.
	internal sealed class DropDown : Control
	{
		private const string itemName = "Select a Chart";

		private IComponent extension;
		private ListBox list;
		private IWindowsFormsEditorService service;

		public DropDown(IComponent extension)
		{
			this.extension = extension;
			list = new ListBox();
			list.Dock = DockStyle.Fill;
			list.IntegralHeight = false;
			list.BorderStyle = BorderStyle.None;
			list.Parent = this;
		}

		public bool Init(ITypeDescriptorContext context, IWindowsFormsEditorService svc, object value)
		{
			service = svc;
			list.Items.Clear();
			list.Items.Add(itemName);

			if (extension.Site != null && extension.Site.Container != null)
			{
				foreach (IComponent component in extension.Site.Container.Components)
				{
					if (component is DravoTec.WinForms.Chart)
						list.Items.Add(new ChartItem((DravoTec.WinForms.Chart)component));
				}
			}

			// Only the placeholder is in the list, so there is no chart to pick.
			if (list.Items.Count == 1)
			{
				LinkedExtensionDesigner.ShowChartWarning(false);
				return false;
			}

			// Selection starts on the placeholder. If the current value equals a listed chart,
			// that chart's index replaces it.
			list.SelectedIndex = 0;
			for (int i = 1; i < list.Items.Count; i++)
			{
				if (((ChartItem)list.Items[i]).Chart == value)
					list.SelectedIndex = i;
			}
			// The handler is attached after the preselection, so setting SelectedIndex above does
			// not close the drop-down.
			list.SelectedIndexChanged += new EventHandler(_OnSelectionChanged);
			return true;
		}

		public object GetValue(ITypeDescriptorContext context, object value)
		{
			ChartItem item = list.SelectedItem as ChartItem;

			if (item != null)
				return item.Chart;

			// Index 0 yields the placeholder text. With no selection, the caller's original value
			// is kept.
			return (list.SelectedIndex == 0) ? itemName : value;
		}

		private void _OnSelectionChanged(object sender, EventArgs e)
		{
			if (service != null)
				service.CloseDropDown();
		}

		private sealed class ChartItem
		{
			internal readonly DravoTec.WinForms.Chart Chart;

			internal ChartItem(DravoTec.WinForms.Chart chart)
			{
				Chart = chart;
			}

			public override string ToString()
			{
				// Shows the designer site name when the chart is sited, otherwise the chart's own
				// Name.
				return (Chart.Site != null) ? Chart.Site.Name : Chart.Name;
			}
		}
	}
}
