/*
 * Holds the ordered table of study types and looks up a type's position in it, and the
 * StudyAttribute on a study class or instance. The first EndPricesStudy entries of Types are the
 * price studies and the rest are the technical ones, so callers can split the table at that index.
 */
using System;

namespace DravoTec.WinForms.Financial.Internal
{
	internal static class StudiesList
	{
		// price studies first, then the technical ones; SimpleMovingAverage and StaticStudy may be added many times and are not listed
		internal static readonly Type[] Types = new Type[]
		{
			typeof(SimpleMovingAverage10),
			typeof(SimpleMovingAverage50),
			typeof(SimpleMovingAverage200),
			typeof(ExponentialMovingAverage),
			typeof(TriangularMovingAverage),
			typeof(WeightedMovingAverage),
			typeof(BollingerBands),
			typeof(Envelopes),
			typeof(MedianPrice),
			typeof(TypicalPrice),
			typeof(WeightedClose),

			typeof(Volume),
			typeof(MassIndex),
			typeof(PriceAndVolumeTrend),
			typeof(VolumeOscillator),
			typeof(VolatilityChaikins),
			typeof(OnBalanceVolume),
			typeof(NegativeVolumeIndex),
			typeof(PositiveVolumeIndex),
			typeof(EaseOfMovement),
			typeof(WilliamsR),
			typeof(AverageTrueRange),
			typeof(CommodityChannelIndex),
			typeof(Stochastics),
			typeof(AccumulationDistribution),
			typeof(ChaikinOscillator),
			typeof(MoneyFlowIndex),
			typeof(StandardDeviation),
			typeof(RateOfChange),
			typeof(PercentualRateOfChange),
			typeof(Performance),
			typeof(Momentum),
			typeof(DetrendedPriceOscillator),
			typeof(RelativeStrengthIndex),
			typeof(VerticalHorizontalFilter),
			typeof(TRIX),
			typeof(MACD)
		};

		/// <summary>
		/// Index of Volume, the first technical study; indexes 0 to 10 hold the eleven price
		/// studies, so this value must move with any entry added or removed above it.
		/// </summary>
		internal const int EndPricesStudy = 11;

		/// <summary>
		/// Gives -1 for a type not in Types, such as any type the leading comment says is not
		/// listed.
		/// </summary>
		internal static int StudyIndex(Type type)
		{
			return Array.IndexOf(Types, type);
		}

		internal static StudyAttribute GetStudyAttribute(Type type)
		{
			// With inherit set, a subclass without its own StudyAttribute gets its base class's
			// attribute; the result is null where neither carries one.
			return (StudyAttribute)Attribute.GetCustomAttribute(type, typeof(StudyAttribute), true);
		}

		internal static StudyAttribute GetStudyAttribute(Study study)
		{
			return GetStudyAttribute(study.GetType());
		}
	}
}
