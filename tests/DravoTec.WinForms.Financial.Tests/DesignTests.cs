/*
 * Checks design-time behaviour inside a DesignSurface. The Chart property's editor links the chart
 * picked from its drop-down, with PickerContext acting for the property grid. DataBindingSettings
 * only appears as a property once a chart is linked, and destroying the chart clears the link.
 * Sample data from the gallery's design object keeps open and close between low and high.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class DesignTests
	{
		[Fact]
		public void DesignerChartPropertyLinksTheChartOnTheForm()
		{
			using (DesignSurface surface = new DesignSurface(typeof(Form)))
			{
				IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
				Chart chart = (Chart)host.CreateComponent(typeof(Chart), "chart1");
				Financial financial = (Financial)host.CreateComponent(typeof(Financial), "financial1");
				PropertyDescriptor property = TypeDescriptor.GetProperties(financial)["Chart"];
				// With no chart linked, DataBindingSettings is not offered as a property.
				Assert.Null(TypeDescriptor.GetProperties(financial)["DataBindingSettings"]);

				PickerContext context = new PickerContext(financial, "chart1");
				UITypeEditor editor = (UITypeEditor)property.GetEditor(typeof(UITypeEditor));
				// The editor's result is written back through the descriptor, as the property grid
				// does.
				property.SetValue(financial, editor.EditValue(context, context, property.GetValue(financial)));
				Assert.Same(chart, financial.Chart);
				Assert.NotNull(TypeDescriptor.GetProperties(financial)["DataBindingSettings"]);

				// Destroying the chart through the host unlinks it from the Financial.
				host.DestroyComponent(chart);
				Assert.Null(financial.Chart);
			}
		}

		[Fact]
		public void SampleDataKeepsOpenAndCloseBetweenLowAndHigh()
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(3)));
			// The design object comes from GetAttr with OpenPropDesign.
			IGalleryDesign design = (IGalleryDesign)((IGalleryType)financial.Gallery.Analytical).GetAttr(0, GalleryAttribute.OpenPropDesign, null, null);
			int points = design.DesiredPoints;
			int series = design.DesiredSeries;
			DataBindingSettings bindings = financial.DataBindingSettings;
			// A fixed seed keeps the generated rows the same on every run.
			Random random = new Random(7);
			design.SetRange(10, 20);
			for (int p = 0; p < points; p++)
			{
				// Each row is prefilled with values from 10 to 20, matching SetRange, before
				// GetRandomData adjusts it for point p.
				double[] row = Enumerable.Range(0, series).Select(s => 10 + 10 * random.NextDouble()).ToArray();
				design.GetRandomData(row, random, p, series, points, points);
				// Open and close are checked through the bound indices, not fixed columns.
				Assert.InRange(row[bindings.OpenSeries], row[bindings.LowSeries], row[bindings.HighSeries]);
				Assert.InRange(row[bindings.CloseSeries], row[bindings.LowSeries], row[bindings.HighSeries]);
			}
		}

		// The property grid's side of the Chart drop-down: picks the named item from the list it is shown.
		class PickerContext : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			readonly IComponent instance;
			readonly string pick;

			public PickerContext(IComponent instance, string pick)
			{
				this.instance = instance;
				this.pick = pick;
			}

			/// <summary>
			/// Goes through the component's Site, so the instance must have been created by the
			/// designer host.
			/// </summary>
			public IContainer Container => instance.Site.Container;
			public object Instance => instance;
			public PropertyDescriptor PropertyDescriptor => null;
			public bool OnComponentChanging() => true;
			public void OnComponentChanged() { }
			/// <summary>
			/// Offers only itself, as the editor service; every other service request gets null.
			/// </summary>
			public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;

			public void DropDownControl(Control control)
			{
				// The dropped control must hold exactly one ListBox. The item whose text equals
				// pick is selected; IndexOf gives -1, selecting nothing, when no item matches.
				ListBox list = control.Controls.OfType<ListBox>().Single();
				list.SelectedIndex = list.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(pick);
			}

			public void CloseDropDown() { }
			/// <summary>
			/// No dialog is answered; DialogResult.None is returned.
			/// </summary>
			public DialogResult ShowDialog(Form dialog) => DialogResult.None;
		}
	}
}
