using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents non-free technical indicators (like Volume, or Open Interest).
    /// </summary>
    public abstract class NonFreeTechStudy : NonPricesStudy
    {
        #region constructors and destructors

        /// <summary>
        /// Constructor. Enables default values.
        /// </summary>
        protected NonFreeTechStudy()
        {
        }

        #endregion constructors and destructors

        #region internals
        /// <summary>
        /// Private property with the inherited name; get and set only forward to base.DataSeries,
        /// so reads and writes through it use the base class's storage.
        /// </summary>
        private SourceData DataSeries
        {
            get
            {
                return base.DataSeries;
            }
            set
            {
                base.DataSeries = value;
            }
        }
        #endregion internals

    }
}
