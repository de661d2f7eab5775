using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// Specifies the series to use for calculating a simple moving average using 10 periods.
	/// </summary>
	[Study("sma10", AnalyticalStudy.SimpleMovingAverage10)]
	public class SimpleMovingAverage10 : SimpleMovingAverage
	{
		internal const int TenPeriodCount = 10;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.WinForms.Financial.SimpleMovingAverage10"></see> class with its default settings.
		///</summary>
		public SimpleMovingAverage10()
		{
			// Overrides the 30 set by the base constructor, which runs first.
			this.PeriodCount=TenPeriodCount;
		}


		/// <summary>
		/// Must match the constructor value so a 10-period study is not persisted as changed.
		/// </summary>
		internal override int DefaultPeriods
		{
			get
			{
				return TenPeriodCount;
			}
		}
	}
}
