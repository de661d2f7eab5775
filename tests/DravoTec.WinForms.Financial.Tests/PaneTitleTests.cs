/*
 * Tests the price title the extension shows above the price pane, and zooming by dragging over the
 * pane. Create lays out an 800 by 600 chart so Mouse can turn a bar index into a pixel through the
 * axes. A click, or OnDragPositionChanged, chooses a bar; Title then reads the private
 * titlePainter collection by reflection and resolves each cell's text provider, giving the texts
 * and colours as painted. The mask tests set PriceTitleMask before choosing a bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class PaneTitleTests
	{
		// Rising(20) on a laid-out chart: bar p has low 9 + p, open 10 + p, close 11 + p, high 12 + p.
		static Financial Create(double[][] rows = null)
		{
			Chart chart = ChartFixture.Create(rows ?? ChartFixture.Rising(20));
			chart.Size = new Size(800, 600);
			Financial financial = ChartFixture.Attach(chart);
			// Layout must run before any pixel conversion, or ValueToPixel and the pane rectangle
			// would not match the shown chart.
			chart.UpdateLayout();
			return financial;
		}

		static void Mouse(Chart chart, string method, int bar)
		{
			// Bar p sits at x value p + 1; the point is 50 pixels below the top of the main pane.
			ChartFixture.Mouse(chart, method, MouseButtons.Left, chart.AxisX.ValueToPixel(bar + 1), chart.MainPane.BoundingRectangle.Top + 50);
		}

		// The price title as shown: fixed texts, resolved values ("^" for the change marker), and the value colours.
		static List<string> Title(Analytical analytical, List<Color> colors = null)
		{
			List<string> texts = new List<string>();
			IEnumerable<TextAdornment> cells = ((AdornmentCollection)typeof(Analytical).GetField("titlePainter", BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(analytical)).Cast<TextAdornment>();
			foreach (TextAdornment cell in cells)
			{
				string text = cell.Key;
				// A cell with a painter draws the change marker, so it reads as "^"; cells left
				// empty are dropped.
				if (cell.HasPainter)
					text = "^";
				else if (cell.HasTextProvider)
				{
					Color color;
					FontStyle style;
					cell.TextProvider(cell.Key, out text, out color, out style);
					if (colors != null)
						colors.Add(color);
				}
				if (text.Length > 0)
					texts.Add(text);
			}
			return texts;
		}

		[Fact]
		public void ClickOnABarShowsItsPricesAboveThePricePane()
		{
			Financial financial = Create();
			financial.ValuePrefix = "$";
			financial.Chart.AxisY.LabelsFormat.Decimals = 2;
			List<Color> colors = new List<Color>();

			Mouse(financial.Chart, "OnMouseDown", 4);

			// Bar 4: low 13, open 14, close 15, high 16; the change from the prior close 14 is 1,
			// and 1 / 14 is 7.14%.
			string date = new DateTime(2026, 1, 9).ToShortDateString() + " ";
			Assert.Equal(new[] { date, "Low =", "$13.00", "Open =", "$14.00", "Close =", "$15.00", "Change =", "$1.00", "(7.14%)", "High =", "$16.00" },
				Title(financial.Gallery.Analytical, colors));
			// The third colour from the end belongs to the change value, green for a rise.
			Assert.Equal(Color.Green, colors[colors.Count - 3]);
		}

		[Theory]
		[InlineData("%T", PriceDisplay.CandleStick, "{date}")]
		[InlineData("%Ol%C%Hl%L", PriceDisplay.CandleStick, "Open =|14|15|High =|16|13")]
		[InlineData("%Ol%Cl", PriceDisplay.Close, "Close =|15")]
		[InlineData("%D", PriceDisplay.CandleStick, "^|1")]
		[InlineData("%DP", PriceDisplay.CandleStick, "1|(7%)")]
		[InlineData("100%% %Q%", PriceDisplay.CandleStick, "100% |Q%")]
		public void MaskCodesBuildTheTitle(string mask, PriceDisplay display, string expected)
		{
			Financial financial = Create();
			Analytical analytical = financial.Gallery.Analytical;
			analytical.PriceDisplay = display;
			analytical.PriceTitleMask = mask;

			analytical.OnDragPositionChanged(4);

			Assert.Equal(expected.Replace("{date}", new DateTime(2026, 1, 9).ToShortDateString() + " "), string.Join("|", Title(analytical)));
		}

		// The first bar has no change; a falling bar's change is red and unsigned.
		[Theory]
		[InlineData(0, "n/a")]
		[InlineData(4, "1|(7%)")]
		public void ChangeOfTheFirstAndOfAFallingBar(int bar, string expected)
		{
			double[][] rows = ChartFixture.Rising(20);
			// Bar 4 now closes at 13, one below the prior close of 14, so the change shows as 1
			// and (7%).
			rows[4][2] = 13;
			Analytical analytical = Create(rows).Gallery.Analytical;
			analytical.PriceTitleMask = "%Dp";
			List<Color> colors = new List<Color>();

			analytical.OnDragPositionChanged(bar);

			Assert.Equal(expected, string.Join("|", Title(analytical, colors)));
			// Bar 0 has no earlier close, so its change is "n/a" with no colour.
			Assert.Equal(bar == 0 ? Color.Empty : Color.Red, colors[0]);
		}

		// A zoom dragged from bar 12 back to bar 5 shows bars 5..12, the price axis from their lowest low (or close) to their highest high.
		[Theory]
		[InlineData(PriceDisplay.CandleStick, 14, 24)]
		[InlineData(PriceDisplay.Close, 16, 23)]
		public void ZoomDragShowsTheDraggedBarsAndTheCommandUnzooms(PriceDisplay display, double low, double high)
		{
			Financial financial = Create();
			Chart chart = financial.Chart;
			financial.Gallery.Analytical.PriceDisplay = display;
			// The id is resolved up front so the command's Checked state can be read after the
			// drag.
			int zoom = financial.CommandHandler.ToCommandId(FinCommandID.ZoomIn);

			ChartFixture.Command(financial, FinCommandID.ZoomIn);
			Mouse(chart, "OnMouseDown", 12);
			Mouse(chart, "OnMouseMove", 5);
			Mouse(chart, "OnMouseUp", 5);

			double from, to;
			chart.AxisX.GetScrollView(out from, out to);
			// Bars 5 to 12 sit at x 6 to 13. Candles span lows 14 to highs 24; closes span 16 to
			// 23.
			Assert.Equal(new[] { 6d, 13d }, new[] { from, to });
			chart.AxisY.GetScrollView(out from, out to);
			Assert.Equal(new[] { low, high }, new[] { from, to });
			Assert.True(chart.Commands[zoom].Checked);

			// Running ZoomIn again unzooms, returning the price view to the axis's full range.
			ChartFixture.Command(financial, FinCommandID.ZoomIn);
			chart.AxisY.GetScrollView(out from, out to);
			Assert.Equal(new[] { chart.AxisY.Min, chart.AxisY.Max }, new[] { from, to });
			Assert.False(financial.IsZoomed);
		}
	}
}
