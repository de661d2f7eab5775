using DravoTec.WinForms;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Base class for simple moving averages that are scrolled to follow the chart.
	/// </summary>
	public abstract class DynamicSeriesSMA : SimpleMovingAverage
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DynamicSeriesSMA():base()
		{
		}

		/// <summary>
		/// Constructor with sma periods.
		/// </summary>
		/// <param name="periods">The number of periods to include in the average.</param>
		public DynamicSeriesSMA(int periods):base(periods)
		{
		}

		internal override bool IsOverlay()
		{
			return true;
		}

		internal override int MapIndex(int index)
		{
			// Every index maps to the first series' position, so the average follows that series
			// as the chart scrolls.
			return this.Series[0].SeriesIndex;
		}

		internal override bool UsesSeriesCollection()
		{
			return true;
		}

		internal override bool IsSeriesVisible(int index)
		{
			// Series 0 is the source data and stays hidden; only the computed series are drawn.
			return index != 0;
		}

	}
}
