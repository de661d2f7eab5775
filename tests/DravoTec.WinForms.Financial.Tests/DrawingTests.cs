/*
 * Checks drawing features on the Analytical price pane. Some tests paint the 800 by 600 chart to a
 * bitmap and look for the feature's colour at pixels from the axes' ValueToPixel. Others replay
 * the features into Recorder, which keeps the lines and ellipses drawn, and compare them with
 * levels or Fibonacci steps worked out in the test. Anchor prices, clipping, hit testing, the
 * context menu and drawing by a mouse drag are covered too. A paint always comes first, because it
 * sets the features' anchor prices and pixel points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class DrawingTests
	{
		static Analytical Attach(Chart chart)
		{
			// A fixed size before attaching keeps pixel positions the same between runs.
			chart.Size = new Size(800, 600);
			return ChartFixture.Attach(chart).Gallery.Analytical;
		}

		static Bitmap Paint(Chart chart)
		{
			// Renders the whole control; callers dispose the bitmap. Painting also sets the
			// features' pixel anchor points.
			Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
			chart.DrawToBitmap(bitmap, new Rectangle(0, 0, chart.Width, chart.Height));
			return bitmap;
		}

		// Closes that rise and fall: 20 + 5 sin(p / 4); low, open, high around them.
		static double[][] Wave(int n)
		{
			double[][] rows = new double[n][];
			for (int p = 0; p < n; p++)
			{
				// Example: point 0 closes at 20, point 8 at 20 + 5 sin 2, about 24.55, and point
				// 20 at 20 + 5 sin 5, about 15.21.
				double close = 20 + 5 * Math.Sin(p / 4.0);
				rows[p] = new double[] { close - 1, close - 0.5, close, close + 1, 100 };
			}
			return rows;
		}

		static double Close(Chart chart, int p)
		{
			// Series 2 is the close under the default five-series bindings.
			return chart.Data.Y[2, p];
		}

		static bool Near(int a, int b, int tolerance)
		{
			return Math.Abs(a - b) <= tolerance;
		}

		// Records what a feature draws.
		sealed class Recorder : IGraphicsEx
		{
			/// <summary>
			/// Each line is kept as x1, y1, x2, y2.
			/// </summary>
			public readonly List<int[]> Lines = new List<int[]>();
			public readonly List<Rectangle> Ellipses = new List<Rectangle>();
			/// <summary>
			/// Returns null, so only calls made through the interface methods are captured.
			/// </summary>
			public Graphics Graphics { get { return null; } }
			public Region Clip { get; set; }
			public void DrawLine(Pen pen, int x1, int y1, int x2, int y2) { Lines.Add(new[] { x1, y1, x2, y2 }); }
			public void DrawEllipse(Pen pen, int x, int y, int width, int height) { Ellipses.Add(new Rectangle(x, y, width, height)); }
			public void DrawRectangle(Pen pen, Rectangle r) { }
			public void FillRectangle(Brush brush, Rectangle r) { }
			public void FillPolygon(Brush brush, Point[] points) { }
			public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format) { }
			public SizeF MeasureString(string s, Font font) { return SizeF.Empty; }
			public void Dispose() { }

			/// <summary>
			/// The y of each line that is flat but not a single point.
			/// </summary>
			public IEnumerable<int> Horizontal { get { return Lines.Where(l => l[1] == l[3] && l[0] != l[2]).Select(l => l[1]); } }
		}

		static Recorder Record(Analytical analytical, DrawingFeature feature)
		{
			analytical.Drawings.Add(feature);
			// The chart paint comes first so the feature has its pixel points; the features alone
			// are then replayed into the recorder.
			Paint(analytical.ParentChart.Chart).Dispose();
			Recorder recorder = new Recorder();
			analytical.Drawings.PaintFeatures(recorder, Rectangle.Empty, false, 0, 0);
			return recorder;
		}

		[Fact]
		public void TrendLineAddedByCodeIsPaintedBetweenItsAnchorsOverThePricePane()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(40));
			Analytical analytical = Attach(chart);
			// With X anchors only, the prices come from the closes. A bar's axis value is its
			// index plus 1, so bar 5 sits at 6 and bar 30 at 31.
			TrendLine line = new TrendLine(chart.Data.X[0, 5], chart.Data.X[0, 30]);
			analytical.Drawings.Add(line);
			line.Line.Color = Color.Magenta;
			line.Line.Width = 3;

			using (Bitmap bitmap = Paint(chart))
			{
				Func<double, double, bool> magenta = (bar, price) =>
				{
					int x = chart.AxisX.ValueToPixel(bar), y = analytical.PriceAxis.ValueToPixel(price);
					return bitmap.GetPixel(x, y).ToArgb() == Color.Magenta.ToArgb();
				};
				// From the close of bar 5 (axis value 6) to the close of bar 30 (axis value 31).
				double start = Close(chart, 5), end = Close(chart, 30);
				Assert.True(magenta(6, start));
				// 18.5 is halfway between axis values 6 and 31. Because the closes rise, the line
				// is above the start price there, so magenta at the start price would be wrong.
				Assert.True(magenta(18.5, (start + end) / 2));
				Assert.True(magenta(6 + 0.9 * 25, start + 0.9 * (end - start)));
				Assert.False(magenta(18.5, start));
			}
		}

		[Fact]
		public void FeaturesAreClippedToThePricePane()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(40));
			Analytical analytical = Attach(chart);
			// Prices 20 and 1000 take the line far above the data, so it must stop at the pane's
			// top edge.
			TrendLine line = new TrendLine(20, 1000, chart.Data.X[0, 5], chart.Data.X[0, 30]);
			analytical.Drawings.Add(line);
			line.Line.Color = Color.Magenta;

			using (Bitmap bitmap = Paint(chart))
			{
				Rectangle pane = analytical.PriceAxis.Pane.BoundingRectangle;
				Func<int, int> magentaIn = y => Enumerable.Range(pane.Left, pane.Width).Count(x => bitmap.GetPixel(x, y).ToArgb() == Color.Magenta.ToArgb());
				Assert.NotEqual(0, magentaIn(pane.Top + 2));
				Assert.Equal(0, magentaIn(pane.Top - 3));
			}
			// and to a clip the graphics already has: here the right half of the pane, which the line never reaches
			using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				Rectangle pane = analytical.PriceAxis.Pane.BoundingRectangle;
				// Only the right half of the pane is clipped in. The line climbs out of the pane
				// before reaching it, so nothing magenta may appear.
				g.SetClip(new Rectangle(pane.Left + pane.Width / 2, 0, pane.Width, chart.Height));
				analytical.Drawings.PaintFeatures(new GraphicsEx(g), Rectangle.Empty, false, 0, 0);
				Assert.DoesNotContain(Enumerable.Range(0, chart.Width * chart.Height), i => bitmap.GetPixel(i % chart.Width, i / chart.Width).ToArgb() == Color.Magenta.ToArgb());
			}
		}

		[Fact]
		public void AnchorPricesComeFromTheDrawSeriesOrFromAFreeDrawnFeature()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(20));
			Analytical analytical = Attach(chart);
			GannFan fan = new GannFan(chart.Data.X[0, 3], chart.Data.X[0, 8]);
			TrendLine free = new TrendLine(100, 120, chart.Data.X[0, 3], chart.Data.X[0, 8]);
			TrendLine low = new TrendLine(chart.Data.X[0, 3], chart.Data.X[0, 8]) { DrawSeries = DrawSeries.LowPrice };
			analytical.Drawings.Add(fan);
			analytical.Drawings.Add(free);
			analytical.Drawings.Add(low);
			// DrawSeries changed after adding still takes effect: the fan's anchors read series 3,
			// the highs. The free line keeps its given prices as CustomPrice, and the low line
			// reads series 0.
			fan.DrawSeries = DrawSeries.HighPrice;
			Paint(chart).Dispose();

			Assert.Equal(chart.Data.Y[3, 3], fan.StartPrice);
			Assert.Equal(chart.Data.Y[3, 8], fan.EndPrice);
			Assert.Equal(DrawSeries.CustomPrice, free.DrawSeries);
			Assert.Equal(100, free.StartPrice);
			Assert.Equal(120, free.EndPrice);
			Assert.Equal(chart.Data.Y[0, 3], low.StartPrice);
		}

		// X is a date matched to the first bar on or after it, or, without dates, a bar index; past the data: the last bar.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AnchorsOutsideTheDataStopAtTheLastBar(bool dates)
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(20));
			double start = 5, end = 500;
			if (dates)
			{
				// Half a day after bar 4's date matches bar 5. Thirty days after the last date is
				// past the data and stops at bar 19.
				start = chart.Data.X[0, 4] + 0.5;
				end = chart.Data.X[0, 19] + 30;
			}
			else
			{
				((DataArray)chart.Data.X).Clear();
				chart.Data.CommitChanges();
			}
			Analytical analytical = Attach(chart);
			GannFan fan = new GannFan(start, end);
			analytical.Drawings.Add(fan);
			Paint(chart).Dispose();

			Assert.Equal(Close(chart, 5), fan.StartPrice);
			Assert.Equal(Close(chart, 19), fan.EndPrice);
			// The end point is at axis value 20, bar 19 plus 1.
			Assert.Equal(chart.AxisX.ValueToPixel(20), fan.endPoint.X);
		}

		[Fact]
		public void FibonacciRetracementAndArcsSitAtTheFibonacciRatios()
		{
			Chart chart = ChartFixture.Create(Wave(40));
			Analytical analytical = Attach(chart);
			double s = Close(chart, 8), e = Close(chart, 20);
			Recorder retracement = Record(analytical, new FibonacciRetracement(chart.Data.X[0, 8], chart.Data.X[0, 20]));

			// Levels lie at e + r (s - e), so ratio 0 is the end close and 1 the start close; six
			// flat lines, each within a pixel.
			double[] ratios = { 0, 0.236, 0.382, 0.5, 0.618, 1 };
			Assert.Equal(ratios.Length, retracement.Horizontal.Count());
			foreach (double r in ratios)
				Assert.Contains(retracement.Horizontal, y => Near(y, analytical.PriceAxis.ValueToPixel(e + r * (s - e)), 1));

			analytical.Drawings.Clear();
			FibonacciArcs feature = new FibonacciArcs(chart.Data.X[0, 8], chart.Data.X[0, 20]);
			Recorder arcs = Record(analytical, feature);
			// The arcs are centred on the end point. Each width is the diameter 2 × ratio × the
			// anchor distance in pixels, within 3 pixels.
			Point start = feature.startPoint, end = feature.endPoint;
			double length = Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2));
			double[] arcRatios = { 0.382, 0.5, 0.618 };
			Assert.Equal(arcRatios.Length, arcs.Ellipses.Count);
			for (int i = 0; i < arcRatios.Length; i++)
			{
				Assert.True(Near(arcs.Ellipses[i].Width, (int)(2 * arcRatios[i] * length), 3));
				Assert.Equal(end, new Point(arcs.Ellipses[i].X + arcs.Ellipses[i].Width / 2, arcs.Ellipses[i].Y + arcs.Ellipses[i].Height / 2));
			}
		}

		// High and low of the closes between the anchors, and the close at the end anchor.
		[Theory]
		[InlineData(typeof(MidpointTironeLevels))]
		[InlineData(typeof(MeanTironeLevels))]
		[InlineData(typeof(QuadrantLines))]
		public void TironeAndQuadrantLevelsFollowTheRangeBetweenTheAnchors(Type type)
		{
			Chart chart = ChartFixture.Create(Wave(40));
			Analytical analytical = Attach(chart);
			// Closes of bars 4 to 20 inclusive, 17 values. The mean level also uses the close at
			// the end anchor, bar 20.
			double[] closes = Enumerable.Range(4, 17).Select(p => Close(chart, p)).ToArray();
			double high = closes.Max(), low = closes.Min(), mean = (high + low + Close(chart, 20)) / 3;
			double[] levels;
			if (type == typeof(MidpointTironeLevels))
				levels = new[] { high - (high - low) / 3, (high + low) / 2, low + (high - low) / 3 };
			else if (type == typeof(MeanTironeLevels))
				levels = new[] { mean + (high - low), 2 * mean - low, mean, 2 * mean - high, mean - (high - low) };
			else
				levels = new[] { high, low + 0.75 * (high - low), (high + low) / 2, low + 0.25 * (high - low), low };
			Recorder recorder = Record(analytical, (DrawingFeature)Activator.CreateInstance(type, chart.Data.X[0, 4], chart.Data.X[0, 20]));

			Assert.Equal(levels.Length, recorder.Horizontal.Count());
			foreach (double level in levels)
				Assert.Contains(recorder.Horizontal, y => Near(y, analytical.PriceAxis.ValueToPixel(level), 2));
		}

		// More bars than the pane is wide in pixels: the zones still reach the end anchor, each on its bar.
		[Fact]
		public void FibonacciTimeZonesStandOnTheBarsOfTheFibonacciSteps()
		{
			// 1200 bars on an 800-pixel-wide chart: several bars share a pixel, yet each zone must
			// land on its own bar's pixel.
			Chart chart = ChartFixture.Create(ChartFixture.Rising(1200));
			Analytical analytical = Attach(chart);
			Recorder recorder = Record(analytical, new FibonacciTimeZones(chart.Data.X[0, 1000], chart.Data.X[0, 1060]));

			// Offsets 0, 1, 3, 6, 11, 19, 32, 53 grow by 1, 2, 3, 5, 8, 13, 21. The next step, 34,
			// would reach 87, past the end anchor at 60.
			int[] bars = { 1000, 1001, 1003, 1006, 1011, 1019, 1032, 1053 };
			Assert.Equal(bars.Select(b => chart.AxisX.ValueToPixel(b + 1)), recorder.Lines.Select(l => l[0]));
		}

		[Fact]
		public void HitTestFindsAVisibleLineOnlyUnderTheMouse()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(40));
			Analytical analytical = Attach(chart);
			TrendLine line = new TrendLine(chart.Data.X[0, 5], chart.Data.X[0, 30]);
			analytical.Drawings.Add(line);
			Paint(chart).Dispose();
			// Midpoint of the painted line in pixels. A point 2 pixels off still hits, 10 pixels
			// off does not, and a hidden line is never hit.
			Point middle = new Point((line.startPoint.X + line.endPoint.X) / 2, (line.startPoint.Y + line.endPoint.Y) / 2);

			Assert.Same(line, analytical.Drawings.FindHit(middle));
			Assert.Same(line, analytical.Drawings.FindHit(new Point(middle.X, middle.Y + 2)));
			Assert.Null(analytical.Drawings.FindHit(new Point(middle.X, middle.Y + 10)));
			line.Visible = false;
			Assert.Null(analytical.Drawings.FindHit(middle));
		}

		[Fact]
		public void ContextMenuOfADrawingEditsHidesAndRemovesIt()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(40));
			Analytical analytical = Attach(chart);
			FinancialCommandBinder commands = analytical.ParentChart.CommandHandler;
			QuadrantLines lines = new QuadrantLines(chart.Data.X[0, 5], chart.Data.X[0, 30]);
			analytical.Drawings.Add(lines);
			Paint(chart).Dispose();
			IUIObject menu;
			((IGalleryTypeHitTest)analytical).HitTest(0, null, lines.startPoint.X + 20, lines.startPoint.Y, out menu);
			Action<int, int> choose = (id, index) =>
			{
				bool handled = false;
				// Each time, the menu must offer the DrawingFeatureUI command menu before the
				// command is handled.
				Assert.Equal(chart.Commands.GetCommandIndexFromID(commands.ToCommandId(FinCommandID.DrawingFeatureUI)), menu.GetCommandMenu());
				menu.OnCommandEvent(chart.Commands, new CommandsEventArgs(id, index), ref handled);
			};

			choose(commands.ToCommandId(FinCommandID.DrawingFeatureLineWidth5), 0);
			choose(commands.ToCommandId(FinCommandID.DrawingFeatureLineStyleDot), 0);
			// PaletteColors with index 2 sets the line to the chart's third palette colour.
			choose((int)CommandId.PaletteColors, 2);
			Assert.Equal(5, lines.Line.Width);
			Assert.Equal(System.Drawing.Drawing2D.DashStyle.Dot, lines.Line.Style);
			Assert.Equal(((IContainerX)chart).GetPaletteColors()[2], lines.Line.Color);

			choose(commands.ToCommandId(FinCommandID.DrawingFeatureHide), 0);
			Assert.False(lines.Visible);
			choose(commands.ToCommandId(FinCommandID.DrawingFeatureRemove), 0);
			Assert.Empty(analytical.Drawings);
		}

		[Fact]
		public void DrawingCommandThenADragDrawsTheFeatureAndRemoveAllTakesItAway()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(40));
			Analytical analytical = Attach(chart);
			Financial financial = analytical.ParentChart;
			Paint(chart).Dispose();
			Command trendLines = chart.Commands[financial.CommandHandler.ToCommandId(FinCommandID.TrendLine)];
			// Pixels of bars 30 and 10 (axis values 31 and 11) and of prices 45 and 25.
			int x30 = chart.AxisX.ValueToPixel(31), x10 = chart.AxisX.ValueToPixel(11);
			int y30 = analytical.PriceAxis.ValueToPixel(45), y10 = analytical.PriceAxis.ValueToPixel(25);

			ChartFixture.Command(financial, FinCommandID.TrendLine);
			// Arming a drawing type switches interaction to Secondary until the drag ends.
			Assert.Equal(SeriesKind.Secondary, financial.InteractionKind);
			// Dragged right to left: the anchors are swapped so that the line starts on the left.
			ChartFixture.Mouse(chart, "OnMouseDown", MouseButtons.Left, x30, y30);
			ChartFixture.Mouse(chart, "OnMouseMove", MouseButtons.Left, x10, y10);
			ChartFixture.Mouse(chart, "OnMouseUp", MouseButtons.Left, x10, y10);

			TrendLine line = Assert.IsType<TrendLine>(Assert.Single(analytical.Drawings));
			Assert.Equal(chart.Data.X[0, 10], line.StartX);
			Assert.Equal(chart.Data.X[0, 30], line.EndX);
			// The prices are compared to whole numbers, since they come back from pixel positions.
			Assert.Equal(25, line.StartPrice, 0);
			Assert.Equal(45, line.EndPrice, 0);
			// Once drawn, interaction returns to Primary, and TrendLine gains two subcommands,
			// which RemoveAllTrendLine takes away with the line.
			Assert.Equal(SeriesKind.Primary, financial.InteractionKind);
			Assert.Equal(2, trendLines.SubCommands.Count);

			ChartFixture.Command(financial, FinCommandID.RemoveAllTrendLine);
			Assert.Empty(analytical.Drawings);
			Assert.Empty(trendLines.SubCommands);
		}
	}
}
