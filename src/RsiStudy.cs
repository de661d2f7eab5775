/*
 * Holds two single-period studies, RSI and VHF, each of which forwards CalculateValues to a static
 * routine that fills one target row from one source row. Both routines skip source points that
 * carry the 1e108 marker and write that marker where they have no result. The RSI routine keeps
 * running sums of upward and downward moves over a sliding window, adding the newest change and
 * removing the oldest. The VHF routine rescans a backward window for every point.
 */
using System;
using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// RSI
    /// </summary>
    [Study("rsi", AnalyticalStudy.RelativeStrengthIndex)]
    public class RelativeStrengthIndex : PeriodsTechnicalStudy
    {
        /// <summary>
        /// Constructor. Enables default values.
        /// </summary>
        public RelativeStrengthIndex()
            : base(ShortPeriods)
        {
        }

        /// <summary>
        /// Constructor overload.
        /// </summary>
        /// <param name="periods">Amount of periods involved.</param>
        public RelativeStrengthIndex(int periods)
            : base(periods)
        {
        }

        /// <summary>
        /// Returns ShortPeriods, the same value the parameterless constructor passes to the base.
        /// </summary>
        internal override int DefaultPeriods
        {
            get
            {
                return ShortPeriods;
            }
        }

        internal override void CalculateValues(IDataArrayEx source, int sourceRow, IDataArrayEx target, int targetRow, int pointCount, bool ShowIncompleteResult)
        {
            CalculateRsi(source, sourceRow, target, targetRow, pointCount, ShowIncompleteResult, Periods);
        }

        /// <summary>
        /// Works in two phases: the first accumulates changes across the first Periods valid
        /// points, and the second slides the window one valid point at a time. RSI is 100 − 100 /
        /// (1 + Up / Down), since the divisions by validCount or Periods cancel; for example, Up 6
        /// and Down 2 give 100 − 100/4 = 75.
        /// </summary>
        internal static void CalculateRsi(IDataArrayEx source, int sourceRow, IDataArrayEx target, int targetRow, int pointCount, bool ShowIncompleteResult, int Periods)
        {
            double previousValue = 1e108;

            double UpChanges = 0;
            double DownChanges = 0;

            int PointIndex, skipped, leavingIndex, previousIndex, validCount;
            double change;

            if (source == null || !source.HasData)
            {
                for (PointIndex = 0; PointIndex < pointCount; PointIndex++)
                {
                    target[targetRow, PointIndex] = 1e108;
                }
                return;
            }

            // Accumulate the changes of the first period
            skipped = 0;
            PointIndex = 0;
            // skipped grows with each missing point, so the loop covers Periods valid points. The
            // first of them only seeds previousValue, which leaves up to Periods − 1 changes in
            // the sums.
            while (PointIndex < Periods + skipped && PointIndex < pointCount)
            {
                if (source[sourceRow, PointIndex] == 1e108)
                {
                    target[targetRow, PointIndex] = 1e108;
                    skipped++;
                }
                else if (previousValue == 1e108)
                {
                    target[targetRow, PointIndex] = 1e108;
                    previousValue = source[sourceRow, PointIndex];
                }
                else
                {
                    change = source[sourceRow, PointIndex] - previousValue;
                    if (change > 0)
                    {
                        UpChanges += change;
                    }
                    if (change < 0)
                    {
                        DownChanges -= change;
                    }

                    // Partial results are written only when ShowIncompleteResult is set. A zero
                    // DownChanges gives 100 even when UpChanges is also zero, which avoids
                    // dividing by zero.
                    if (ShowIncompleteResult)
                    {
                        if (DownChanges == 0)
                        {
                            target[targetRow, PointIndex] = 100;
                        }
                        else
                        {
                            validCount = PointIndex + 1 - skipped;
                            target[targetRow, PointIndex] = 100 - (100 / (1 + UpChanges / validCount / (DownChanges / validCount)));
                        }
                    }
                    else
                    {
                        target[targetRow, PointIndex] = 1e108;
                    }
                    previousValue = source[sourceRow, PointIndex];
                }
                PointIndex++;
            }

            // Index of the value that leaves the period
            leavingIndex = 0;
            // leavingIndex ends one past the first valid point, so the first change removed is the
            // one from that point to the next.
            while (leavingIndex < pointCount && source[sourceRow, leavingIndex] == 1e108)
            {
                leavingIndex++;
            }
            leavingIndex++;

            // Each valid point adds its change before the output is written, so the output covers
            // Periods changes. The oldest change is then removed, leaving Periods − 1 for the next
            // step.
            while (PointIndex < pointCount)
            {
                if (source[sourceRow, PointIndex] == 1e108)
                {
                    target[targetRow, PointIndex] = 1e108;
                    PointIndex++;
                    continue;
                }

                // Add the new change
                change = source[sourceRow, PointIndex] - previousValue;
                if (change > 0)
                {
                    UpChanges += change;
                }
                if (change < 0)
                {
                    DownChanges -= change;
                }

                if (DownChanges == 0)
                {
                    target[targetRow, PointIndex] = 100;
                }
                else
                {
                    target[targetRow, PointIndex] = 100 - (100 / (1 + UpChanges / Periods / (DownChanges / Periods)));
                }

                // Remove the change that leaves the period
                while (leavingIndex < pointCount && source[sourceRow, leavingIndex] == 1e108)
                {
                    leavingIndex++;
                }
                // The removed change runs from the nearest valid point before leavingIndex to
                // leavingIndex, skipping missing points on both sides, which mirrors how changes
                // were added across gaps.
                previousIndex = leavingIndex - 1;
                while (previousIndex > 0 && source[sourceRow, previousIndex] == 1e108)
                {
                    previousIndex--;
                }
                change = source[sourceRow, leavingIndex] - source[sourceRow, previousIndex];
                // This undoes the change's earlier effect: a rise is subtracted from UpChanges,
                // and a fall (negative) is added to DownChanges, which reduces it.
                if (change > 0)
                {
                    UpChanges -= change;
                }
                if (change < 0)
                {
                    DownChanges += change;
                }

                previousValue = source[sourceRow, PointIndex];
                leavingIndex++;
                PointIndex++;
            }
        }
    }

    /// <summary>
    /// VHF
    /// </summary>
    [Study("vhf", AnalyticalStudy.VerticalHorizontalFilter)]
    public class VerticalHorizontalFilter : PeriodsTechnicalStudy
    {
        /// <summary>
        /// Constructor. Enables default values.
        /// </summary>
        public VerticalHorizontalFilter()
            : base(ExtendedPeriods)
        {
        }

        /// <summary>
        /// Constructor overload.
        /// </summary>
        /// <param name="periods">Amount of periods involved.</param>
        public VerticalHorizontalFilter(int periods)
            : base(periods)
        {
        }

        internal override int DefaultPeriods
        {
            get
            {
                return ExtendedPeriods;
            }
        }
        internal override void CalculateValues(IDataArrayEx source, int sourceRow, IDataArrayEx target, int targetRow, int pointCount, bool ShowIncompleteResult)
        {
            CalculateVhf(source, sourceRow, target, targetRow, pointCount, ShowIncompleteResult, Periods);
        }
        /// <summary>
        /// For each valid point, looks back over up to Periods valid points and takes their highest
        /// and lowest values and the sum of absolute differences to each preceding valid point. The
        /// output is (max − min) / diff. Example with Periods 3 and values 10, 12, 11, 14: at index
        /// 3 the window is 14, 11, 12, so max − min = 3 and diff = 3 + 1 + 2 = 6, giving 0.5.
        /// </summary>
        internal static void CalculateVhf(IDataArrayEx source, int sourceRow, IDataArrayEx target, int targetRow, int pointCount, bool ShowIncompleteResult, int Periods)
        {
            int PointIndex, count, skipped;
            double diff, min, max;

            if (source == null || !source.HasData)
            {
                for (PointIndex = 0; PointIndex < pointCount; ++PointIndex)
                {
                    target[targetRow, PointIndex] = 1e108;
                }
                return;
            }

            for (PointIndex = 0; PointIndex < pointCount; ++PointIndex)
            {
                if (source[sourceRow, PointIndex] == 1e108)
                {
                    target[targetRow, PointIndex] = 1e108;
                    continue;
                }

                diff = 0;
                min = double.MaxValue;
                max = double.MinValue;
                skipped = 0;
                // The count < PointIndex bound stops the window at index 1, so point 0 only ever
                // serves as the earlier value of a difference. Missing points raise skipped, which
                // widens the window.
                for (count = 0; count < Periods + skipped && count < PointIndex; ++count)
                {
                    if (source[sourceRow, PointIndex - count] == 1e108)
                    {
                        ++skipped;
                        continue;
                    }
                    max = Math.Max(max, source[sourceRow, PointIndex - count]);
                    min = Math.Min(min, source[sourceRow, PointIndex - count]);
                    // A difference is skipped when its earlier point is missing or before the
                    // start, but the current point still counts toward max and min.
                    if (PointIndex - count - 1 < 0 || source[sourceRow, PointIndex - count - 1] == 1e108)
                    {
                        // invalid value in a prev point
                        continue;
                    }
                    diff += Math.Abs(source[sourceRow, PointIndex - count] - source[sourceRow, PointIndex - count - 1]);
                }

                // A full window is recognised by count reaching Periods + skipped, and shorter
                // windows are output only with ShowIncompleteResult. A zero diff, as in a flat
                // window, gives the missing marker instead of a division by zero.
                if (diff != 0 && (count == Periods + skipped || ShowIncompleteResult))
                {
                    target[targetRow, PointIndex] = Math.Abs(max - min) / diff;
                }
                else
                {
                    target[targetRow, PointIndex] = 1e108;
                }
            }
        }
    }
}
