/*
 * Distinguishes an intraday view covering a single day from one that spans multiple days.
 */
namespace DravoTec.WinForms.Financial
{
	public enum IntraDayType
	{
		SingleDay,
		MultipleDay
	}
}
