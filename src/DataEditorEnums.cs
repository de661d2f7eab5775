/*
 * Declares the enumerations for analytical drawings, analytical studies, time compressions and
 * price fields used by the financial chart code. Only their numeric values are fixed here; no
 * behaviour is attached.
 */
namespace DravoTec.WinForms.Financial
{
    public enum AnalyticalDrawing
    {
        /// <summary>
        /// Unknown is -1, so GannFan takes 0 and the rest count up from there.
        /// </summary>
        Unknown = -1,

        GannFan,
        FibonacciArcs,
        FibonacciFan,
        FibonacciRetracement,
        FibonacciTimeZones,
        MidpointTironeLevels,
        MeanTironeLevels,
        SpeedResistanceLines,
        QuadrantLines,
        TrendLine
    }

    public enum AnalyticalStudy
    {
        /// <summary>
        /// As with drawings, Unknown is -1 and SimpleMovingAverage is 0, which puts MACD at 37.
        /// </summary>
        Unknown = -1,

        SimpleMovingAverage,
        SimpleMovingAverage10,
        SimpleMovingAverage50,
        SimpleMovingAverage200,
        ExponentialMovingAverage,
        TriangularMovingAverage,
        WeightedMovingAverage,
        BollingerBands,
        Envelopes,
        MedianPrice,
        TypicalPrice,
        WeightedClose,
        Volume,
        MassIndex,
        PriceAndVolumeTrend,
        VolumeOscillator,
        VolatilityChaikins,
        OnBalanceVolume,
        NegativeVolumeIndex,
        PositiveVolumeIndex,
        EaseOfMovement,
        WilliamsR,
        AverageTrueRange,
        CommodityChannelIndex,
        Stochastics,
        AccumulationDistribution,
        ChaikinOscillator,
        MoneyFlowIndex,
        StandardDeviation,
        RateOfChange,
        PercentualRateOfChange,
        Performance,
        Momentum,
        DetrendedPriceOscillator,
        RelativeStrengthIndex,
        VerticalHorizontalFilter,
        TRIX,
        MACD
    }

    public enum Compression
    {
        /// <summary>
        /// Counting starts at 1, so the default value 0 is not a named member, and Min1 ends up at
        /// 11.
        /// </summary>
        Year = 1,
        Quarter,
        Month,
        Week,
        Day,
        Hour,
        Min30,
        Min15,
        Min10,
        Min5,
        Min1
    }

    public enum DataSeriesEditor
    {
        /// <summary>
        /// The members count up from -5: OpenPrice is -4, ClosePrice -3, HighPrice -2 and Volume
        /// -1.
        /// </summary>
        LowPrice = -5,
        OpenPrice,
        ClosePrice,
        HighPrice,
        Volume
    }

    public enum DrawSeries
    {
        LowPrice = -5,
        OpenPrice,
        ClosePrice,
        HighPrice,
        /// <summary>
        /// CustomPrice is set to 0 explicitly. It stands apart from the run of price members from
        /// -5 to -2 and is also the enum's default value.
        /// </summary>
        CustomPrice = 0
    }

}
