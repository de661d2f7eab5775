/*
 * Gives indexed access to the point attributes of one series in the parent chart, either by point
 * index or by a date that the FinancialGallery resolves to an index. Reads return null and writes
 * are ignored when the series is -1 or the gallery is inactive.
 */
namespace DravoTec.WinForms.Financial
{
    using System;

    /// <summary>
    /// Represents the attributes of an individual series.
    /// </summary>
    public class SeriesPointAttributes
    {
        private FinancialGallery financialGallery;
        private int series = -1;

        internal SeriesPointAttributes(FinancialGallery financialGallery, int series)
        {
            this.financialGallery = financialGallery;
            this.series = series;
        }

        internal bool IsActive
        {
            get { return financialGallery != null && financialGallery.IsActive; }
        }

        public int FindDate(DateTime datetime)
        {
            return IsActive ? financialGallery.FindIndexForDate(datetime) : -1;
        }

        public PointAttributes this[int point]
        {
            get { return series != -1 && IsActive ? financialGallery.ParentChart.Chart.Points[series, point] : null; }
            set { if (series != -1 && IsActive) financialGallery.ParentChart.Chart.Points[series, point] = value; }
        }

        public PointAttributes this[DateTime datetime]
        {
            // The date lookup calls the gallery before any active check, so it needs a non-null
            // gallery. The index it returns then passes through the integer indexer's guards.
            get { return this[financialGallery.FindIndexForDate(datetime)]; }
            set { this[financialGallery.FindIndexForDate(datetime)] = value; }
        }
    }
}
