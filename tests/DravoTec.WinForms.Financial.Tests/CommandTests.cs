/*
 * Checks the commands Financial merges into the chart and its toolbar, raised as a toolbar click
 * would through ChartFixture.Command. FinCommandID values map to chart ids and back, and detaching
 * removes the commands and restores the toolbar. The tests cover toggling studies, enabling
 * commands from the bound series and current gallery, picking price displays, arming a drawing
 * type for a mouse drag, and the legend and zoom toggles.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class CommandTests
	{
		static Command Get(Financial financial, FinCommandID id)
		{
			// Commands are looked up by the merged chart id, never by the FinCommandID value
			// itself.
			return financial.Chart.Commands[financial.CommandHandler.ToCommandId(id)];
		}

		[Fact]
		public void StudyCommandAddsThenTogglesTheStudy()
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(40)));

			// The first click adds a visible, checked MACD study. The second finds the same single
			// instance and only hides it and unchecks the command.
			ChartFixture.Command(financial, FinCommandID.MACD);
			Study macd = financial.Gallery.Analytical.Studies.Cast<Study>().Single(s => s is MACD);
			Assert.True(macd.Visible);
			Assert.True(Get(financial, FinCommandID.MACD).Checked);

			ChartFixture.Command(financial, FinCommandID.MACD);
			Assert.Same(macd, financial.Gallery.Analytical.Studies.Cast<Study>().Single(s => s is MACD));
			Assert.False(macd.Visible);
			Assert.False(Get(financial, FinCommandID.MACD).Checked);
		}

		[Fact]
		public void IdsMapBothWaysAndDetachRestoresTheToolBar()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(20));
			// The toolbar ids before attaching, to compare with those left after detaching.
			int[] before = ((IToolBar)chart.ToolBar).Items.Cast<ToolBarItem>().Select(i => i.CommandId).ToArray();
			Financial financial = ChartFixture.Attach(chart);
			FinancialCommandBinder binder = financial.CommandHandler;

			int legend = binder.ToCommandId(FinCommandID.Legend);
			Assert.Equal(FinCommandID.Legend, binder.ToFinCommandId(legend));
			Assert.Equal("Legend", chart.Commands[legend].Text);
			Assert.Equal(binder.ToCommandId(FinCommandID.FirstCommand) + 53, binder.ToCommandId(FinCommandID.ZoomIn));
			Assert.Contains(binder.ToCommandId(FinCommandID.Studies), ((IToolBar)chart.ToolBar).Items.Cast<ToolBarItem>().Select(i => i.CommandId));

			// Detaching removes the merged command, so the lookup gives null, and leaves the
			// toolbar ids as they were, in the same order.
			financial.Chart = null;
			Assert.Null(chart.Commands[legend]);
			Assert.Equal(before, ((IToolBar)chart.ToolBar).Items.Cast<ToolBarItem>().Select(i => i.CommandId));
		}

		// Volume studies need a volume series; the price displays need their price series; off Analytical all is disabled.
		[Theory]
		[InlineData(1, false)]
		[InlineData(5, true)]
		public void CommandsAreEnabledByTheBoundSeries(int seriesCount, bool full)
		{
			// One series binds no volume and no open, so Volume and CandleStick are disabled,
			// while RelativeStrengthIndex and Studies stay enabled in both cases.
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(30), seriesCount));

			Assert.Equal(full, Get(financial, FinCommandID.Volume).Enabled);
			Assert.Equal(full, Get(financial, FinCommandID.CandleStick).Enabled);
			Assert.True(Get(financial, FinCommandID.RelativeStrengthIndex).Enabled);
			Assert.True(Get(financial, FinCommandID.Studies).Enabled);

			// Off the Analytical gallery the study and drawing commands are disabled; switching
			// back enables them again.
			financial.Gallery.Current = Galleries.Gallery.Renko;
			Assert.False(Get(financial, FinCommandID.Studies).Enabled);
			Assert.False(Get(financial, FinCommandID.DrawingFeatures).Enabled);
			financial.Gallery.Current = Galleries.Gallery.Analytical;
			Assert.True(Get(financial, FinCommandID.Studies).Enabled);
		}

		[Fact]
		public void ShowPricesAsPicksThePriceDisplay()
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(20)));
			Analytical analytical = financial.Gallery.Analytical;

			// ShowPricesAs takes the merged id of the chosen display as its sub id. Only the
			// chosen display is checked afterwards.
			ChartFixture.Command(financial, FinCommandID.ShowPricesAs, financial.CommandHandler.ToCommandId(FinCommandID.HiLowClose));
			Assert.Equal(PriceDisplay.HighLowClose, analytical.PriceDisplay);
			Assert.True(Get(financial, FinCommandID.HiLowClose).Checked);
			Assert.False(Get(financial, FinCommandID.CandleStick).Checked);

			// The Line command picks the Close display directly and moves the check from
			// HiLowClose to Line.
			ChartFixture.Command(financial, FinCommandID.Line);
			Assert.Equal(PriceDisplay.Close, analytical.PriceDisplay);
			Assert.True(Get(financial, FinCommandID.Line).Checked);
			Assert.False(Get(financial, FinCommandID.HiLowClose).Checked);
		}

		// A drawing type arms with one click; its first drawing gives it Add / Remove all, and Remove all takes both away.
		[Fact]
		public void DrawingTypeArmsAndRemoveAllClearsIt()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(30));
			chart.Size = new Size(800, 600);
			Financial financial = ChartFixture.Attach(chart);
			Analytical analytical = financial.Gallery.Analytical;
			// A FibonacciArcs added by code does not give TrendLine any subcommands, and
			// RemoveAllTrendLine must leave it in place.
			analytical.Drawings.Add(new FibonacciArcs(10, 20));
			// Lays the chart out so MainPane has real bounds to place the mouse coordinates in.
			chart.UpdateLayout();
			Rectangle plot = chart.MainPane.BoundingRectangle;
			Assert.Empty(Get(financial, FinCommandID.TrendLine).SubCommands);

			ChartFixture.Command(financial, FinCommandID.TrendLine);
			// A drag from near the plot's lower left to the upper right, after arming TrendLine,
			// draws one trend line.
			ChartFixture.Mouse(chart, "OnMouseDown", MouseButtons.Left, plot.Left + 20, plot.Bottom - 20);
			ChartFixture.Mouse(chart, "OnMouseMove", MouseButtons.Left, plot.Left + 200, plot.Top + 50);
			ChartFixture.Mouse(chart, "OnMouseUp", MouseButtons.Left, plot.Left + 200, plot.Top + 50);
			Assert.Single(analytical.Drawings.Cast<DrawingFeature>().OfType<TrendLine>());
			Assert.NotEmpty(Get(financial, FinCommandID.TrendLine).SubCommands);

			ChartFixture.Command(financial, FinCommandID.RemoveAllTrendLine);
			Assert.IsType<FibonacciArcs>(analytical.Drawings.Cast<DrawingFeature>().Single());
			Assert.Empty(Get(financial, FinCommandID.TrendLine).SubCommands);
		}

		[Fact]
		public void LegendAndZoomToggle()
		{
			Financial financial = ChartFixture.Attach(ChartFixture.Create(ChartFixture.Rising(20)));

			ChartFixture.Command(financial, FinCommandID.Legend);
			// Legend toggles the analytical category bar and the command's check together.
			Assert.True(financial.Gallery.Analytical.IsAnalyticalCategoryBarVisible);
			Assert.True(Get(financial, FinCommandID.Legend).Checked);
			ChartFixture.Command(financial, FinCommandID.Legend);
			Assert.False(Get(financial, FinCommandID.Legend).Checked);

			// ZoomIn switches interaction to Tertiary, and a second click returns it to Primary.
			ChartFixture.Command(financial, FinCommandID.ZoomIn);
			Assert.Equal(SeriesKind.Tertiary, financial.InteractionKind);
			ChartFixture.Command(financial, FinCommandID.ZoomIn);
			Assert.Equal(SeriesKind.Primary, financial.InteractionKind);
		}
	}
}
