using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Specifies the series to use for calculating a simple moving average using 50 periods.
	/// </summary>
	[Study("sma50", AnalyticalStudy.SimpleMovingAverage50)]
	public class SimpleMovingAverage50 : SimpleMovingAverage
	{
		internal const int FiftyPeriodCount = 50;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.SimpleMovingAverage50"></see> class with its default settings.
		///</summary>
		public SimpleMovingAverage50()
		{
			// Overrides the 30 set by the base constructor, which runs first.
			this.PeriodCount=FiftyPeriodCount;
		}

		/// <summary>
		/// Must match the constructor value so a 50-period study is not persisted as changed.
		/// </summary>
		internal override int DefaultPeriods
		{
			get
			{
				return FiftyPeriodCount;
			}
		}
	}
}
