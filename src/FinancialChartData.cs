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

        internal bool NeedsRecalc;

        internal SeriesAttributesCollection CachedAttributes;
        internal CompactFormulaHandler OriginalFormula;
        internal CompressionSettings CompressionOptions;
        internal IntraDaySettings IntraDayOptions;
        internal double MaxAbsChange, MaxRelativeChange;

        internal IDataArrayEx CompactedY, CompactedX;
        private int extendedPoints;
        private bool extended;
        CultureInfo culture;
        internal FinancialChartData(IDualData dataHandlers, DataBindingSettings bindings, CompressionSettings cs, IntraDaySettings ids, CultureInfo ci)
        {
            DualSource = dataHandlers;
            DataBinding = bindings;
            CompressionOptions = cs;
            IntraDayOptions = ids;
            culture = ci;
            DataBinding.ChartData = this;

            OriginalFormula = ((IData)DualSource.RawData).Y.CompactFormula;
            ((IData)DualSource.RawData).Y.CompactFormula = new CompactFormulaHandler(this.CompactValue);

            NeedsRecalc = true;
        }
        internal void RestoreCompactFormula()
        {
            if (OriginalFormula != null)
                ((IData)DualSource.RawData).Y.CompactFormula = OriginalFormula;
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
                CompressionOptions.Step = data.CompactedBy;
                NeedsRecalc = false;

                if (IntraDayOptions.Enabled)
                {
                    extended = false;
                    ExtendIntraDay();
                }

                MaxRelativeChange = MaxAbsChange = 0;
            }
        }
        void UpdateMaxChange(int index)
        {
            if (index < 1) return;

            IDataArray arrayClose = PrimaryData();
            int iClose = DataBinding.CloseSeries;
            if (iClose == -1) return;

            double close = arrayClose[iClose, index], prevClose = arrayClose[iClose, index - 1];
            if (close == 1e+108 || prevClose == 1e+108) return;

            double dif = Math.Abs(close - prevClose);
            this.MaxAbsChange = Math.Max(dif, this.MaxAbsChange);
            this.MaxRelativeChange = Math.Max(dif / prevClose, this.MaxRelativeChange);
        }
        void ComputeMaxChanges()
        {
            IDataArray data = SecondaryData();

            int frPoint = 0; // First not malformed point.

            int points = ItemCount();
            if (data.HasData)
                FindFirstValid(data, 0, points, out frPoint);

            for (int i = frPoint + 1; i < points; i++)
            {
                UpdateMaxChange(i);
            }
        }
        static double Sum(IDataArray array, int series, int from, int to)
        {
            double ret = 0.0;
            for (int p = from; p <= to; p++)
                if (array[series, p] != 1e+108)
                    ret += array[series, p];
            return ret;
        }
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
                return new CompactFormulaHandler(this.CompactValue);
            }
        }
        private void ExtendIntraDay()
        {
            IDataEx data = GetActiveData();
            IDataArray x = ((IData)data).X;

            if (this.extended || !x.HasData)
                return;

            int series = ((IData)data).Series;
            int points = ((IData)data).Points;

            double start = x[0, points - 1];
            double first = x[0, 0];

            if ((int)start - (int)first != 0) // First bar and last bar on different days.
                IntraDayOptions.IntraDayType = IntraDayType.MultipleDay;

            double marketClose = (int)start + IntraDayOptions.CustomMarketCloseTime;
            double timeDif = marketClose - start;
            int barCount = (int)Math.Round(timeDif / IntraDayOptions.Step, 0);

            this.extendedPoints = points + barCount;

            IDataEx capped = GetData();
            ((IData)capped).Series = series;
            ((IData)capped).Points = this.extendedPoints;

            CompactedY = CreateDataArray(capped, series, this.extendedPoints);
            CompactedX = CreateCompactedArray(capped, series, this.extendedPoints);

            IDataArray cappedY = ((IData)data).Y;
            for (int j = 0; j < this.extendedPoints; j++)
            {
                if (j < points)
                {
                    for (int i = 0; i < series; i++)
                    {
                        ((IDataArray)CompactedY)[i, j] = cappedY[i, j];
                    }
                    ((IDataArray)CompactedX)[0, j] = x[0, j];
                }
                else
                {
                    ((IDataArray)CompactedX)[0, j] = start + (j - points + 1) * IntraDayOptions.Step;
                }
            }
            this.extended = true;
        }
        bool HasExtendedData
        {
            get { return IntraDayOptions.Enabled && CompactedY != null; }
        }
        public int ItemCount()
        {
            EnsureCompacted();
            if (HasExtendedData)
                return this.extendedPoints;

            return ((IData)GetActiveData()).Points;
        }
        public int SeriesCount()
        {
            EnsureCompacted();
            return ((IData)GetActiveData()).Series;
        }
        public IDataArray PrimaryData()
        {
            EnsureCompacted();
            if (HasExtendedData)
            {
                return CompactedY;
            }

            return ((IData)GetActiveData()).Y;
        }
        public IDataArray SecondaryData()
        {
            EnsureCompacted();
            if (HasExtendedData)
                return CompactedX;
            return ((IData)GetActiveData()).X;
        }
        public bool IsVisible()
        {
            return SecondaryData().HasData;
        }
        public ILabelCollection GetLabels()
        {
            return ((IData)DualSource.RawData).GetSeriesAttributes();
        }

        /// <summary>
        /// Retrieves the first value of the column that is not 1e108,
        /// searching the indices from 0 up to <paramref name="count"/> - 1.
        /// </summary>
        /// <param name="ida">Data array.</param>
        /// <param name="column">The column along the first dimension.</param>
        /// <param name="count">Number of indices to search.</param>
        /// <param name="res">Index of the value found, or -1.</param>
        /// <returns>Value found or 1.</returns>
        internal static double FindFirstValid(IDataArray ida, int column, int count, out int res)
        {
            if (ida != null)
            {
                res = 0;
                while (res < count)
                {
                    double val = ida[column, res];
                    if (val != 1e+108)
                        return val;
                    res++;
                }
            }
            res = -1;
            return 1;
        }

        /// <summary>
        /// Retrieves the last value of the column that is not 1e108,
        /// searching the indices from <paramref name="count"/> - 1 down to 0.
        /// </summary>
        /// <param name="ida">Data array.</param>
        /// <param name="column">The column along the first dimension.</param>
        /// <param name="count">Number of indices to search.</param>
        /// <param name="res">Index of the value found, or -1.</param>
        /// <returns>Value found or 1e108.</returns>
        internal static double FindLastValid(IDataArray ida, int column, int count, out int res)
        {
            res = -1;
            if (ida != null && count > 0 && column >= 0)
            {
                res = count - 1;
                while (res >= 0)
                {
                    double val = ida[column, res];
                    if (val != 1e+108)
                        return val;
                    res--;
                }
            }
            return 1e+108;
        }
        internal static double ComputeRoundedDifference(IDataArray array, int pointIdx, int serIdx, int decimals, out double start, out double end)
        {
            int idx;

            start = end = 1e+108;
            if (array != null && pointIdx >= 0 && serIdx >= 0)
            {
                start = array[pointIdx, serIdx];
                end = FindLastValid(array, pointIdx, serIdx, out idx);
            }
            else
                return 1e+108;

            if (start == 1e+108 || end == 1e+108)
                return 1e+108;

            return Math.Round(start - end, decimals);
        }
        internal static void ClearData(IDataEx arg)
        {
            arg.Clear();
        }
        internal void MarkDirty()
        {
            this.NeedsRecalc = true;
        }
        internal IDataEx GetData()
        {
            return DualSource.Data;
        }
        internal IDataEx GetActiveData()
        {
            IDataEx ret = DualSource.RawData;
            if (ret.Compacted)
                if (ret.CompactedData != null)
                    ret = ret.CompactedData;
            return ret;
        }
        internal SeriesAttributesCollection CachedSeriesAttributes
        {
            get
            {
                if (CachedAttributes == null)
                    CachedAttributes = ((IData)GetData()).GetSeriesAttributes();
                return CachedAttributes;
            }
        }
        internal SeriesAttributesCollection GetActiveSeriesAttributes()
        {
            return ((IData)GetActiveData()).GetSeriesAttributes();
        }
        internal ILabelCollection GetRawLabels()
        {
            return ((IData)GetData()).GetSeriesAttributes();
        }
        internal double GetMaxRelativeChange()
        {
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
            if (CachedAttributes != null)
                CachedAttributes = null;
        }
        internal static IDataArrayEx CreateDataArray(IDataEx data, int series, int points)
        {
            DataArray ret = new DataArray();
            ((IDataArrayEx)ret).Data = data;
            ret.SetSize(series, points, true);
            return ret as IDataArrayEx;

        }
        internal static IDataArrayEx CreateCompactedArray(IDataEx data, int series, int points)
        {
            CompactedDataArray ret = new CompactedDataArray(data, true);
            ret.SetSize(series, points, true);
            return ret as IDataArrayEx;
        }
    }
}
