/*
 * Checks what attaching a Financial to a chart does. Its Analytical gallery becomes the chart's
 * gallery attributes and one of its extensions, and setting Chart to null takes both away again.
 * The price display, whether defaulted from the series count or set by hand, chooses the gallery
 * and visibility of the bound price series.
 */
using System.Linq;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Financial.Tests
{
	public class AttachTests
	{
		[Fact]
		public void AttachRegistersGalleriesAndActivatesAnalytical()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(30));
			Financial financial = ChartFixture.Attach(chart);

			Assert.Equal(Galleries.Gallery.Analytical, financial.Gallery.Current);
			Assert.Same(financial.Gallery.Analytical, chart.GalleryAttributes);
			Assert.Contains(financial.Gallery.Analytical, chart.Extensions.Cast<object>());
			Assert.Equal(PriceDisplay.CandleStick, financial.Gallery.Analytical.PriceDisplay);

			// Detaching must clear the gallery attributes and leave neither the gallery nor the
			// Financial itself among the extensions.
			financial.Chart = null;
			Assert.Null(chart.GalleryAttributes);
			Assert.DoesNotContain(chart.Extensions.Cast<object>(), e => e is FinancialGallery || e is Financial);
		}

		/// <summary>
		/// Create copies only the first seriesCount columns of each Rising row, so fewer series
		/// leave fewer prices to show and a simpler default display.
		/// </summary>
		[Theory]
		[InlineData(1, PriceDisplay.Close)]
		[InlineData(3, PriceDisplay.HighLowClose)]
		[InlineData(5, PriceDisplay.CandleStick)]
		public void DefaultPriceDisplayFollowsSeriesCount(int seriesCount, PriceDisplay expected)
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(20), seriesCount);
			Financial financial = ChartFixture.Attach(chart);

			Assert.Equal(expected, financial.Gallery.Analytical.PriceDisplay);
		}

		[Fact]
		public void PriceDisplayChoosesTheGalleryOfThePriceSeries()
		{
			Chart chart = ChartFixture.Create(ChartFixture.Rising(20));
			Analytical analytical = ChartFixture.Attach(chart).Gallery.Analytical;
			// The indices are read from the study series rather than assumed, so the asserts
			// follow whatever the bindings chose.
			int close = analytical.ClosePriceStudySeries.Attributes.SeriesIndex;
			int open = analytical.OpenPriceStudySeries.Attributes.SeriesIndex;

			analytical.PriceDisplay = PriceDisplay.Close;
			Assert.Equal(Gallery.Lines, chart.Series[close].Gallery);
			// Close alone draws the close as lines and hides the open series; OpenHighLowClose
			// below needs the open and makes it visible again.
			Assert.False(chart.Series[open].Visible);

			analytical.PriceDisplay = PriceDisplay.HighLowClose;
			Assert.Equal(Gallery.HighLow, chart.Series[close].Gallery);

			analytical.PriceDisplay = PriceDisplay.OpenHighLowClose;
			Assert.Equal(Gallery.OpenHighLowClose, chart.Series[close].Gallery);
			Assert.True(chart.Series[open].Visible);

			analytical.PriceDisplay = PriceDisplay.CandleStick;
			Assert.Equal(Gallery.Candlestick, chart.Series[close].Gallery);
		}
	}
}
