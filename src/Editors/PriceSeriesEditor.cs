/*
 * Two drop-down editors let the user choose a price or data series, listing only the series the
 * chart's data binding provides. Each constructor fills the visible item list and a parallel
 * values list in the same order, so a list index maps straight to an enum value.
 * ShowDropDownEditor selects the current value through that mapping, and EditValue maps the
 * selection back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.WinForms.Financial.Editors
{
	internal class PriceSeriesEditor : DropDownControlBase, IValueEditor
	{
		/// <summary>
		/// Parallel to ItemList.Items: entry i here is the value for the label at index i.
		/// </summary>
		System.Collections.Generic.List<DrawSeries> values = new System.Collections.Generic.List<DrawSeries>();
		public PriceSeriesEditor(ITypeDescriptorContext context, ChartResources resources)
		{
			// The edited instance is expected to be a DrawingFeature whose owner leads to the
			// chart's data binding settings.
			DrawingFeature df = (context.Instance as DrawingFeature);
			// Custom price is always the first entry. Low, open and high are added only when the
			// matching series data is bound.
			ItemList.Items.Add(resources.GetString("CustomPrice"));
			values.Add(DrawSeries.CustomPrice);

			if (df.Owner.ParentChart.DataBindingSettings.HasLowSeriesData)
			{
				ItemList.Items.Add(resources.GetString("LowPrice"));
				values.Add(DrawSeries.LowPrice);
			}
			if (df.Owner.ParentChart.DataBindingSettings.HasOpenSeriesData)
			{
				ItemList.Items.Add(resources.GetString("OpenPrice"));
				values.Add(DrawSeries.OpenPrice);
			}
			// Close price is added in every case, between the optional open and high entries.
			ItemList.Items.Add(resources.GetString("ClosePrice"));
			values.Add(DrawSeries.ClosePrice);
			if (df.Owner.ParentChart.DataBindingSettings.HasHighSeriesData)
			{
				ItemList.Items.Add(resources.GetString("HighPrice"));
				values.Add(DrawSeries.HighPrice);
			}
		}

		#region IValueEditor Members
		bool IValueEditor.ShowDropDownEditor(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			EditorService = edSvc;
			ItemList.SelectedIndexChanged += new EventHandler(this.OnSelectionChanged);
			// IndexOf returns -1 for a value that is not listed, such as LowPrice when no low data
			// is bound, and -1 clears the selection.
			ItemList.SelectedIndex = values.IndexOf((DrawSeries)value);
			return true;
		}

		object IValueEditor.EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			int index = ItemList.SelectedIndex;
			// With no selection, the incoming value is returned unchanged.
			return index < 0 ? value : values[index];
		}
		#endregion
	}

	internal class DataSeriesEditorBox : DropDownControlBase, IValueEditor
	{
		/// <summary>
		/// Parallel to ItemList.Items in the same way as the price editor's list.
		/// </summary>
		System.Collections.Generic.List<DataSeriesEditor> values = new System.Collections.Generic.List<DataSeriesEditor>();
		public DataSeriesEditorBox(ITypeDescriptorContext context, ChartResources resources)
		{
			Study indicator = (context.Instance as Study);
			// A non-Study or detached instance gets the full list of five series, whatever data is
			// bound.
			if (indicator != null && indicator.IsAttached)
			{
				if (indicator.owner.ParentChart.DataBindingSettings.HasLowSeriesData)
				{
					ItemList.Items.Add(resources.GetString("LowPrice"));
					values.Add(DataSeriesEditor.LowPrice);
				}
				if (indicator.owner.ParentChart.DataBindingSettings.HasOpenSeriesData)
				{
					ItemList.Items.Add(resources.GetString("OpenPrice"));
					values.Add(DataSeriesEditor.OpenPrice);
				}
				ItemList.Items.Add(resources.GetString("ClosePrice"));
				values.Add(DataSeriesEditor.ClosePrice);
				if (indicator.owner.ParentChart.DataBindingSettings.HasHighSeriesData)
				{
					ItemList.Items.Add(resources.GetString("HighPrice"));
					values.Add(DataSeriesEditor.HighPrice);
				}
				// Volume appears only when volume data is bound and is labelled with the volume
				// study name string.
				if (indicator.owner.ParentChart.DataBindingSettings.HasVolumeSeriesData)
				{
					ItemList.Items.Add(resources.GetString("volume_study_name"));
					values.Add(DataSeriesEditor.Volume);
				}
			}
			else
			{
				// This order matches the labels added next, which keeps each index mapping
				// correct.
				values.AddRange(new DataSeriesEditor[] { DataSeriesEditor.LowPrice, DataSeriesEditor.OpenPrice, DataSeriesEditor.ClosePrice, DataSeriesEditor.HighPrice, DataSeriesEditor.Volume });
				ItemList.Items.AddRange(new string[] {
																	  resources.GetString("LowPrice"),
																	  resources.GetString("OpenPrice"),
																	  resources.GetString("ClosePrice"),
																	  resources.GetString("HighPrice"),
																	  resources.GetString("volume_study_name")});
			}
		}

		#region IValueEditor Members
		bool IValueEditor.ShowDropDownEditor(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			EditorService = edSvc;
			ItemList.SelectedIndexChanged += new EventHandler(this.OnSelectionChanged);
			// A value that is not listed gives -1, which clears the selection.
			ItemList.SelectedIndex = values.IndexOf((DataSeriesEditor)value);
			return true;
		}

		object IValueEditor.EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			int index = ItemList.SelectedIndex;
			return index < 0 ? value : values[index];
		}
		#endregion
	}
}
