/*
 * Adapts a raw quote data set, or its compacted copy, into a chart data source for financial
 * charts. The constructor swaps the raw Y array's compact formula for CompactValue, so compaction
 * aggregates the low, high, open, volume and other series each in its own way, and
 * RestoreCompactFormula puts the saved formula back. The count and array accessors first call
 * EnsureCompacted. After MarkDirty, or on first use, it syncs the compression step, rebuilds the
 * intraday extension when enabled and clears the cached price-change maxima. While an extension
 * exists, counts and arrays come from the padded CompactedY and CompactedX instead of the active
 * data.
 */
using System;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System.Globalization;

namespace DravoTec.WinForms.Financial
{
    internal class FinancialChartData : IChartDataSource
    {
        // Quotes data handlers
        internal IDualData DualSource;

        // Quotes column bindings
        internal DataBindingSettings DataBinding;

        /// <summary>
        /// Set by the constructor and MarkDirty; EnsureCompacted does its work only while this is
        /// true, then clears it.
        /// </summary>
        internal bool NeedsRecalc;

        /// <summary>
        /// Lazily filled by CachedSeriesAttributes and dropped by SetDualData, so the next read
        /// fetches it again.
        /// </summary>
        internal SeriesAttributesCollection CachedAttributes;
        /// <summary>
        /// The raw Y array's formula from before the constructor replaced it; RestoreCompactFormula
        /// writes it back.
        /// </summary>
        internal CompactFormulaHandler OriginalFormula;
        internal CompressionSettings CompressionOptions;
        internal IntraDaySettings IntraDayOptions;
        /// <summary>
        /// Zero means "not computed": the getters recompute when they see zero, and EnsureCompacted
        /// resets both to zero.
        /// </summary>
        internal double MaxAbsChange, MaxRelativeChange;

