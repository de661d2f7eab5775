/*
 * Tests the analytical gallery's legend box and the run-time property editing of its studies and
 * drawings. Each test attaches the extension to a fixture chart, adds studies or drawings, shows
 * the LegendBox and reads its three category lists. ClickCheckBox paints the bar's window so its
 * items get positions, then sends a mouse press to one item. DropDownHost plays the services a
 * PropertyGrid gives a UITypeEditor, so an editor's drop-down can be opened and an item picked
 * without a form. Property lists are read through TypeDescriptor, which shows what a grid would
 * show.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.WinForms.CategBar;
using DravoTec.WinForms.Financial.Internal;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class LegendBarTests
	{
		[Fact]
		public void LegendBoxListsStudiesAndDrawingsAndCheckingAddsTheStudy()
		{
			// Forty rising bars give the studies enough data to compute.
			Chart chart = ChartFixture.Create(ChartFixture.Rising(40));
			Analytical analytical = ChartFixture.Attach(chart).Gallery.Analytical;
			Study sma = new SimpleMovingAverage(5);
			analytical.Studies.Add(sma);
			TrendLine line = new TrendLine(10, 20, new DateTime(2026, 1, 10), new DateTime(2026, 1, 30));
			analytical.Drawings.Add(line);

			AnalyticalCategoryBar bar = analytical.LegendBox;
			// Showing the bar docks its window inside the chart, which the next assert checks.
			bar.Visible = true;
			Control window = ((IDockableBar)bar).Control;
			Assert.Same(chart, window.Parent);
			// The test takes category 0 as the price studies, 1 as the technical studies and 2 as
			// the drawings.
			CategoryList prices = (CategoryList)bar.Categories[0].Client;
			CategoryList technical = (CategoryList)bar.Categories[1].Client;
			CategoryList drawings = (CategoryList)bar.Categories[2].Client;
			// Prices hold the first EndPricesStudy study types, then one item per added average,
			// so the added average's item sits at index EndPricesStudy.
			Assert.Equal(StudiesList.Types.Take(StudiesList.EndPricesStudy).Concat(new[] { typeof(SimpleMovingAverage) }), prices.Items.Cast<StudyItem>().Select(i => i.GetStudyType()));
			Assert.Equal(StudiesList.Types.Skip(StudiesList.EndPricesStudy), technical.Items.Cast<StudyItem>().Select(i => i.GetStudyType()));
			StudyItem smaItem = (StudyItem)prices.Items[StudiesList.EndPricesStudy];
			Assert.True(smaItem.IsCurrentStudy(sma) && smaItem.Checked);
			Assert.Equal(StudiesList.EndPricesStudy, prices.SelectedIndex);
			// The trend line added above is the second item of the drawings list.
			Assert.Same(line, ((DrawingFeatureItem)drawings.Items[1]).GetFeature());

			// Checking an unchecked type item adds a study of that type, checks the item and
			// selects the new study in the property grid the bar's window holds.
			int ema = StudiesList.StudyIndex(typeof(ExponentialMovingAverage));
			ClickCheckBox(window, prices.Items[ema]);
			Study added = analytical.Studies.FindStudy(AnalyticalStudy.ExponentialMovingAverage);
			Assert.NotNull(added);
			Assert.True(prices.Items[ema].Checked);
			Assert.Same(added, window.Controls.OfType<PropertyGridContainer>().Single().PropertyGrid.SelectedObject);
		}

		[Fact]
		public void EachSimpleMovingAverageHasItsOwnItem()
		{
			Analytical analytical = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(40))).Gallery.Analytical;
			// Two averages of one type each get their own item after the price types, in the order
			// they were added.
			Study first = new SimpleMovingAverage(5), second = new SimpleMovingAverage(8);
			analytical.Studies.Add(first);
			analytical.Studies.Add(second);
			AnalyticalCategoryBar bar = analytical.LegendBox;
			bar.Visible = true;
			CategoryList prices = (CategoryList)bar.Categories[0].Client;

			// Item EndPricesStudy + 1 belongs to the second average; clicking its checked box
			// hides only that study.
			ClickCheckBox(((IDockableBar)bar).Control, prices.Items[StudiesList.EndPricesStudy + 1]);
			Assert.True(first.Visible);
			Assert.False(second.Visible);

			Study third = new SimpleMovingAverage(13);
			analytical.Studies.Add(third);
			// A study added while the bar shows gets a new item after the existing ones.
			Assert.True(((StudyItem)prices.Items[StudiesList.EndPricesStudy + 2]).IsCurrentStudy(third));
		}

		// A 5-series chart with the first series (low) unbound.
		[Theory]
		[InlineData("DataSeriesEditor", "Open Price,Close Price,High Price,Volume")]
		[InlineData("DetachedDataSeriesEditor", "Low Price,Open Price,Close Price,High Price,Volume")]
		[InlineData("DrawSeries", "Custom Price,Open Price,Close Price,High Price")]
		[InlineData("SignalLineStyle", "Solid,Dash,Dot,DashDot,DashDotDot,Custom")]
		public void EditorListsTheBoundSeriesAndReturnsThePickedOne(string property, string texts)
		{
			Financial financial = new Financial();
			// With Low unbound, editors of a study on this chart omit Low Price from their lists.
			financial.DataBindingSettings.LowSeries = DataBindingSettings.Unassigned;
			financial.DataBindingSettings.OpenSeries = 1;
			financial.DataBindingSettings.CloseSeries = 2;
			financial.DataBindingSettings.HighSeries = 3;
			financial.DataBindingSettings.VolumeSeries = 4;
			financial.Chart = ChartFixture.Create(ChartFixture.Rising(30));
			Analytical analytical = financial.Gallery.Analytical;
			object instance;
			object[] values;
			if (property == "DataSeriesEditor")
			{
				instance = analytical.Studies.Add(AnalyticalStudy.ExponentialMovingAverage);
				values = new object[] { DataSeriesEditor.OpenPrice, DataSeriesEditor.ClosePrice, DataSeriesEditor.HighPrice, DataSeriesEditor.Volume };
			}
			else if (property == "DetachedDataSeriesEditor")
			{
				// A study not added to any chart lists every DataSeriesEditor value, Low Price
				// included.
				instance = new BollingerBands();
				// The detached case edits the same property as the first case, only on a study
				// without a chart.
				property = "DataSeriesEditor";
				values = Enum.GetValues(typeof(DataSeriesEditor)).Cast<object>().ToArray();
			}
			else
			{
				// The trend line serves the DrawSeries case and the Fibonacci retracement the
				// SignalLineStyle case.
				DrawingFeature feature = property == "DrawSeries" ? (DrawingFeature)new TrendLine(40, 50, 1, 9) : new FibonacciRetracement(1, 9);
				analytical.Drawings.Add(feature);
				instance = feature;
				values = property == "DrawSeries"
					? new object[] { DrawSeries.CustomPrice, DrawSeries.OpenPrice, DrawSeries.ClosePrice, DrawSeries.HighPrice }
					: Enum.GetValues(typeof(DashStyle)).Cast<object>().ToArray();
			}
			// The host is both the editor's context and, through GetService, its drop-down
			// service.
			DropDownHost host = new DropDownHost { Instance = instance, PropertyDescriptor = TypeDescriptor.GetProperties(instance)[property] };
			UITypeEditor editor = (UITypeEditor)host.PropertyDescriptor.GetEditor(typeof(UITypeEditor));

			// Each pass picks item i, so the value returned must be values[i] and the list must
			// show every text.
			for (int i = 0; i < values.Length; i++)
			{
				host.Pick = i;
				int current = Array.IndexOf(values, host.PropertyDescriptor.GetValue(instance));
				// EditValue gets the current value so the editor can preselect it; SelectedAtOpen
				// records that selection.
				object value = editor.EditValue(host, host, host.PropertyDescriptor.GetValue(instance));
				Assert.Equal(texts.Split(','), host.Shown.Items.Cast<object>().Select(o => o.ToString()));
				Assert.Equal(values[i], value);
				// Storing the picked value makes the next pass check that the list opens on the
				// item picked in this pass.
				host.PropertyDescriptor.SetValue(instance, value);
				Assert.Equal(values[i], host.PropertyDescriptor.GetValue(instance));
				Assert.Equal(current, host.SelectedAtOpen);
			}
		}

		/// <summary>
		/// This subclass adds no members, so its run-time properties come from the nearest base
		/// type that lists them, giving the "subclass" case two names.
		/// </summary>
		public class ShortAverage : SimpleMovingAverage10
		{
		}

		// Run time: the properties named by "<Type>.<i>" (the nearest type with "<Type>.Num"), in that order; otherwise all.
		[Theory]
		[InlineData("sma", "DataSeriesEditor,Periods,ShowIncompleteResult")]
		[InlineData("subclass", "DataSeriesEditor,ShowIncompleteResult")]
		[InlineData("trendline", "Name,DrawSeries,StartDate,StartPrice,EndDate,EndPrice,Line")]
		[InlineData("detached", null)]
		public void RunTimePropertiesAreTheListedOnes(string kind, string names)
		{
			Analytical analytical = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(30))).Gallery.Analytical;
			object instance;
			if (kind == "trendline")
			{
				TrendLine line = new TrendLine(40, 50, 1, 9);
				analytical.Drawings.Add(line);
				instance = line;
			}
			else
			{
				Study study = kind == "subclass" ? new ShortAverage() : new SimpleMovingAverage(5);
				// A detached study keeps all its properties, so the "detached" case only checks
				// that Visible is among them.
				if (kind != "detached")
					analytical.Studies.Add(study);
				instance = study;
			}
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(instance);
			string[] shown = properties.Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();

			if (names == null)
				Assert.Contains("Visible", shown);
			else
				Assert.Equal(names.Split(','), shown);
		}

		[Fact]
		public void RunTimePropertyShowsItsResourceNameAndRoundedValue()
		{
			Analytical analytical = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(30))).Gallery.Analytical;
			BollingerBands study = (BollingerBands)analytical.Studies.Add(AnalyticalStudy.BollingerBands);
			// The run-time descriptor reads this back rounded to three decimals, 2.123.
			study.Deviations = 2.123456;
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(study);

			// The display name comes from a resource and differs from the property name.
			Assert.Equal("Data Series", properties["DataSeriesEditor"].DisplayName);
			Assert.Equal("Periods", properties["Periods"].DisplayName);
			Assert.Equal(2.123, properties["Deviations"].GetValue(study));
		}

		// Paints the bar, then clicks the item's check box.
		static void ClickCheckBox(Control window, CategoryItem item)
		{
			// A large parent gives the bar room to lay out; painting sets each item's Location.
			window.Parent.Size = new System.Drawing.Size(1000, 800);
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(window.Width, window.Height))
				window.DrawToBitmap(bitmap, window.ClientRectangle);
			// The offset of 8 and 9 pixels from the item's corner is where the test expects its
			// check box.
			ChartFixture.Mouse(window, "OnMouseDown", MouseButtons.Left, item.Location.X + 8, item.Location.Y + 9);
		}

		// Serves a property editor as a PropertyGrid does; the drop-down picks item Pick.
		sealed class DropDownHost : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			/// <summary>
			/// Pick is the list index chosen when the drop-down opens; SelectedAtOpen keeps the
			/// index the editor had selected.
			/// </summary>
			public int Pick, SelectedAtOpen;
			public ListBox Shown;
			public object Instance { get; set; }
			public PropertyDescriptor PropertyDescriptor { get; set; }
			public IContainer Container { get { return null; } }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
			/// <summary>
			/// Only the editor service is served, and by the host itself, so the editor's drop-down
			/// goes through DropDownControl.
			/// </summary>
			public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
			public void CloseDropDown() { }
			/// <summary>
			/// Any dialog an editor opens is cancelled.
			/// </summary>
			public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }

			public void DropDownControl(Control control)
			{
				// The drop-down must hold exactly one ListBox; Single throws otherwise.
				Shown = control.Controls.OfType<ListBox>().Single();
				SelectedAtOpen = Shown.SelectedIndex;
				// DropDownControl returns at once instead of blocking, so the pick is set here
				// before the editor reads the list's selection.
				Shown.SelectedIndex = Pick;
			}
		}
	}
}
