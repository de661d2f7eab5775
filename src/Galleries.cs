/*
 * Keeps one settings object per financial chart type and keeps the chart's GalleryAttributes
 * pointing at the one that CurrentGallery names. The owning Financial adds the five objects to an
 * ExtensionCollection with AddPlots and attaches them with AttachPlots or RestorePlots. It also
 * forwards command setup, data changes and recalculation to all five. SyncChartGallery maps the
 * enum to its object on the chart, or falls back to a lines gallery with no attributes.
 * Persistence records the last chart's gallery and raises a flag so that the next attach keeps a
 * loaded gallery. RandomGalleryData supplies random low, open, high, close and volume values as a
 * random walk for IGalleryDesign.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
  /// <summary>
  /// Represents the available galleries offered by Financial.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Galleries : IPersistable
  {
    /// <summary>
    /// Represents the available types of gallery.
    /// </summary>
    public enum Gallery
    {
      /// <summary>
      /// The default value. The gallery is set to analytical
      /// </summary>
      None = 0,

      /// <summary> 
      /// an Analytical Chart
      /// </summary>
      Analytical,

      /// <summary> 
      /// a Renko Chart
      /// </summary>
      Renko,

      /// <summary> 
      /// a ThreeLineBreak Chart
      /// </summary>
      ThreeLineBreak,

      /// <summary> 
      /// a PointAndFigure Chart
      /// </summary>
      PointAndFigure,

      /// <summary> 
      /// a Kagi Chart
      /// </summary>
      Kagi
    };

    /// <summary>
    /// Only feeds the DefaultValue attribute of Current. The field itself starts at None until
    /// AttachPlots promotes it.
    /// </summary>
    private const Gallery defaultValue = Gallery.Analytical;
    private Renko renko = new Renko();
    private ThreeLineBreak threeLineBreak = new ThreeLineBreak();
    private PointAndFigure pointAndFigure = new PointAndFigure();
    private Kagi kagi = new Kagi();
    private Analytical analytical = new Analytical();
    /// <summary>
    /// None means no gallery is chosen. SyncChartGallery then clears the chart's attributes and
    /// falls back to Lines.
    /// </summary>
    internal Gallery CurrentGallery = Gallery.None;
    internal Chart CurrentChart;
    /// <summary>
    /// The setter of Chart stores only non-null values here, so after AttachPlots(null) Serialize
    /// can still read the gallery from the last chart.
    /// </summary>
    internal Chart LastChart;
    /// <summary>
    /// Raised by every Serialize call and consumed by the next AttachPlots, which then skips
    /// promoting None to Analytical.
    /// </summary>
    private bool keepGalleryOnAttach = false;
    /// <summary>
    /// Non-zero while AddPlots is adding the objects. SyncChartGallery returns early while it is
    /// non-zero, and a counter rather than a bool allows nested raises.
    /// </summary>
    private int checkGalleryGuard = 0;

    #region Properties

    Chart Chart
    {
      get
      {
        return CurrentChart;
      }
      set
      {
        CurrentChart = value;
        if (value != null)
          LastChart = value;
      }
    }

    /// <summary>
    /// Gets or sets the chart type.
    /// </summary>
    /// <remarks>
    /// Not all gallery types are supported by the current version of DravoTec.
    /// Consequently this property may only be assigned the values contained in
    /// <see cref="Gallery"/>.
    /// </remarks>
    [NotifyParentProperty(true), DefaultValue(defaultValue)]
    public Gallery Current
    {
      get
      {
        return CurrentGallery;
      }

      // SyncChartGallery runs even when the value is unchanged, so assigning the same gallery
      // again re-applies it and reloads the legend if a chart is attached.
      set
      {
        if (CurrentGallery != value)
        {
          CurrentGallery = value;
        }

        SyncChartGallery();
      }
    }

    /// <summary>
    /// Returns the object used to set and retrieve Renko gallery specific information.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [NotifyParentProperty(true)]
    public Renko Renko
    {
      get
      {
        return renko;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [NotifyParentProperty(true)]
    public ThreeLineBreak ThreeLineBreak
    {
      get
      {
        return threeLineBreak;
      }
    }

    [NotifyParentProperty(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public PointAndFigure PointAndFigure
    {
      get
      {
        return pointAndFigure;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [NotifyParentProperty(true)]
    public Kagi Kagi
    {
      get
      {
        return kagi;
      }
    }

    [NotifyParentProperty(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Analytical Analytical
    {
      get
      {
        return analytical;
      }
    }
    #endregion

    #region Constructors/Destructors

    public Galleries()
    {
      this.keepGalleryOnAttach = false;

      this.CurrentGallery = Gallery.None;
    }

    #endregion Constructors/Destructors

    #region Methods

    /// <summary>
    /// Sets keepGalleryOnAttach on load and on save alike, so the following attach leaves
    /// CurrentGallery as serialized.
    /// </summary>
    void IPersistable.Serialize(bool bForSave, IPersistBase ps)
    {
      keepGalleryOnAttach = true;

      if (bForSave)
      {
        // The gallery is taken from the attributes object actually on the chart. Null attributes
        // give a null type, which SetGalleryFromType turns into None.
        if (LastChart != null)
          SetGalleryFromType(LastChart.GalleryAttributes?.GetType());
      }

      // Current is read or written only for internal streams or file version 2 and later. With
      // older files the existing value stays.
      bool internals = (ps.Flags & ObjFlags.Internals) != 0;
      if (internals || (ps.FileVersion >= 2))
        CurrentGallery = (Gallery)ps.Serialize("Current", CurrentGallery, Gallery.None);

      // Internal streams carry only Current and skip the per-gallery settings.
      if (internals)
        return;

      // Each field is replaced by whatever ps.Serialize returns under its key, with no default
      // value supplied.
      renko = (Renko)ps.Serialize("RenkoPlot", renko, null, ObjFlags.NoDefaultValue);
      threeLineBreak = (ThreeLineBreak)ps.Serialize("ThreeLineBreakPlot", threeLineBreak, null, ObjFlags.NoDefaultValue);
      pointAndFigure = (PointAndFigure)ps.Serialize("PointAndFigurePlot", pointAndFigure, null, ObjFlags.NoDefaultValue);
      kagi = (Kagi)ps.Serialize("Kagi", kagi, null, ObjFlags.NoDefaultValue);
      analytical = (Analytical)ps.Serialize("AnalyticalPlot", analytical, null, ObjFlags.NoDefaultValue);
    }

    /// <summary>
    /// While the guard is raised, any SyncChartGallery call returns at once. After all five objects
    /// are added, one sync runs, but only if a gallery was chosen; with None the chart's attributes
    /// are left untouched.
    /// </summary>
    internal void AddPlots(ExtensionCollection extensions)
    {
      checkGalleryGuard++;
      extensions.Add(renko);
      extensions.Add(threeLineBreak);
      extensions.Add(pointAndFigure);
      extensions.Add(kagi);
      extensions.Add(analytical);

      renko.AddToChart();
      threeLineBreak.AddToChart();
      pointAndFigure.AddToChart();
      kagi.AddToChart();
      analytical.AddToChart();
      checkGalleryGuard--;

      if (CurrentGallery != Gallery.None)
        SyncChartGallery();
    }

    /// <summary>
    /// Each object is taken off the chart before any is removed from the extension collection.
    /// </summary>
    internal void RemovePlots(ExtensionCollection extensions)
    {
      renko.RemoveFromChart();
      threeLineBreak.RemoveFromChart();
      pointAndFigure.RemoveFromChart();
      kagi.RemoveFromChart();
      analytical.RemoveFromChart();
      extensions.Remove(analytical);
      extensions.Remove(kagi);
      extensions.Remove(renko);
      extensions.Remove(pointAndFigure);
      extensions.Remove(threeLineBreak);
    }

    /// <summary>
    /// The objects are attached before Chart is set. A null financial clears CurrentChart, while
    /// LastChart keeps the previous chart.
    /// </summary>
    internal void AttachPlots(Financial financial)
    {
      renko.Attach(financial);
      threeLineBreak.Attach(financial);
      pointAndFigure.Attach(financial);
      kagi.Attach(financial);
      analytical.Attach(financial);

      if (financial == null)
      {
        this.Chart = null;
      }
      else
      {
        this.Chart = financial.Chart;
      }

      // After a load the flag is cleared and the loaded gallery is kept, even None, so it is not
      // replaced by Analytical.
      if (this.keepGalleryOnAttach)
      {
        this.keepGalleryOnAttach = false;
        return;
      }

      // Writes the field rather than Current, so no SyncChartGallery runs here.
      if (financial != null && CurrentGallery == Gallery.None)
        CurrentGallery = Gallery.Analytical;
    }

    /// <summary>
    /// Always returns false, whatever the five objects do with the commands.
    /// </summary>
    internal bool InitializeCommands(Financial financial, CommandCollection commands)
    {
      renko.InitializeCommands(financial, commands);
      threeLineBreak.InitializeCommands(financial, commands);
      pointAndFigure.InitializeCommands(financial, commands);
      kagi.InitializeCommands(financial, commands);
      analytical.InitializeCommands(financial, commands);
      return false;
    }

    internal void RecalculateAll()
    {
      renko.RecalculateChart();
      threeLineBreak.RecalculateChart();
      pointAndFigure.RecalculateChart();
      kagi.RecalculateChart();
      analytical.RecalculateChart();
    }

    /// <summary>
    /// The five fields are replaced by the instances found in the collection by exact type, and
    /// then all five are attached to financial.
    /// </summary>
    internal void RestorePlots(ExtensionCollection extensions, Financial financial)
    {
      analytical = (Analytical)extensions.Find(typeof(Analytical));
      renko = (Renko)extensions.Find(typeof(Renko));
      threeLineBreak = (ThreeLineBreak)extensions.Find(typeof(ThreeLineBreak));
      pointAndFigure = (PointAndFigure)extensions.Find(typeof(PointAndFigure));
      kagi = (Kagi)extensions.Find(typeof(Kagi));
      AttachPlots(financial);
    }

    internal void NotifyDataChanged()
    {
      renko.OnDataChanged();
      threeLineBreak.OnDataChanged();
      pointAndFigure.OnDataChanged();
      kagi.OnDataChanged();
      analytical.OnDataChanged();
    }

    /// <summary>
    /// Does nothing without an attached chart or while AddPlots holds the guard. Otherwise it
    /// reloads the legend box after every pass.
    /// </summary>
    internal void SyncChartGallery()
    {
      if (this.Chart == null)
        return;

      if (checkGalleryGuard != 0)
        return;

      switch (CurrentGallery)
      {
        case Gallery.Analytical:
          {
            // Compares by reference, so the attributes are reassigned only when a different object
            // is on the chart.
            if (this.Chart.GalleryAttributes != analytical)
            {
              Chart.GalleryAttributes = analytical;
            }

            break;
          }

        case Gallery.Renko:
          {
            if (this.Chart.GalleryAttributes != renko)
            {
              Chart.GalleryAttributes = renko;
            }

            break;
          }
        case Gallery.ThreeLineBreak:
          {
            if (this.Chart.GalleryAttributes != threeLineBreak)
            {
              Chart.GalleryAttributes = threeLineBreak;
            }

            break;
          }
        case Gallery.PointAndFigure:
          {
            if (this.Chart.GalleryAttributes != pointAndFigure)
            {
              Chart.GalleryAttributes = pointAndFigure;
            }

            break;
          }
        case Gallery.Kagi:
          {
            if (this.Chart.GalleryAttributes != kagi)
            {
              Chart.GalleryAttributes = kagi;
            }

            break;
          }
        // Reached for None and any other value. The attributes are cleared and the chart falls
        // back to the Lines gallery.
        default:
          {
            Chart.GalleryAttributes = null;
            Chart.Gallery = DravoTec.WinForms.Gallery.Lines;
            break;
          }
      }

      ((IAmbient)this.Chart).ReloadLegendBox();
    }

    /// <summary>
    /// Matches exact types only, so a subclass of one of the five types, or a null type, maps to
    /// None.
    /// </summary>
    internal void SetGalleryFromType(Type type)
    {
      if (type == typeof(PointAndFigure))
        CurrentGallery = Gallery.PointAndFigure;
      else if (type == typeof(Kagi))
        CurrentGallery = Gallery.Kagi;
      else if (type == typeof(Renko))
        CurrentGallery = Gallery.Renko;
      else if (type == typeof(Analytical))
        CurrentGallery = Gallery.Analytical;
      else if (type == typeof(ThreeLineBreak))
        CurrentGallery = Gallery.ThreeLineBreak;
      else
        CurrentGallery = Gallery.None;
    }
    #endregion Methods

    #region Behavior methods
    /// <summary>
    /// Reads through Current, which returns CurrentGallery.
    /// </summary>
    private bool IsCurrent(Gallery value)
    {
      return (this.Current == value);
    }
    #endregion

    #region Designer specifics
    /// <exclude/>
    /// <summary>
    /// Determines whether the <see cref="Renko"/> 
    /// property should be serialized / persisted
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeRenko()
    {
      // The designer persists only the active gallery's settings. For example, with Current set to
      // Kagi, only ShouldSerializeKagi returns true.
      return IsCurrent(Gallery.Renko);
    }

    /// <exclude/>
    /// <summary>
    /// Determines whether the <see cref="ThreeLineBreak"/> 
    /// property should be serialized / persisted
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeThreeLineBreak()
    {
      return IsCurrent(Gallery.ThreeLineBreak);
    }

    /// <exclude/>
    /// <summary>
    /// Determines whether the <see cref="Kagi"/> 
    /// property should be serialized / persisted
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeKagi()
    {
      return IsCurrent(Gallery.Kagi);
    }

    /// <exclude/>
    /// <summary>
    /// Determines whether the <see cref="PointAndFigure"/> 
    /// property should be serialized / persisted
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePointAndFigure()
    {
      return IsCurrent(Gallery.PointAndFigure);
    }

    /// <exclude/>
    /// <summary>
    /// Determines whether the <see cref="Analytical"/> 
    /// property should be serialized / persisted
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeAnalytical()
    {
      return IsCurrent(Gallery.Analytical);
    }
    #endregion
  }
  internal sealed class RandomGalleryData : IGalleryDesign
  {
    private double initialPrice;
    private double finalPrice;
    /// <summary>
    /// A tenth of the price range set by SetRange. It stays 0 until SetRange is called, and then
    /// every generated high equals the low.
    /// </summary>
    private double currentSlot;
    /// <summary>
    /// Counts calls to GetRandomData. 0 marks the first point, which is built differently from the
    /// others.
    /// </summary>
    private int seriesDrawn;
    private double currentTrend;
    private Financial financial;
    private DataBindingSettings dataBindingSettings;
    private bool goingUp = true;

    /// <summary>
    /// Captures the DataBindingSettings object once. Later reads go to that same instance.
    /// </summary>
    internal RandomGalleryData(Financial financial)
    {
      this.financial = financial;
      this.dataBindingSettings = this.financial.DataBindingSettings;
    }

    #region IGalleryDesign methods

    /// <summary>
    /// Refreshes the binding flags for seriesCount, then writes only into the slots of bound
    /// series; any other entries of rgdata keep what the caller put there.
    /// </summary>
    public void GetRandomData(double[] rgdata, Random random, int currentIndex, int seriesCount, int pointCount, int index)
    {
      dataBindingSettings.OnSeriesNumberChanged(seriesCount);
      bool hasLowSerie = dataBindingSettings.HasLowSeriesData;
      bool hasOpenSerie = dataBindingSettings.HasOpenSeriesData;
      bool hasCloseSerie = dataBindingSettings.HasCloseSeriesData;
      bool hasHighSerie = dataBindingSettings.HasHighSeriesData;
      bool hasVolumeSerie = dataBindingSettings.HasVolumeSeriesData;

      if (this.seriesDrawn == 0)
      {
        // The first point starts from whatever value the caller left in rgdata[0]. High lies one
        // slot plus a random fraction above it, and open and close fall between low and high.
        double low = rgdata[0];
        double high = low + (random.NextDouble() + this.currentSlot);

        if (hasLowSerie)
          rgdata[dataBindingSettings.LowSeries] = low;

        if (hasOpenSerie)
          rgdata[dataBindingSettings.OpenSeries] = low + (random.NextDouble() * (high - low));

        if (hasHighSerie)
          rgdata[dataBindingSettings.HighSeries] = high;

        this.currentTrend = low + (random.NextDouble() * (high - low));
      }
      else
      {
        double previous = this.currentTrend;
        double high;
        double low;

        // The trend moves by up to half a slot, and the rest of the slot is split equally above
        // and below. With slot 10, previous 100 and a random draw of 0.4: step 2, trend 102,
        // margin 4, high 106, low 96. High minus low always equals the slot.
        if (this.goingUp)
        {
          double step = this.currentSlot / 2.0 * random.NextDouble();
          this.currentTrend = previous + step;
          step = (this.currentSlot - step) / 2.0;
          high = this.currentTrend + step;
          low = previous - step;
          // Direction flips when seriesDrawn is divisible by 30% of index, rounded down and at
          // least 1. With index 20 it flips every 6th call, and with index below 4 it flips on
          // every call.
          if (this.seriesDrawn % Math.Max(1, (int)(index * 0.3)) == 0)
            this.goingUp = false;
        }
        else
        {
          double step = this.currentSlot / 2.0 * random.NextDouble();
          this.currentTrend = previous - step;
          step = (this.currentSlot - step) / 2.0;
          high = previous + step;
          low = this.currentTrend - step;
          if (this.seriesDrawn % Math.Max(1, (int)(index * 0.3)) == 0)
            this.goingUp = true;
        }

        // Open repeats the previous point's close, so consecutive points join up.
        if (hasOpenSerie)
          rgdata[dataBindingSettings.OpenSeries] = previous;

        if (hasLowSerie)
          rgdata[dataBindingSettings.LowSeries] = low;

        if (hasHighSerie)
          rgdata[dataBindingSettings.HighSeries] = high;
      }

      if (hasCloseSerie)
        rgdata[dataBindingSettings.CloseSeries] = this.currentTrend;

      // Volume is uniform in [0, 10000), independent of price.
      if (hasVolumeSerie)
        rgdata[dataBindingSettings.VolumeSeries] = random.NextDouble() * 10000.0;

      ++this.seriesDrawn;
    }

    public void SetRange(double min, double max)
    {
      this.initialPrice = min;
      this.finalPrice = max;
      // For example, min 50 and max 150 give a slot of 10.
      this.currentSlot = (max - min) / 10.0;
    }

    #endregion

    #region IGalleryDesign Members

    int IGalleryDesign.DesiredPoints
    {
      get
      {
        // Falls back to 30 sample points when the chart reports 0 points.
        return ((this.financial.Chart.Data.Points != 0) ? this.financial.Chart.Data.Points : 30);
      }
    }

    int IGalleryDesign.DesiredSeries
    {
      get
      {
        // Counts the bound price and volume series after refreshing the bindings for the chart's
        // current series count.
        int series = 0;
        dataBindingSettings.OnSeriesNumberChanged(financial.Chart.Data.Series);
        if (dataBindingSettings.HasLowSeriesData) series++;
        if (dataBindingSettings.HasHighSeriesData) series++;
        if (dataBindingSettings.HasOpenSeriesData) series++;
        if (dataBindingSettings.HasCloseSeriesData) series++;
        if (dataBindingSettings.HasVolumeSeriesData) series++;
        // With nothing bound, the defaulted binding is reset and default indices are applied for
        // three series, so the preview still gets three series.
        if (series == 0)
        {
          dataBindingSettings.ResetDefaultedBinding();
          series = 3;
          dataBindingSettings.ApplyDefaultSeriesIndices(series);
        }
        return series;
      }
    }

    /// <summary>
    /// No labels are supplied; every index gives null.
    /// </summary>
    string IGalleryDesign.GetLabel(int index)
    {
      return null;
    }

    #endregion
  }

}
