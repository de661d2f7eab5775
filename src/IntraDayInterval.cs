/*
 * Lists intraday intervals from two hours down to five minutes, numbered 0 to 7 with the longest
 * first.
 */
namespace DravoTec.WinForms.Financial
{
	public enum IntraDayInterval
	{
		TwoHour = 0,
		OneHour = 1,
		Min45	= 2,
		Min30	= 3,
		Min20	= 4,
		Min15	= 5,
		Min10	= 6,
		Min5	= 7
	}
}
