/*
 * Tests that a chart saved with Export and read back with Import restores the extension's state:
 * gallery, price display, legend text, bindings, compression, studies with their parameters and
 * values, and drawings. Save writes the chart to memory; Load imports those bytes into a new chart
 * with the extension attached, or into a given extension, whose changed settings must then give
 * way to the file's. The last test overwrites the file's version byte to check which parts each
 * version reads.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class PersistenceTests
	{
		static byte[] Save(Chart chart)
		{
			MemoryStream stream = new MemoryStream();
			chart.Export(stream);
			return stream.ToArray();
		}

		// Loads a saved file into a new chart with a new extension, or into the one given.
		static Financial Load(byte[] file, Financial financial = null)
		{
			// Without a target, a new empty chart with a new extension receives the file.
			financial = financial ?? ChartFixture.Attach(new Chart());
			financial.Chart.Import(new MemoryStream(file));
			return financial;
		}

		[Fact]
		public void SaveAndLoadShowsTheSameAnalyticalChart()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(140));
			Financial financial = ChartFixture.Attach(chart);
			Analytical analytical = financial.Gallery.Analytical;
			analytical.PriceDisplay = PriceDisplay.OpenHighLowClose;
			analytical.PricesLegendText = "My prices";
			analytical.Studies.Add(new BollingerBands(5, 1.5));
			analytical.Studies.Add(new WeightedMovingAverage(12));
			analytical.Studies.Add(new WeightedMovingAverage(new[] { 5, 1, 1, 9 }));
			analytical.Studies.Add(new MACD(8, 4, 3));
			analytical.Drawings.Add(new TrendLine(20, 30, chart.Data.X[0, 10], chart.Data.X[0, 60]));
			analytical.Drawings.Add(new FibonacciRetracement(chart.Data.X[0, 20], chart.Data.X[0, 80]));
			// Open and close bindings are changed from their defaults (close is 2 by default) so
			// the load must restore them.
			financial.DataBindingSettings.OpenSeries = 2;
			financial.DataBindingSettings.CloseSeries = 1;
			financial.Compression.Enabled = true;
			financial.Compression.Interval = Compression.Week;
			int last = 19;
			// Each study's value at bar 19 is taken before saving; after loading, the studies
			// recompute and must match.
			double[] values = analytical.Studies.Cast<Study>().Select(s => s[last]).ToArray();

			Assert.Same(analytical, chart.GalleryAttributes);
			Financial loaded = Load(Save(chart));
			Analytical restored = loaded.Gallery.Analytical;

			Assert.Same(restored, loaded.Chart.GalleryAttributes);
			Assert.Equal(PriceDisplay.OpenHighLowClose, restored.PriceDisplay);
			Assert.Equal("My prices", restored.PricesLegendText);
			Assert.Equal(new[] { 2, 1 }, new[] { loaded.DataBindingSettings.OpenSeries, loaded.DataBindingSettings.CloseSeries });
			Assert.True(loaded.Compression.Enabled);
			Assert.Equal(Compression.Week, loaded.Compression.Interval);
			Study[] studies = restored.Studies.Cast<Study>().ToArray();
			// The Volume study, which a default list also holds, comes first, then the added
			// studies in order.
			Assert.Equal(new[] { typeof(Volume), typeof(BollingerBands), typeof(WeightedMovingAverage), typeof(WeightedMovingAverage), typeof(MACD) }, studies.Select(s => s.GetType()));
			Assert.Equal(1.5, ((BollingerBands)studies[1]).Deviations);
			Assert.Equal(12, ((WeightedMovingAverage)studies[2]).Periods);
			Assert.Equal(new[] { 8, 4, 3 }, new[] { ((MACD)studies[4]).LongPeriod, ((MACD)studies[4]).ShortPeriod, ((MACD)studies[4]).SignalPeriod });
			Assert.Equal(values, studies.Select(s => s[last]));
			DrawingFeature[] drawings = restored.Drawings.Cast<DrawingFeature>().ToArray();
			Assert.IsType<TrendLine>(drawings[0]);
			Assert.Equal(new[] { 20, 30, chart.Data.X[0, 10], chart.Data.X[0, 60] }, new[] { drawings[0].StartPrice, drawings[0].EndPrice, drawings[0].StartX, drawings[0].EndX });
			// A trend line made from prices keeps CustomPrice; the retracement follows closes.
			Assert.Equal(DrawSeries.CustomPrice, drawings[0].DrawSeries);
			Assert.IsType<FibonacciRetracement>(drawings[1]);
			Assert.Equal(new[] { chart.Data.X[0, 20], chart.Data.X[0, 80] }, new[] { drawings[1].StartX, drawings[1].EndX });
			Assert.Equal(DrawSeries.ClosePrice, drawings[1].DrawSeries);
		}

		[Fact]
		public void SettingsLeftAtTheirDefaultsLoadAsDefaults()
		{
			byte[] file = Save(ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(30))).Chart);
			Financial target = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(30)));
			// Every setting here differs from the defaults the file was saved with, and Load must
			// reset each.
			target.ShowPanesTitle = ShowPanesTitle.Never;
			target.DataBindingSettings.CloseSeries = 1;
			target.Gallery.Analytical.PriceDisplay = PriceDisplay.Close;
			target.Gallery.Analytical.PricesLegendText = "Old";
			target.Gallery.Analytical.Studies.Add(new Momentum(4));

			Load(file, target);

			Assert.Equal(ShowPanesTitle.OnClick, target.ShowPanesTitle);
			Assert.Equal(2, target.DataBindingSettings.CloseSeries);
			Assert.Equal(PriceDisplay.CandleStick, target.Gallery.Analytical.PriceDisplay);
			Assert.Equal("Prices", target.Gallery.Analytical.PricesLegendText);
			// Studies are replaced, not merged: the Momentum added before loading is gone.
			Assert.Equal(new[] { typeof(Volume) }, target.Gallery.Analytical.Studies.Cast<object>().Select(s => s.GetType()));
		}

		[Fact]
		public void RenkoComesBackAsRenkoWithItsBoxesAndBrickSeries()
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(40)));
			financial.Gallery.Current = Galleries.Gallery.Renko;
			financial.Gallery.Renko.BoxSize = 2.5;

			Renko renko = Load(Save(financial.Chart)).Gallery.Renko;

			// The loaded Renko becomes its chart's gallery attributes, as when chosen by hand.
			Assert.Same(renko, renko.ParentChart.Chart.GalleryAttributes);
			Assert.Equal(2.5, renko.BoxSize);
			Assert.Equal(financial.Gallery.Renko.DownPointsSeries.Color, renko.DownPointsSeries.Color);
			Assert.NotEqual(renko.UpPointsSeries.Color, renko.DownPointsSeries.Color);
			// ARGB values are compared because Color equality also compares whether a colour is
			// named.
			Assert.Equal(Color.Black.ToArgb(), renko.DownPointsSeries.Border.Color.ToArgb());
		}

		[Fact]
		public void AChartWithoutAFinancialGallerySavesAndLoads()
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(30)));
			financial.Gallery.Current = Galleries.Gallery.None;

			Financial loaded = Load(Save(financial.Chart));

			Assert.Equal(Galleries.Gallery.None, loaded.Gallery.Current);
			// With no financial gallery the loaded chart has no gallery attributes.
			Assert.Null(loaded.Chart.GalleryAttributes);
		}

		// The file's version (after its 4-byte mark) decides what is read: the current gallery from 2, the prices legend from 1.
		[Theory]
		[InlineData(2, Galleries.Gallery.Kagi, "My prices")]
		[InlineData(1, Galleries.Gallery.None, "My prices")]
		[InlineData(0, Galleries.Gallery.None, "Prices")]
		public void FileVersionGatesWhatIsRead(byte version, Galleries.Gallery gallery, string legend)
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(30)));
			financial.Gallery.Analytical.PricesLegendText = "My prices";
			financial.Gallery.Current = Galleries.Gallery.Kagi;
			byte[] file = Save(financial.Chart);
			// Version 2 reads both the gallery and the legend text, 1 only the legend, 0 neither,
			// leaving None and "Prices".
			file[4] = version;

			Financial loaded = Load(file);

			Assert.Equal(gallery, loaded.Gallery.Current);
			Assert.Equal(legend, loaded.Gallery.Analytical.PricesLegendText);
		}
	}
}
