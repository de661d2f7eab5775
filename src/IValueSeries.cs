/*
 * Holds a price and date-time range as doubles in Bounds2, and defines an indexed value series
 * with a delegate that tries to read a value at an index.
 */
namespace DravoTec.WinForms.Financial
{
	internal struct Bounds2
	{
		public double StartPrice;

		public double EndPrice;

		public double StartDateTime;

		public double EndDateTime;
	}

	[System.Reflection.DefaultMember("Item")]
	internal interface IValueSeries
	{
		 double GetValue(int index);
	}

	internal delegate bool TryGetValueHandler(int index, IValueSeries series, out double value, object[] args);
}
