/*
 * Lists how prices are shown: not at all, close only, HLC or OHLC bars, or candlesticks.
 */
namespace DravoTec.WinForms.Financial
{
	public enum PriceDisplay
	{
		None,
		Close,
		HighLowClose,
		OpenHighLowClose,
		CandleStick
	}
}
