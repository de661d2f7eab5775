/*
 * Lets a component state which price and volume series it needs, as combinable flags.
 */
using System;

namespace DravoTec.WinForms.Financial.Internal
{
	[Flags]
	public enum GoodSourceDataFlags
	{
		None	= 0,
		Low		= 1,
		High	= 2,
		Close	= 4,
		Open	= 8,
		Volume	= 16,

		/// <summary>
		/// Combines Low, High, Close and Open (1+2+4+8 = 15); All adds Volume's 16 for 31.
		/// </summary>
		AllNoVol= 15,
		All		= 31
	}

	public interface IDataSeriesRequirements
	{
		GoodSourceDataFlags RequiredDataSeries { get; }
	}
}