        /// <summary>
        /// Padded copies built by ExtendIntraDay. While intraday is enabled and CompactedY is
        /// non-null, they replace the active Y and X arrays.
        /// </summary>
        internal IDataArrayEx CompactedY, CompactedX;
        /// <summary>
        /// Original point count plus the intraday bars added up to market close; ItemCount reports
        /// this while extended data is in use.
        /// </summary>
        private int extendedPoints;
        private bool extended;
        CultureInfo culture;
        internal FinancialChartData(IDualData dataHandlers, DataBindingSettings bindings, CompressionSettings compression, IntraDaySettings intraDay, CultureInfo culture)
        {
            DualSource = dataHandlers;
            DataBinding = bindings;
            CompressionOptions = compression;
            IntraDayOptions = intraDay;
            this.culture = culture;
            // Links the bindings back to this source before the formula swap below.
            DataBinding.ChartData = this;

            OriginalFormula = DualSource.RawData.Y.CompactFormula;
            // From here on, compacting the raw Y data goes through CompactValue.
            DualSource.RawData.Y.CompactFormula = new CompactFormulaHandler(this.CompactValue);

            NeedsRecalc = true;
        }
        internal void RestoreCompactFormula()
        {
            if (OriginalFormula != null)
                DualSource.RawData.Y.CompactFormula = OriginalFormula;
        }
        internal CultureInfo Culture
        {
            get { return culture; }
        }
        internal void SetCulture(CultureInfo value)
        {
            culture = value;
        }
        internal void EnsureCompacted()
        {
            if (NeedsRecalc)
            {
                IDataEx data = GetActiveData();
                // Carries the compaction factor actually applied to the active data into the
                // compression settings.
                CompressionOptions.Step = data.CompactedBy;
                NeedsRecalc = false;

                if (IntraDayOptions.Enabled)
                {
                    // Clears the guard so ExtendIntraDay rebuilds from the current active data
                    // instead of returning early.
                    extended = false;
                    ExtendIntraDay();
                }

                MaxRelativeChange = MaxAbsChange = 0;
            }
        }
        void UpdateMaxChange(int index)
        {
            // Index 0 has no previous close to compare with.
            if (index < 1) return;

            IDataArray arrayClose = PrimaryData();
            int closeSeries = DataBinding.CloseSeries;
            if (closeSeries == DataBindingSettings.Unassigned) return;

            double close = arrayClose[closeSeries, index], prevClose = arrayClose[closeSeries, index - 1];
            // 1e+108 marks a missing value, so gaps are not counted as price moves.
            if (close == 1e+108 || prevClose == 1e+108) return;

            double dif = Math.Abs(close - prevClose);
            this.MaxAbsChange = Math.Max(dif, this.MaxAbsChange);
            // Relative change is measured against the earlier close, e.g. prevClose 50 and close
            // 52 give dif 2 and a ratio of 0.04.
            this.MaxRelativeChange = Math.Max(dif / prevClose, this.MaxRelativeChange);
        }
        void ComputeMaxChanges()
        {
            IDataArray data = SecondaryData();

            // The scan starts after the first point whose X value is valid, so leading points
            // without a date are skipped.
            int firstPoint = 0; // First not malformed point.

            int points = ItemCount();
            if (data.HasData)
                FindFirstValid(data, 0, points, out firstPoint);

            for (int i = firstPoint + 1; i < points; i++)
            {
                UpdateMaxChange(i);
            }
        }
        /// <summary>
        /// Totals the range from to to, both ends included, skipping 1e+108 gaps; an empty range
        /// gives 0.
        /// </summary>
        static double Sum(IDataArray array, int series, int from, int to)
        {
            double ret = 0.0;
            for (int p = from; p <= to; p++)
                if (array[series, p] != 1e+108)
                    ret += array[series, p];
            return ret;
        }
        /// <summary>
        /// Aggregates the points from to to of one series when bars are merged. The bound series is
        /// tested in this order: low takes the minimum, high the maximum, open the first value and
        /// volume the sum. Any other series, close included, takes the last value.
        /// </summary>
        private double CompactValue(IDataArray array, int series, int from, int to)
        {
            if (series == this.DataBinding.LowSeries)
                return CompactFormulas.Min(array, series, from, to);
            else if (series == this.DataBinding.HighSeries)
                return CompactFormulas.Max(array, series, from, to);
            else if (series == this.DataBinding.OpenSeries)
                return CompactFormulas.First(array, series, from, to);
            else if (series == this.DataBinding.VolumeSeries)
                return Sum(array, series, from, to);
            return CompactFormulas.Last(array, series, from, to);
        }
        internal CompactFormulaHandler FormulaHandler
        {
            get
            {
                // Each read builds a new delegate over CompactValue.
                return new CompactFormulaHandler(this.CompactValue);
            }
        }
        private void ExtendIntraDay()
        {
            IDataEx data = GetActiveData();
            IDataArray x = data.X;

            // Returns early when the padding was already built or there are no X values to extend
            // from.
            if (this.extended || !x.HasData)
                return;

            int series = data.Series;
            int points = data.Points;

            double last = x[0, points - 1];
            double first = x[0, 0];

            // The integer part of an X value is taken as the day, so differing integer parts mean
            // the data spans more than one day.
            if ((int)last - (int)first != 0) // First bar and last bar on different days.
                IntraDayOptions.IntraDayType = IntraDayType.MultipleDay;

            double marketClose = (int)last + IntraDayOptions.CustomMarketCloseTime;
            double timeDif = marketClose - last;
            // The number of bars from the last point to the custom close time on that day. E.g.
            // last 10.5, close time 0.6667 and step 0.0417 give timeDif 0.1667 and round to 4
            // bars. A last point past close gives a negative count.
            int barCount = (int)Math.Round(timeDif / IntraDayOptions.Step, 0);

            this.extendedPoints = points + barCount;

            // The padded arrays are bound to DualSource.Data, resized here to the extended shape.
            IDataEx extendedData = GetData();
            extendedData.Series = series;
            extendedData.Points = this.extendedPoints;

            CompactedY = CreateDataArray(extendedData, series, this.extendedPoints);
            CompactedX = CreateCompactedArray(extendedData, series, this.extendedPoints);

            IDataArray sourceY = data.Y;
            for (int j = 0; j < this.extendedPoints; j++)
            {
                // Existing points copy every series' Y and the X value; added points get only an X
                // value.
                if (j < points)
                {
                    for (int i = 0; i < series; i++)
                    {
                        CompactedY[i, j] = sourceY[i, j];
                    }
                    CompactedX[0, j] = x[0, j];
                }
                else
                {
                    // The first added bar lies one step after the last real bar, e.g. last + Step
                    // at j == points.
                    CompactedX[0, j] = last + (j - points + 1) * IntraDayOptions.Step;
                }
            }
            this.extended = true;
        }
        bool HasExtendedData
        {
            // CompactedY survives an early return of ExtendIntraDay, so a previous extension keeps
            // being used.
            get { return IntraDayOptions.Enabled && CompactedY != null; }
        }
        public int ItemCount()
        {
            EnsureCompacted();
            if (HasExtendedData)
                return this.extendedPoints;

            return GetActiveData().Points;
        }
        public int SeriesCount()
        {
            EnsureCompacted();
            // Comes from the active data even when extended, since padding adds points but no
            // series.
            return GetActiveData().Series;
        }
        public IDataArray PrimaryData()
        {
            EnsureCompacted();
            if (HasExtendedData)
            {
                return CompactedY;
            }

            return GetActiveData().Y;
        }
        public IDataArray SecondaryData()
        {
            EnsureCompacted();
            if (HasExtendedData)
                return CompactedX;
            return GetActiveData().X;
        }
        public bool HasXValues()
        {
            return SecondaryData().HasData;
        }
        public ILabelCollection GetLabels()
        {
            // Labels come from the raw data, not the compacted or extended arrays.
            return DualSource.RawData.GetSeriesAttributes();
        }

