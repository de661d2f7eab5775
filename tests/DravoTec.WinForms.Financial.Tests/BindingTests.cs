/*
 * Checks how DataBindingSettings maps chart series to the four prices and volume, and how its
 * defaults follow the series count. Checks that weekly compression and intraday mode replace the
 * data the chart shows and give back the original points when turned off. Checks that a gallery
 * the bound series cannot feed is refused with the matching resource message. Shown reads the
 * displayed data through IDualData, which differs from chart.Data while compression or intraday is
 * on. IntraDayChart re-dates Rising rows as half-hour bars.
 */
using System;
using System.Drawing;
using System.Linq;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class BindingTests
	{
		static IData Shown(Chart chart)
		{
			return ((IDualData)chart).Data;
		}

		static double Shown(Chart chart, StudySeries series, int point)
		{
			// Indexes by the study series' SeriesIndex, so the value read is the one bound to that
			// price.
			return Shown(chart).Y[series.Attributes.SeriesIndex, point];
		}

		// Bars every 30 minutes: `count` bars from `start`, then `count2` bars from `start2`; the closes rise by 1.
		static Chart IntraDayChart(string start, int count, string start2 = null, int count2 = 0)
		{
			double[][] rows = ChartFixture.Rising(count + count2);
			Chart chart = ChartFixture.Create(rows);
			for (int p = 0; p < rows.Length; p++)
			{
				// Bars before count step 30 minutes from start, later ones 30 minutes from start2.
				// For example, start 14:00 with count 5 gives 14:00 to 16:00.
				DateTime at = p < count ? DateTime.Parse(start).AddMinutes(30 * p) : DateTime.Parse(start2).AddMinutes(30 * (p - count));
				// Overwrites the daily dates Create wrote; CommitChanges then applies them.
				chart.Data.X[0, p] = at.ToOADate();
			}
			chart.Data.CommitChanges();
			return chart;
		}

		[Fact]
		public void StudiesAndPricesReadTheSeriesTheyAreBoundTo()
		{
			// The series in the order Close, High, Low, Open, Volume.
			double[][] rows = ChartFixture.Rising(20).Select(r => new[] { r[2], r[3], r[0], r[1], r[4] }).ToArray();
			Chart chart = ChartFixture.Create(rows);
			Financial financial = ChartFixture.Attach(chart);
			DataBindingSettings bindings = financial.DataBindingSettings;
			bindings.CloseSeries = 0;
			bindings.HighSeries = 1;
			bindings.LowSeries = 2;
			bindings.OpenSeries = 3;
			bindings.VolumeSeries = 4;
			// Refresh is called once all five indices are set, so the bindings are applied
			// together.
			bindings.Refresh();

			Study sma = new SimpleMovingAverage(5);
			financial.Gallery.Analytical.Studies.Add(sma);

			// A period of 5 at point 9 averages closes of points 5 to 9, which are 11 + p, so 16
			// to 20, mean 18; reading 18 proves the study took series 0 as the close.
			Assert.Equal((16 + 17 + 18 + 19 + 20) / 5.0, sma[9], 9);
			// Point 0 has close 11 and low 9, taken from series 0 and 2 of the reordered rows.
			Assert.Equal(11, Shown(chart, financial.Gallery.Analytical.ClosePriceStudySeries, 0));
			Assert.Equal(9, Shown(chart, financial.Gallery.Analytical.LowPriceStudySeries, 0));
		}

		[Fact]
		public void WeeklyCompressionShowsOneBarPerWeekAndOffRestoresTheDays()
		{
			// Two weeks of days from Monday 2026-01-05: open 10 + p, close open + 1, low open - 1, high close + 1, volume 100 (p + 1).
			double[][] rows = ChartFixture.Rising(14);
			// Point 9's volume is replaced by 1e108, and the weekly volume expected below leaves
			// that point out of the sum.
			rows[9][4] = 1e108;
			Chart chart = ChartFixture.Create(rows);
			Financial financial = ChartFixture.Attach(chart);
			Analytical analytical = financial.Gallery.Analytical;
			Study sma = new SimpleMovingAverage(2);
			analytical.Studies.Add(sma);

			financial.Compression.Interval = Compression.Week;
			financial.Compression.Enabled = true;

			// Points 0 to 6 and 7 to 13 fall in two weeks. Week two opens at 17 (point 7), reaches
			// high 25 (point 13), low 16 (point 7) and closes at 24 (point 13). Week one closes at
			// 17, so the 2-period average of the weekly closes is 20.5.
			Assert.Equal(2, Shown(chart).Points);
			Assert.Equal(17, Shown(chart, analytical.OpenPriceStudySeries, 1));
			Assert.Equal(25, Shown(chart, analytical.HighPriceStudySeries, 1));
			Assert.Equal(16, Shown(chart, analytical.LowPriceStudySeries, 1));
			Assert.Equal(24, Shown(chart, analytical.ClosePriceStudySeries, 1));
			Assert.Equal(100 * (8 + 9 + 11 + 12 + 13 + 14), analytical.Studies.FindStudy(AnalyticalStudy.Volume)[1]);
			Assert.Equal((17 + 24) / 2.0, sma[1], 9);

			financial.Compression.Enabled = false;

			// Turning compression off brings back all 14 days, and the study is recomputed on
			// daily closes: 11 and 12 at points 0 and 1.
			Assert.Equal(14, Shown(chart).Points);
			Assert.Equal(12, Shown(chart, analytical.ClosePriceStudySeries, 1));
			Assert.Equal((11 + 12) / 2.0, sma[1], 9);
		}

		/// <summary>
		/// A value of -1 means the price is unbound. With four series, Default4SeriesHaveVolume
		/// decides whether the fourth is volume or the open is bound instead.
		/// </summary>
		[Theory]
		[InlineData(1, true, -1, -1, 0, -1, -1)]
		[InlineData(2, true, -1, -1, 0, -1, 1)]
		[InlineData(3, true, 0, -1, 1, 2, -1)]
		[InlineData(4, true, 0, -1, 1, 2, 3)]
		[InlineData(4, false, 0, 1, 2, 3, -1)]
		[InlineData(5, true, 0, 1, 2, 3, 4)]
		public void DefaultBindingsFollowTheSeriesCount(int seriesCount, bool fourHaveVolume, int low, int open, int close, int high, int volume)
		{
			Financial financial = new Financial();
			// Set before Chart, since the defaults are worked out when the chart is attached.
			financial.DataBindingSettings.Default4SeriesHaveVolume = fourHaveVolume;
			financial.Chart = ChartFixture.Create(ChartFixture.Rising(10), seriesCount);
			DataBindingSettings b = financial.DataBindingSettings;

			Assert.Equal(new[] { low, open, close, high, volume }, new[] { b.LowSeries, b.OpenSeries, b.CloseSeries, b.HighSeries, b.VolumeSeries });
		}

		[Theory]
		[InlineData("ToManySeries")]
		[InlineData("RepeatedBindingIndex")]
		[InlineData("ToLittleSeries")]
		[InlineData("NoOpenSeries")]
		[InlineData("NoLowSeries")]
		public void GalleryTheBoundSeriesCannotFeedIsRefusedWithItsMessage(string error)
		{
			// ToManySeries uses 6 series, NoOpenSeries 3 (CandleStick needs an open) and
			// NoLowSeries 1 (point and figure with high/low prices). The other two use 5 series
			// with bad indices: low repeating close's 2, or volume at 7 past the last series.
			int seriesCount = error == "ToManySeries" ? 6 : error == "NoOpenSeries" ? 3 : error == "NoLowSeries" ? 1 : 5;
			// Each row gets a sixth value so a six-series chart can be filled.
			double[][] rows = ChartFixture.Rising(10).Select(r => r.Concat(new[] { 1.0 }).ToArray()).ToArray();
			Chart chart = ChartFixture.Create(rows, seriesCount);
			Financial financial = new Financial();
			FinancialGallery gallery = financial.Gallery.Analytical;
			DataBindingSettings b = financial.DataBindingSettings;
			switch (error)
			{
				case "RepeatedBindingIndex":
				case "ToLittleSeries":
					b.LowSeries = error == "RepeatedBindingIndex" ? 2 : 0;
					b.OpenSeries = 1;
					b.CloseSeries = 2;
					b.HighSeries = 3;
					b.VolumeSeries = error == "ToLittleSeries" ? 7 : 4;
					break;
				case "NoOpenSeries":
					financial.Gallery.Analytical.PriceDisplay = PriceDisplay.CandleStick;
					break;
				case "NoLowSeries":
					financial.Gallery.PointAndFigure.UseHighLowPrices = true;
					financial.Gallery.Current = Galleries.Gallery.PointAndFigure;
					gallery = financial.Gallery.PointAndFigure;
					break;
			}
			// The bindings and gallery are set before attaching, so the attach itself must refuse
			// to install the gallery.
			financial.Chart = chart;

			Assert.Null(chart.GalleryAttributes);
			// The wizard validation is given seriesCount numeric columns and the gallery's
			// required series count; it must mark the data invalid with the resource text keyed by
			// the error name.
			ValidationInfo info = new ValidationInfo(new ValidationColumnInfo { Numerics = seriesCount }, RandomDataStyles.None, false, (long)gallery.GetRequiredDataSeries());
			((IGalleryTypeEx)gallery).OverrideWizardValidation(info);
			Assert.False(info.IsStillValid);
			Assert.False(string.IsNullOrEmpty(info.ErrorText));
			Assert.Equal(((IResourceProvider)financial).GetString(error), info.ErrorText);
		}

		[Fact]
		public void StaticStudyOfABoundSeriesDoesNotCountAsAnExtraSeries()
		{
			// Six series: the prices, and a sixth that only a static study can show.
			double[][] rows = ChartFixture.Rising(10).Select(r => r.Concat(new[] { 1.0 }).ToArray()).ToArray();
			Chart chart = ChartFixture.Create(rows, 6);
			Financial financial = ChartFixture.Attach(chart);
			// Six series are one too many for the prices, so the gallery is not installed at
			// first.
			Assert.Null(chart.GalleryAttributes);

			// The static study reads series 2, the bound close, and series 5. Only series 5
			// becomes an extra series, so Reset and reselecting Analytical now let the gallery
			// install.
			financial.Gallery.Analytical.Studies.Add(new StaticStudy("Close and extra", false, new[] { 2, 5 }));
			financial.DataBindingSettings.Reset();
			financial.Gallery.Current = Galleries.Gallery.Analytical;

			Assert.Same(financial.Gallery.Analytical, chart.GalleryAttributes);
		}

		[Fact]
		public void IntraDayExtendsTheLastDayToTheMarketClose()
		{
			// Nine bars from 09:30 end at 13:30. With one-hour steps to a 16:30 close, 14:30,
			// 15:30 and 16:30 are added, giving 12 points.
			Chart chart = IntraDayChart("2026-03-02 09:30", 9);
			Financial financial = ChartFixture.Attach(chart);

			financial.IntraDay.Interval = IntraDayInterval.OneHour;
			financial.IntraDay.MarketCloseTime = MarketTime.FourThirtyPM;
			financial.IntraDay.Enabled = true;

			IData shown = Shown(chart);
			Assert.Equal(9 + 3, shown.Points);
			Assert.Equal(new DateTime(2026, 3, 2, 16, 30, 0), DateTime.FromOADate(shown.X[0, 11]));
			// Point 8 keeps its close of 19. The first added point, 9, holds 1e108 as its close.
			Assert.Equal(19, Shown(chart, financial.Gallery.Analytical.ClosePriceStudySeries, 8));
			Assert.Equal(1e108, Shown(chart, financial.Gallery.Analytical.ClosePriceStudySeries, 9));

			financial.IntraDay.Enabled = false;

			Assert.Equal(9, Shown(chart).Points);
		}

		[Theory]
		[InlineData("2026-03-02 18:00", 12, "2026-03-03 00:00", 20)]	// from an evening: less than a day from first to last bar
		[InlineData("2026-03-06 14:00", 5, "2026-03-09 09:30", 5)]	// over a weekend: more days than day breaks
		public void SeveralDaysBreakTheCloseLineAndOffRestoresThePointColours(string start, int count, string start2, int count2)
		{
			Chart chart = IntraDayChart(start, count, start2, count2);
			Financial financial = ChartFixture.Attach(chart);
			financial.Gallery.Analytical.PriceDisplay = PriceDisplay.Close;
			int close = financial.DataBindingSettings.CloseSeries;
			// A user colour on point 0, which must survive turning intraday off.
			chart.Points[close, 0].Color = Color.Red;

			financial.IntraDay.Enabled = true;

			Assert.Equal(IntraDayType.MultipleDay, financial.IntraDay.IntraDayType);
			// The close point at the last bar of the first day turns transparent, breaking the
			// line between days; turning intraday off clears it back to Color.Empty.
			Assert.Equal(Color.Transparent, chart.Points[close, count - 1].Color);

			financial.IntraDay.Enabled = false;

			Assert.Equal(count + count2, Shown(chart).Points);
			Assert.Equal(Color.Empty, chart.Points[close, count - 1].Color);
			Assert.Equal(Color.Red, chart.Points[close, 0].Color);
		}
	}
}
