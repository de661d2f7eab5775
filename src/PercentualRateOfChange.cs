using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents the <b>rocp</b> study.
    /// </summary>
    [Study("rocp", AnalyticalStudy.PercentualRateOfChange)]
    public class PercentualRateOfChange : RateOfChange
    {
        #region Constructors
        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="PercentualRateOfChange"/> class.
        /// </summary>
        public PercentualRateOfChange()
        {
        }

        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="PercentualRateOfChange"/> class with a specified value of the Periods parameter.
        /// </summary>
        /// <param name="periods">The number of periods.</param>
        public PercentualRateOfChange(int periods)
            : base(periods)
        {
        }
        #endregion Constructors

        #region Customization methods
        /// <summary>
        /// Customizes the study axis appearance.
        /// </summary>
        protected override void CustomizeStudyYAxis(AxisY axis)
        {
            base.CustomizeStudyYAxis(axis);
            // Values are percentages, so the axis labels use percentage format.
            axis.LabelsFormat.Format = AxisFormat.Percentage;
        }
        #endregion Customization methods

        #region Finance methods
        internal override void CalculateValues(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult)
        {
            // Uses the shared rate-of-change core. The trailing true selects the percentual
            // variant and is the only difference from RateOfChange.
            PercentualRateOfChange.CalculateRateOfChange(dataIn, indexIn, dataOut, indexOut, count, showIncompleteResult, base.Periods);
        }

        internal static void CalculateRateOfChange(IDataArrayEx dataIn, int indexIn, IDataArrayEx dataOut, int indexOut, int count, bool showIncompleteResult, int periods)
        {
            RateOfChange.CalculateRateOfChangeCore(dataIn, indexIn, dataOut, indexOut, count, showIncompleteResult, periods, true);
        }
        #endregion Finance methods
    }
}