        /// <summary>
        /// Retrieves the first value of the column that is not 1e108,
        /// searching the indices from 0 up to <paramref name="count"/> - 1.
        /// </summary>
        /// <param name="array">Data array.</param>
        /// <param name="column">The column along the first dimension.</param>
        /// <param name="count">Number of indices to search.</param>
        /// <param name="index">Index of the value found, or -1.</param>
        /// <returns>Value found or 1.</returns>
        internal static double FindFirstValid(IDataArray array, int column, int count, out int index)
        {
            if (array != null)
            {
                index = 0;
                while (index < count)
                {
                    double val = array[column, index];
                    if (val != 1e+108)
                        return val;
                    index++;
                }
            }
            index = -1;
            // Returns 1, not 1e+108, when the array is null or no valid value exists in range.
            return 1;
        }

        /// <summary>
        /// Retrieves the last value of the column that is not 1e108,
        /// searching the indices from <paramref name="count"/> - 1 down to 0.
        /// </summary>
        /// <param name="array">Data array.</param>
        /// <param name="column">The column along the first dimension.</param>
        /// <param name="count">Number of indices to search.</param>
        /// <param name="index">Index of the value found, or -1.</param>
        /// <returns>Value found or 1e108.</returns>
        internal static double FindLastValid(IDataArray array, int column, int count, out int index)
        {
            index = -1;
            // A null array, a count of zero or less or a negative column skips the search, leaving
            // index at -1.
            if (array != null && count > 0 && column >= 0)
            {
                index = count - 1;
                while (index >= 0)
                {
                    double val = array[column, index];
                    if (val != 1e+108)
                        return val;
                    index--;
                }
            }
            return 1e+108;
        }
        /// <summary>
        /// Subtracts from the value at point the last valid value before it, since the search
        /// covers indices point - 1 down to 0. E.g. 101.256 at point 5, a gap at 4 and 100.0 at 3
        /// give 1.26 with 2 decimals. Point 0, or any gap, yields 1e+108.
        /// </summary>
        internal static double ComputeRoundedDifference(IDataArray array, int series, int point, int decimals, out double start, out double end)
        {
            int idx;

            start = end = 1e+108;
            if (array != null && series >= 0 && point >= 0)
            {
                start = array[series, point];
                end = FindLastValid(array, series, point, out idx);
            }
            else
                return 1e+108;

            if (start == 1e+108 || end == 1e+108)
                return 1e+108;

            return Math.Round(start - end, decimals);
        }
        internal static void ClearData(IDataEx data)
        {
            data.Clear();
        }
        internal void MarkDirty()
        {
            // Only flags the data; the rebuild happens lazily on the next accessor call via
            // EnsureCompacted.
            this.NeedsRecalc = true;
        }
        internal IDataEx GetData()
        {
            return DualSource.Data;
        }
        internal IDataEx GetActiveData()
        {
            IDataEx ret = DualSource.RawData;
            // The compacted copy is used only when the raw data is marked compacted and that copy
            // exists; otherwise the raw data is returned.
            if (ret.Compacted)
                if (ret.CompactedData != null)
                    ret = ret.CompactedData;
            return ret;
        }
        internal SeriesAttributesCollection CachedSeriesAttributes
        {
            get
            {
                // Read from DualSource.Data, not the active data, and kept until SetDualData
                // clears it.
                if (CachedAttributes == null)
                    CachedAttributes = GetData().GetSeriesAttributes();
                return CachedAttributes;
            }
        }
        internal SeriesAttributesCollection GetActiveSeriesAttributes()
        {
            return GetActiveData().GetSeriesAttributes();
        }
        internal ILabelCollection GetRawLabels()
        {
            return GetData().GetSeriesAttributes();
        }
        internal double GetMaxRelativeChange()
        {
            // A real maximum of zero also looks uncomputed, so flat data rescans on every call.
            if (MaxRelativeChange == 0)
                ComputeMaxChanges();
            return MaxRelativeChange;
        }
        internal double GetMaxAbsChange()
        {
            if (MaxAbsChange == 0)
                ComputeMaxChanges();
            return MaxAbsChange;
        }
        internal void EnableDualData()
        {
            SetDualData(true);
        }
        internal void DisableDualData()
        {
            SetDualData(false);
        }
        internal void SetDualData(bool dual)
        {
            DualSource.DualData = dual;
            // Switching dual mode invalidates the cached attributes read from DualSource.Data.
            if (CachedAttributes != null)
                CachedAttributes = null;
        }
        internal static IDataArrayEx CreateDataArray(IDataEx data, int series, int points)
        {
            // The array is bound to its owning data set before it is sized.
            DataArray ret = new DataArray();
            ((IDataArrayEx)ret).Data = data;
            ret.SetSize(series, points, true);
            return ret;

        }
        internal static IDataArrayEx CreateCompactedArray(IDataEx data, int series, int points)
        {
            CompactedDataArray ret = new CompactedDataArray(data, true);
            ret.SetSize(series, points, true);
            return ret;
        }
    }
}
