using DravoTec.WinForms.Internal;
using System.ComponentModel;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents the base classes of studies with <b>periods</b> parameters.
    /// </summary>
    public abstract class PeriodsTechnicalStudy : NonPricesStudy
    {
        #region Constants
        internal const int ShortPeriods = 10;
        internal const int StandardPeriods = 12;
        internal const int ExtendedPeriods = 28;
        #endregion Constants

        #region Instance fields
        private int periods;
        #endregion Instance fields

        #region Constructors
        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="PeriodsTechnicalStudy"/> class.
        /// </summary>
        public PeriodsTechnicalStudy()
        {
            // Default of 12 periods; derived studies may report a different default through
            // DefaultPeriods.
            this.periods = StandardPeriods;
        }

        /// <summary>
        /// Constructor; Initializes a new instance of the <see cref="PeriodsTechnicalStudy"/> class with a specified value of the Periods parameter.
        /// </summary>
        /// <param name="periods">The number of periods.</param>
        public PeriodsTechnicalStudy(int periods)
        {
            this.periods = periods;
        }
        #endregion Constructors

        #region IPersist
        internal override void SerializeCore(bool saving, IPersistBase persist)
        {
            base.SerializeCore(saving, persist);
            // Uses the virtual DefaultPeriods as the persisted default, so each derived study
            // compares against its own default.
            persist.Serialize("Periods", ref this.periods, DefaultPeriods);
        }
        #endregion IPersist

        #region Properties
        internal virtual int DefaultPeriods
        {
            get
            {
                return StandardPeriods;
            }
        }

        /// <summary>
        /// Gets or sets the number of periods.
        /// </summary>
        public int Periods
        {
            get
            {
                return this.periods;
            }
            set
            {
                // Setting the same value does nothing, so Invalidate runs only on an actual
                // change.
                if (this.periods == value)
                {
                    return;
                }
                this.periods = value;
                Invalidate(true);
            }
        }
        #endregion Properties

        #region Public methods
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePeriods()
        {
            // Tells the designer to persist Periods only when it differs from this study's
            // default.
            return !(this.Periods == DefaultPeriods);
        }
        #endregion Public methods
    }
}
