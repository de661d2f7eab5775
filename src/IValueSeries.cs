namespace DravoTec.WinForms.Financial
{
	internal struct Bounds2
	{
		public double X1;

		public double Y1;

		public double X2;

		public double Y2;
	}

	[System.Reflection.DefaultMember("Item")]
	internal interface IValueSeries
	{
		 double GetValue(int index);
	}

	internal delegate bool TryGetValueHandler(int index, IValueSeries series, out double value, object[] args);
}
