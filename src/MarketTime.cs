/*
 * Names half-hour market times from 7 AM to 7 PM, with Custom as zero.
 */
namespace DravoTec.WinForms.Financial
{
	public enum MarketTime
	{
		Custom				= 0,
		SevenAM				= 14,
		/// <summary>
		/// Members count up by one from SevenAM's 14, so each value is the number of half hours
		/// since midnight: NineThirtyAM is 19 and SevenPM is 38.
		/// </summary>
		SevenThirtyAM,
		EightAM,
		EightThirtyAM,
		NineAM,
		NineThirtyAM,
		TenAM,
		TenThirtyAM,
		ElevenAM,
		ElevenThirtyAM,
		TwelvePM,
		TwelveThirtyPM,
		OnePM,
		OneThirtyPM,
		TwoPM,
		TwoThirtyPM,
		ThreePM,
		ThreeThirtyPM,
		FourPM,
		FourThirtyPM,
		FivePM,
		FiveThirtyPM,
		SixPM,
		SixThirtyPM,
		SevenPM	
	}
}
