/*
 * Extends the base series attributes for financial charts by linking a series to a
 * FinancialGallery. It tracks whether the gallery and the text were set by the user or internally.
 * It also hides or filters properties during designer serialization. Point exposes per-point
 * attributes for this series only while an active gallery is attached and is null otherwise. The
 * ShouldSerialize overrides never write AxisY or Pane and let the gallery have the final say on
 * marker shape, border and line. The IPersistable implementation stores the series index and both
 * user flags alongside the base attributes.
 */
using System.ComponentModel;

namespace DravoTec.WinForms.Financial
{
    /// <summary>
    /// Represents the attributes of an individual series.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SeriesAttributes : DravoTec.WinForms.SeriesAttributes, DravoTec.WinForms.Internal.IPersistable
    {
        private FinancialGallery financialGallery;
        /// <summary>
        /// A value of -1 means no series index has been assigned; it is also the persisted default.
        /// </summary>
        private int seriesIndex = -1;
        private bool gallerySetByUser;
        /// <summary>
        /// Starts true, so the text counts as user-set until InternalText writes it.
        /// </summary>
        private bool textSetByUser = true;

        public SeriesAttributes()
        {
        }

        public SeriesAttributes(DravoTec.WinForms.Internal.IAmbient ambient, int index)
            : base(ambient, index)
        {
        }

        internal bool IsActive
        {
            get { return financialGallery != null && financialGallery.IsActive; }
        }

        internal FinancialGallery FinancialGallery
        {
            set { financialGallery = value; }
        }

        internal int SeriesIndex
        {
            get { return seriesIndex; }
            // Keeps the financial index, the base OriginalPosition and the base Series in step.
            // For example, setting 2 makes all three equal 2.
            set
            {
                seriesIndex = value;
                OriginalPosition = value;
                Series = value;
            }
        }

        #region Public

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Gallery Gallery
        {
            get { return base.Gallery; }
            // Any assignment through this setter, including one coming from InternalGallery, marks
            // the gallery as user-chosen.
            set
            {
                base.Gallery = value;
                gallerySetByUser = true;
            }
        }

        internal Gallery InternalGallery
        {
            get { return Gallery; }
            set
            {
                // An internal gallery applies only while the user has not picked one.
                if (!gallerySetByUser)
                {
                    Gallery = value;
                    // Gallery set the flag to true just above. Resetting it keeps internal
                    // assignments from blocking later internal ones.
                    gallerySetByUser = false;
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SeriesPointAttributes Point
        {
            // Builds a new view on each read; returns null when no active gallery is attached.
            get { return IsActive ? new SeriesPointAttributes(financialGallery, seriesIndex) : null; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public new BorderAttributes Border
        {
            get { return base.Border; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public new LineAttributes Line
        {
            get { return base.Line; }
        }

        #endregion Public

        #region Internal

        internal string InternalText
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // Marks the text as internally set, so ShouldSerializeText returns false from then
                // on.
                textSetByUser = false;
            }
        }

        #endregion Internal

        #region IPersistable Members

        void DravoTec.WinForms.Internal.IPersistable.Serialize(bool saving,DravoTec.WinForms.Internal.IPersistBase persist)
        {
            // The base attributes are handled first, then the three fields with defaults -1, false
            // and true. The same order serves both saving and loading, chosen by the saving flag.
            base.SerializeAttributes(saving, persist);
            persist.Serialize("SeriesIndex", ref seriesIndex, -1);
            persist.Serialize("GallerySetByUser", ref gallerySetByUser, false);
            persist.Serialize("TextSetByUser", ref textSetByUser, true);
        }

        #endregion IPersistable Members

        #region Serialize

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ShouldSerializeText()
        {
            return textSetByUser && base.ShouldSerializeText();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ShouldSerializeAxisY()
        {
            // AxisY and Pane are never written to designer code for financial series.
            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ShouldSerializePane()
        {
            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ShouldSerializeMarkerShape()
        {
            bool serialize = base.ShouldSerializeMarkerShape();
            // With no gallery the base decision stands; otherwise the gallery's legend filter may
            // change it.
            return financialGallery != null ? financialGallery.FilterSeriesLegend(this, serialize) : serialize;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeBorder()
        {
            // The border counts as changed if any of its five settings would serialize; the
            // gallery's visibility filter then decides.
            bool serialize = Border.ShouldSerializeVisible() || Border.ShouldSerializeColor() || Border.ShouldSerializeWidth() || Border.ShouldSerializeEffect() || Border.ShouldSerializeStyle();
            return financialGallery != null ? financialGallery.FilterSeriesVisibility(this, serialize) : serialize;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeLine()
        {
            // Only the line's width and style are considered, and the gallery's marker filter has
            // the final say.
            bool serialize = Line.ShouldSerializeWidth() || Line.ShouldSerializeStyle();
            return financialGallery != null ? financialGallery.FilterSeriesMarkers(this, serialize) : serialize;
        }

        #endregion Serialize
    }
}
