using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class GalleryTests
	{
		// A one-series chart (bound as Close) with these closes, the extension attached and the gallery chosen.
		static Financial Show(Galleries.Gallery gallery, params double[] closes)
		{
			// Each close becomes a one-value row, so the single series is the only value per
			// point.
			return Show(gallery, closes.Select(c => new[] { c }).ToArray(), 1);
		}

		static Financial Show(Galleries.Gallery gallery, double[][] rows, int seriesCount)
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(rows, seriesCount));
			financial.Gallery.Current = gallery;
			return financial;
		}

		// Start and end of each computed brick, line or column, in order.
		static double[] Boxes(Financial financial)
		{
			// The computed gallery data always has two series, start and end, so each point is one
			// brick, line or column.
			IData data = ((IDualData)financial.Chart).Data;
			Assert.Equal(2, data.Series);
			// Flattened as start, end, start, end, ... in point order.
			return Enumerable.Range(0, data.Points).SelectMany(p => new[] { data.Y[0, p], data.Y[1, p] }).ToArray();
		}

		[Fact]
		public void RenkoBricksOfFivePercentReverseAfterTwoBricks()
		{
			// The box is 5% of the first close, 5. Going to 112 lays 100-105 and 105-110. 94 is
			// over two boxes below 110, so the fall starts from the last brick's base: 105-100,
			// 100-95. 97 adds nothing, and 90 adds 95-90.
			Financial financial = Show(Galleries.Gallery.Renko, 100, 112, 104, 94, 97, 90);

			Assert.Same(financial.Gallery.Renko, financial.Chart.GalleryAttributes);
			Assert.Equal(new double[] { 100, 105, 105, 110, 105, 100, 100, 95, 95, 90 }, Boxes(financial));
		}

		[Fact]
		public void ThreeLineBreakReversesPastTheLastThreeLines()
		{
			// 11.5 stays within the last three lines (10 to 13), so it draws no line. 9.5 breaks
			// their low of 10, and the down line starts from the last line's start, 12. 14 tops
			// 13, the high of the last three lines, and rises from 9.5.
			Financial financial = Show(Galleries.Gallery.ThreeLineBreak, 10, 11, 12, 13, 11.5, 9.5, 9, 14);

			Assert.Equal(new double[] { 10, 11, 11, 12, 12, 13, 12, 9.5, 9.5, 9, 9.5, 14 }, Boxes(financial));
		}

		[Fact]
		public void PointAndFigureColumnsOfTwoPointBoxes()
		{
			// Columns move in whole boxes of 2. 25 reaches 24, 22.5 moves less than a box, 21.9
			// turns down to 22, 27 rises to 26 and 17 falls to 18.
			Financial financial = Show(Galleries.Gallery.PointAndFigure, 20, 25, 22.5, 21.9, 27, 17);

			Assert.Equal(new double[] { 20, 24, 24, 22, 22, 26, 26, 18 }, Boxes(financial));
		}

		[Fact]
		public void KagiLinesTurnAtFivePercent()
		{
			// 94 is 4 above 90, under 5% of 90 (4.5), so the line does not turn. 96 turns it up
			// and 104 extends it. 98 is 6 below 104, over 5.2, and 93 extends the fall.
			Financial financial = Show(Galleries.Gallery.Kagi, 100, 90, 94, 96, 104, 98, 93);

			Assert.Equal(new double[] { 100, 90, 90, 104, 104, 93 }, Boxes(financial));
		}

		[Fact]
		public void BackToAnalyticalRestoresDataAndForceZero()
		{
			Financial financial = Show(Galleries.Gallery.Analytical, 100, 112, 104, 94);
			Chart chart = financial.Chart;
			bool before = chart.AxisY.ForceZero;
			financial.Gallery.Current = Galleries.Gallery.Renko;
			// Changed while Renko shows; returning to Analytical must bring back the value from
			// before Renko.
			chart.AxisY.ForceZero = !before;

			financial.Gallery.Current = Galleries.Gallery.Analytical;

			Assert.Same(financial.Gallery.Analytical, chart.GalleryAttributes);
			Assert.Equal(before, chart.AxisY.ForceZero);
			IData data = ((IDualData)chart).Data;
			// The original one series of four closes returns, not the bricks; 112 is the second
			// close.
			Assert.Equal(new[] { 1, 4 }, new[] { data.Series, data.Points });
			Assert.Equal(112, data.Y[0, 1]);
		}

		// Box size 10: percent of the first value (5) or absolute; set while the gallery shows, so it recomputes.
		[Theory]
		[InlineData(true, new double[] { 50, 55, 55, 60 })]
		[InlineData(false, new double[] { 50, 60 })]
		public void RenkoBoxSizeIsPercentOrAbsolute(bool percent, double[] expected)
		{
			Financial financial = Show(Galleries.Gallery.Renko, 50, 56, 61);

			financial.Gallery.Renko.BoxSize = 10;
			financial.Gallery.Renko.IsPercentualBox = percent;

			Assert.Equal(expected, Boxes(financial));
		}

		// A 3-point fall reverses at 5% of the first value (2.5) but not at 5 points.
		[Theory]
		[InlineData(true, new double[] { 50, 47, 47, 50.5 })]
		[InlineData(false, new double[] { 50, 50 })]
		public void KagiReversalIsPercentOrAbsolute(bool percent, double[] expected)
		{
			Financial financial = Show(Galleries.Gallery.Kagi, 50, 47, 50.5);

			financial.Gallery.Kagi.IsPercentualReversal = percent;

			Assert.Equal(expected, Boxes(financial));
		}

		// The percent reversal is taken of the latest extreme: 10% of 10 turns the line, and so does a rise from negative prices.
		[Theory]
		[InlineData(new double[] { 100, 50, 10, 11 }, new double[] { 100, 10, 10, 11 })]
		[InlineData(new double[] { -10, -20, -5 }, new double[] { -10, -20, -20, -5 })]
		public void KagiReversalFollowsTheLatestExtreme(double[] closes, double[] expected)
		{
			Assert.Equal(expected, Boxes(Show(Galleries.Gallery.Kagi, closes)));
		}

		// After three rising lines a close of 10.5 breaks the low of the last two lines (11) but not of the last three (10).
		[Theory]
		[InlineData(3, new double[] { 12, 13 })]
		[InlineData(2, new double[] { 12, 10.5 })]
		public void ThreeLineBreakReversalLooksBackBreakDaysLines(int breakDays, double[] lastLine)
		{
			Financial financial = Show(Galleries.Gallery.ThreeLineBreak, 10, 11, 12, 13, 10.5);

			financial.Gallery.ThreeLineBreak.BreakDays = breakDays;

			// Only the last line, its start and end, is compared.
			Assert.Equal(lastLine, Boxes(financial).Skip(Boxes(financial).Length - 2));
		}

		// With High and Low bound, columns start at the first bar spanning a box and follow highs and lows; else closes.
		[Theory]
		[InlineData(true, new double[] { 19, 25, 25, 21 })]
		[InlineData(false, new double[] { 20, 24, 24, 22 })]
		public void PointAndFigureUsesHighAndLowWhenAsked(bool highLow, double[] expected)
		{
			// Rows are low, open, close, high, volume. The closes 20, 22, 25, 22 give the
			// close-only columns.
			double[][] rows =
			{
				new double[] { 19.5, 20, 20, 20.5, 100 },
				new double[] { 19, 19.5, 22, 23, 100 },
				new double[] { 22, 22, 25, 26, 100 },
				new double[] { 21, 25, 22, 25, 100 },
			};
			Financial financial = Show(Galleries.Gallery.PointAndFigure, rows, 5);

			financial.Gallery.PointAndFigure.UseHighLowPrices = highLow;

			Assert.Equal(expected, Boxes(financial));
		}

		// Zoomed, a column of more boxes than pixels paints its boxes one pixel high.
		[Fact]
		public void PointAndFigureZoomedPaintsBoxesSmallerThanAPixel()
		{
			Financial financial = Show(Galleries.Gallery.PointAndFigure, 10, 20, 10, 20);
			financial.Gallery.PointAndFigure.IsPercentualBox = false;
			// Absolute boxes of 0.01 over a 10-point move make about 1000 boxes per column, more
			// than the 300-pixel height.
			financial.Gallery.PointAndFigure.BoxSize = 0.01;
			Chart chart = financial.Chart;
			chart.Size = new Size(400, 300);
			financial.Gallery.PointAndFigure.OnRangeChanged(1, 3);

			using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
			{
				// Painting while zoomed is the check; it must not throw.
				chart.DrawToBitmap(bitmap, new Rectangle(0, 0, chart.Width, chart.Height));
			}
			Assert.True(financial.IsZoomed);
		}

		// Hovering a gallery that has no boxes yet (a box larger than the whole move) must not fail.
		[Fact]
		public void HoverBeforeAnyBoxIsQuiet()
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(10)));
			// Mouse-over titles make the move below reach the title code.
			financial.ShowPanesTitle = ShowPanesTitle.OnMouseOver;
			// Set before choosing the gallery, so the first computation already finds no box in
			// the Rising(10) move.
			financial.Gallery.Renko.BoxSize = 1000;
			financial.Gallery.Current = Galleries.Gallery.Renko;
			Chart chart = financial.Chart;
			// The layout must exist before PlotArea is read.
			chart.UpdateLayout();
			Rectangle plot = ((IContainerX)chart).PlotArea;

			ChartFixture.Mouse(chart, "OnMouseMove", MouseButtons.None, plot.Left + plot.Width / 2, plot.Top + plot.Height / 2);

			Assert.Equal(0, ((IDualData)chart).Data.Points);
		}
	}
}
