using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.WinForms.Financial.Editors
{
	internal class PriceSeriesEditor : DropDownControlBase, IValueEditor
	{
		bool[] later = new bool[5];
		public PriceSeriesEditor(ITypeDescriptorContext context, ChartResources service)
		{
			DrawingFeature df = (context.Instance as DrawingFeature);
			ItemList.Items.Add(service.GetString("CustomPrice"));
			later[0] = true;

			if (df.Owner.ParentChart.DataBindingSettings.HasLowSeriesData)
			{
				ItemList.Items.Add(service.GetString("LowPrice"));
				later[1] = true;
			}
			if (df.Owner.ParentChart.DataBindingSettings.HasOpenSeriesData)
			{
				ItemList.Items.Add(service.GetString("OpenPrice"));
				later[2] = true;
			}
			ItemList.Items.Add(service.GetString("ClosePrice"));
			later[3] = true;
			if (df.Owner.ParentChart.DataBindingSettings.HasHighSeriesData)
			{
				ItemList.Items.Add(service.GetString("HighPrice"));
				later[4] = true;
			}
		}

		#region IValueEditor Members
		bool IValueEditor.ShowDropDownEditor(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			EditorService = edSvc;
			ItemList.SelectedIndexChanged += new EventHandler(this.OnSelectionChanged);
			DrawSeries draw = (DrawSeries)value;
			switch(draw)
			{
				case DrawSeries.CustomPrice:
				{
					ItemList.SelectedIndex = 0;
					break;
				}
				case DrawSeries.LowPrice:
				{
					ItemList.SelectedIndex = 1;
					break;
				}
				case DrawSeries.OpenPrice:
				{
					ItemList.SelectedIndex = 2;
					break;
				}
				case DrawSeries.ClosePrice:
				{
					if (later[1] && later[2])
					{
						ItemList.SelectedIndex = 3;
					}
					else if (later[1])
					{
						ItemList.SelectedIndex = 2;
					}
					else if (!later[2])
					{
						ItemList.SelectedIndex = 1;
					}
					break;
				}
				case DrawSeries.HighPrice:
				{
					if (later[2])
					{
						ItemList.SelectedIndex = 4;
					}
					else
					{
						ItemList.SelectedIndex = 3;
					}
					break;
				}
			}
			return true;
		}

		object IValueEditor.EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			DrawSeries value_ = DrawSeries.CustomPrice;
			int index = ItemList.SelectedIndex;
			if (index == 0)
			{
				value_ = DrawSeries.CustomPrice;
			}
			else if (index == 1)
			{
				if (later[1])
				{
					value_ = DrawSeries.LowPrice;
				}
				else
				{
					value_ = DrawSeries.ClosePrice;
				}
			}
			else if (index == 2)
			{
				if (later[2])
				{
					value_ = DrawSeries.OpenPrice;
				}
				else
				{
					value_ = DrawSeries.ClosePrice;
				}
			}
			else if (index == 3)
			{
				if (later[2])
				{
					value_ = DrawSeries.ClosePrice;
				}
				else
				{
					value_ = DrawSeries.HighPrice;
				}
			}
			else if (index == 4)
			{
				value_ = DrawSeries.HighPrice;
			}
			return value_;
		}
		#endregion
	}

	internal class DataSeriesEditorBox : DropDownControlBase, IValueEditor
	{
		bool[] later = new bool[5];
		public DataSeriesEditorBox(ITypeDescriptorContext context, ChartResources service)
		{
			Study indicator = (context.Instance as Study);
			if (indicator != null && indicator.IsAttached)
			{
				if (indicator.owner.ParentChart.DataBindingSettings.HasLowSeriesData)
				{
					ItemList.Items.Add(service.GetString("LowPrice"));
					later[0] = true;
				}
				if (indicator.owner.ParentChart.DataBindingSettings.HasOpenSeriesData)
				{
					ItemList.Items.Add(service.GetString("OpenPrice"));
					later[1] = true;
				}
				ItemList.Items.Add(service.GetString("ClosePrice"));
				later[2] = true;
				if (indicator.owner.ParentChart.DataBindingSettings.HasHighSeriesData)
				{
					ItemList.Items.Add(service.GetString("HighPrice"));
					later[3] = true;
				}
				if (indicator.owner.ParentChart.DataBindingSettings.HasVolumeSeriesData)
				{
					ItemList.Items.Add(service.GetString("volume_study_name"));
					later[4] = true;
				}
			}
			else
			{
				ItemList.Items.AddRange(new string[] {
																	  service.GetString("CustomPrice"),
																	  service.GetString("LowPrice"),
																	  service.GetString("OpenPrice"),
																	  service.GetString("ClosePrice"),
																	  service.GetString("HighPrice"),
																	  service.GetString("volume_study_name")});
			}
		}

		#region IValueEditor Members
		bool IValueEditor.ShowDropDownEditor(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, object value)
		{
			EditorService = edSvc;
			ItemList.SelectedIndexChanged += new EventHandler(this.OnSelectionChanged);
			
			DataSeriesEditor draw = (DataSeriesEditor)value;
			switch(draw)
			{
				case DataSeriesEditor.LowPrice:
				{
					ItemList.SelectedIndex = 0;
					break;
				}
				case DataSeriesEditor.OpenPrice:
				{
					ItemList.SelectedIndex = 1;
					break;
				}
				case DataSeriesEditor.ClosePrice:
				{
					if (later[0] && later[1])
					{
						ItemList.SelectedIndex = 2;
					}
					else if (later[0])
					{
						ItemList.SelectedIndex = 1;
					}
					else
					{
						ItemList.SelectedIndex = 0;
					}
					break;
				}
				case DataSeriesEditor.HighPrice:
				{
					if (later[1])
					{
						ItemList.SelectedIndex = 3;
					}
					else
					{
						ItemList.SelectedIndex = 2;
					}
					break;
				}
				case DataSeriesEditor.Volume:
				{
					if (later[1])
					{
						ItemList.SelectedIndex = 4;
					}
					else if (later[0])
					{
						ItemList.SelectedIndex = 3;
					}
					else if (later[4])
					{
						ItemList.SelectedIndex = 1;
					}
					break;
				}
			}

			return true;
		}

		object IValueEditor.EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			int index = ItemList.SelectedIndex;
			DataSeriesEditor value_ = DataSeriesEditor.ClosePrice;
			switch(index)
			{
				case 0: value_ = DataSeriesEditor.ClosePrice;
					if (later[0])
						value_ = DataSeriesEditor.LowPrice;
					break;
				case 1: value_ = DataSeriesEditor.ClosePrice;
					if (later[0] && later[1])
						value_ = DataSeriesEditor.OpenPrice;
					else if (!later[0] && !later[1] && later[4])
						value_ = DataSeriesEditor.Volume;
					break;
				case 2: value_ = DataSeriesEditor.ClosePrice;
					if (!later[1] && later[0])
						value_ = DataSeriesEditor.HighPrice;
					break;
				case 3: value_ = DataSeriesEditor.HighPrice;
					if (!later[1])
						value_ = DataSeriesEditor.Volume;
					break;
				case 4: value_ = DataSeriesEditor.Volume;
					break;
			}
			return value_;
		}
		#endregion
	}
}
