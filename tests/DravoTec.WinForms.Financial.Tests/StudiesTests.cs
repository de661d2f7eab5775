/*
 * Checks the chart's analytical studies against values worked out by hand from small price tables.
 * Each test builds a chart from rows through ChartFixture, reaches the Analytical object of its
 * gallery, adds studies to it and reads their results by day index or date. The tests cover pane
 * placement, fifteen study formulas, short windows, skipped days, periods longer than the data and
 * the limit on shown panes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class StudiesTests
	{
		// Low, Open, Close, High, Volume of six days; the closes are 10, 12, 11, 14, 13, 15.
		static readonly double[][] Days =
		{
			new double[] { 9, 10, 10, 11, 100 },
			new double[] { 10, 10, 12, 13, 200 },
			new double[] { 10, 12, 11, 12, 150 },
			new double[] { 11, 11, 14, 15, 300 },
			new double[] { 12, 14, 13, 14, 250 },
			new double[] { 12, 13, 15, 16, 400 },
		};

		/// <summary>
		/// Returns the Analytical object of a freshly attached chart, so each test starts with its
		/// own chart.
		/// </summary>
		static Analytical Attach(double[][] rows)
		{
			return ChartFixture.Attach(ChartFixture.Create(rows)).Gallery.Analytical;
		}

		[Fact]
		public void StudiesAreComputedAndShownInTheirPanes()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(20));
			Analytical analytical = ChartFixture.Attach(chart).Gallery.Analytical;
			SimpleMovingAverage sma = (SimpleMovingAverage)analytical.Studies.Add(AnalyticalStudy.SimpleMovingAverage10);
			Study momentum = new Momentum(5);
			analytical.Studies.Add(momentum);
			int panes = chart.Panes.Count;

			// the closes are 11, 12, ... 30
			Assert.Same(chart.MainPane, sma.AxisY.Pane);
			Assert.True(sma.Series[0].Visible);
			// The last ten closes, 21 to 30, average 25.5.
			Assert.Equal(25.5, sma[19], 9);
			Assert.NotSame(chart.MainPane, momentum.AxisY.Pane);
			Assert.True(momentum.AxisY.Pane.Visible);
			Assert.Equal(100.0 * 16 / 11, momentum[new DateTime(2026, 1, 10)], 9);
			Assert.Equal(new[] { 1, 1 }, new[] { momentum.Series.Cast<object>().Count(), momentum.Series.Cast<object>().Count() });

			sma.Periods = 4;
			// Changing Periods recomputes the study: the last four closes, 27 to 30, average 28.5.
			Assert.Equal(28.5, sma[19], 9);

			analytical.Studies.Remove(momentum);
			// Removing the study drops its own pane and hides its series.
			Assert.Equal(panes - 1, chart.Panes.Count);
			Assert.False(momentum.Series[0].Visible);
		}

		public static IEnumerable<object[]> Families()
		{
			// a study, its output series and its value on the last day, worked out by hand from Days
			yield return new object[] { new ExponentialMovingAverage(3), 0, 13.875 };           // 10, 11, 11, 12.5, 12.75, 13.875
			yield return new object[] { new WeightedMovingAverage(3), 0, 85.0 / 6 };            // (14 + 2 * 13 + 3 * 15) / 6
			// The upper band is the average 14 plus two times the population deviation of 14, 13,
			// 15, whose variance is 2 / 3.
			yield return new object[] { new BollingerBands(3, 2), 0, 14 + 2 * Math.Sqrt(2.0 / 3) };
			yield return new object[] { new Envelopes(3, 10), 1, 14 * 0.9 };                     // around the simple average of 14, 13, 15
			yield return new object[] { new RelativeStrengthIndex(3), 0, 100 - 100.0 / 6 };    // changes +3 -1 +2
			yield return new object[] { new PercentualRateOfChange(3), 0, 4.0 / 11 };           // (15 - 11) / 11
			yield return new object[] { new Stochastics(2, 3), 1, 70.0 };                       // %K 60 then 80
			// The high of the last three days is 16 and the low is 11, so (16 - 15) / (16 - 11) *
			// -100 gives -20.
			yield return new object[] { new WilliamsR(3), 0, -20.0 };
			yield return new object[] { new CommodityChannelIndex(3), 0, 100.0 };               // (7/9) / (0.015 * 14/27)
			yield return new object[] { new OnBalanceVolume(), 0, 500.0 };                      // +200 -150 +300 -250 +400
			yield return new object[] { new VolumeOscillator(2, 3), 0, 325 - 950.0 / 3 };     // volume averages of 2 and of 3 days
			// Each day adds volume * ((C - L) - (H - C)) / (H - L): 0, 200 / 3, 0, 150, 0, 200.
			yield return new object[] { new AccumulationDistribution(), 0, 1250.0 / 3 };
			// Typical prices 11, 40 / 3, 13, 43 / 3 times volume give rising flows 4000 and 17200
			// / 3 and a falling flow of 3250.
			yield return new object[] { new MoneyFlowIndex(3), 0, 100 - 100 / (1 + 29200.0 / 9750) };
			// Each true range is the largest of high - low and the distances of high and low from
			// the previous close.
			yield return new object[] { new AverageTrueRange(3), 0, 10.0 / 3 };                 // true ranges 4, 2, 4
			yield return new object[] { new MedianPrice(), 0, 14.0 };
		}

		[Theory]
		[MemberData(nameof(Families))]
		public void StudyFamiliesComputeTheirFormula(Study study, int series, double expected)
		{
			Attach(Days).Studies.Add(study);

			Assert.Equal(expected, study[series, 5], 6);
		}

		[Theory]
		[InlineData(true, 11.0)]
		[InlineData(false, 1e108)]
		public void IncompleteResultsFollowShowIncompleteResult(bool show, double expected)
		{
			Analytical analytical = Attach(Days);
			analytical.ShowIncompleteResult = show;
			Study sma = new SimpleMovingAverage(3);
			analytical.Studies.Add(sma);

			// With ShowIncompleteResult set, day 1 averages only the two closes so far, (10 + 12)
			// / 2; otherwise it reads 1e108.
			Assert.Equal(expected, sma[1]);
			Assert.Equal(11.0, sma[2], 9);
		}

		[Fact]
		public void CommodityChannelIndexStartsAtItsFirstFullPeriod()
		{
			Study cci = new CommodityChannelIndex(3) { ShowIncompleteResult = false };
			Attach(Days).Studies.Add(cci);

			Assert.Equal(1e108, cci[1]);
			Assert.Equal(12.5, cci[2], 6);
		}

		[Theory]
		[InlineData(typeof(SimpleMovingAverage), 12.0)]
		[InlineData(typeof(CommodityChannelIndex), 100.0)]
		public void MissingValuesAreSkipped(Type type, double expected)
		{
			// Clone copies only the outer array, so putting a new row in the copy leaves Days
			// unchanged for other tests.
			double[][] rows = (double[][])Days.Clone();
			rows[2] = new double[] { 1e108, 1e108, 1e108, 1e108, 1e108 };
			Study study = (Study)Activator.CreateInstance(type, 3);
			study.ShowIncompleteResult = false;
			Attach(rows).Studies.Add(study);

			Assert.Equal(1e108, study[2]);
			// The day of 1e108 values is left out of the window, so the average at day 3 is (10 +
			// 12 + 14) / 3.
			Assert.Equal(expected, study[3], 6);
		}

		[Fact]
		public void PeriodsLongerThanTheData()
		{
			Analytical analytical = Attach(Days);
			WeightedMovingAverage wma = (WeightedMovingAverage)analytical.Studies.Add(AnalyticalStudy.WeightedMovingAverage);
			wma.Periods = 12;
			Study momentum = new Momentum(10);
			analytical.Studies.Add(momentum);

			// 12.5 is the plain average of all six closes, while Momentum(10) gives 1e108.
			Assert.Equal(12.5, wma[5], 9);
			Assert.Equal(1e108, momentum[5]);
		}

		[Fact]
		public void RelativeStrengthIndexWindowSkipsAMissingDay()
		{
			double[][] rows = (double[][])Days.Clone();
			rows[3] = new double[] { 1e108, 1e108, 1e108, 1e108, 1e108 };
			Study rsi = new RelativeStrengthIndex(3);
			Attach(rows).Studies.Add(rsi);

			// the last three changes of the closes 10, 12, 11, 13, 15: -1 +2 +2
			Assert.Equal(100 - 100.0 / 5, rsi[5], 9);
		}

		[Fact]
		public void AccumulationDistributionStartsFromZeroAfterAFlatDay()
		{
			double[][] rows = (double[][])Days.Clone();
			// A day whose high equals its low adds nothing, so the total matches the unchanged
			// data.
			rows[0] = new double[] { 10, 10, 10, 10, 100 };
			Study adi = new AccumulationDistribution();
			Attach(rows).Studies.Add(adi);

			Assert.Equal(1250.0 / 3, adi[5], 6);
		}

		[Fact]
		public void WeightedMovingAverageOfGivenWeightsTakesMorePeriods()
		{
			WeightedMovingAverage wma = new WeightedMovingAverage(new[] { 1, 2, 3 });
			Attach(Days).Studies.Add(wma);

			wma.Periods = 4;

			// Raising Periods to 4 extends the weights to 1, 2, 3, 4, applied to the last four
			// closes and divided by their sum, 10.
			Assert.Equal((11 + 2 * 14 + 3 * 13 + 4 * 15) / 10.0, wma[5], 9);
		}

		[Fact]
		public void DataSeriesChoosesTheBoundRow()
		{
			Study sma = new SimpleMovingAverage(3);
			Attach(Days).Studies.Add(sma);
			sma.DataSeries = SourceData.HighPrice;

			// The highs of the last three days, 15, 14, 16, average 15.
			Assert.Equal(15.0, sma[5], 9);
			Assert.Equal(DataSeriesEditor.HighPrice, sma.DataSeriesEditor);
		}

		[Fact]
		public void AtMostMaxPanesShow()
		{
			Chart chart = ChartFixture.Create(Days);
			Analytical analytical = ChartFixture.Attach(chart).Gallery.Analytical;
			Study volume = analytical.Studies.FindStudy(AnalyticalStudy.Volume);
			analytical.MaxPanes = 2;
			Study rsi = analytical.Studies.Add(AnalyticalStudy.RelativeStrengthIndex);

			// Adding RSI with MaxPanes at 2 hides the volume study, so only two panes stay
			// visible.
			Assert.Equal(2, chart.Panes.Cast<Pane>().Count(p => p.Visible));
			Assert.False(volume.Visible);
			Assert.True(rsi.AxisY.Pane.Visible);
		}
	}
}
