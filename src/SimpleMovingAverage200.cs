using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Specifies the series to use for calculating a simple moving average using 200 periods.
	/// </summary>
	[Study("sma200", AnalyticalStudy.SimpleMovingAverage200)]
	public class SimpleMovingAverage200 : SimpleMovingAverage
	{
		internal const int TwoHundredPeriodCount = 200;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.SimpleMovingAverage200"></see> class with its default settings.
		///</summary>
		public SimpleMovingAverage200()
		{
			// Overrides the 30 set by the base constructor, which runs first.
			this.PeriodCount=TwoHundredPeriodCount;
		}

		/// <summary>
		/// Must match the constructor value so a 200-period study is not persisted as changed.
		/// </summary>
		internal override int DefaultPeriods
		{
			get
			{
				return TwoHundredPeriodCount;
			}
		}
	}
}
