/*
 * Holds the user-facing settings for two data modes of a financial chart, compression and
 * intraday, and pushes every change into the owning Financial object so its gallery recalculates
 * or reconverts data. Both settings classes store a back-reference to their owner, supplied by the
 * internal constructor or SetOwner, which property setters dereference, so the owner must be set
 * before those setters run. Serialize reads and writes fields directly, so loading does not
 * trigger compaction or refresh. Several IValueSeries implementations return indexed values from
 * nothing, a data array, or a callback, each falling back to 1e+108 when no value is available. A
 * static holder shares one Hashtable across the process.
 */
namespace DravoTec.WinForms.Financial
{
  [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
  public sealed class CompressionSettings : DravoTec.WinForms.Internal.IPersistable
  {
    public CompressionSettings()
    {
    }
    internal CompressionSettings(DravoTec.WinForms.Financial.Financial owner)
    {
      this.financial = owner;
    }
    internal void SetOwner(DravoTec.WinForms.Financial.Financial owner)
    {
      this.financial = owner;
    }
    /// <summary>
    /// Refreshes the gallery first, then either compacts the chart data with the step of the
    /// current Interval or undoes a previous compaction.
    /// </summary>
    internal void ApplyCompaction(bool compact)
    {
      this.RefreshCompression();
      if(compact)
      {
        this.financial.Chart.Data.Compact(this.Step);
      }
      else
      {
        this.financial.Chart.Data.UndoCompact();
      }
    }
    /// <summary>
    /// Only notifies the gallery when the owner is zoomed, attached, and its gallery is a
    /// FinancialGallery; otherwise it does nothing.
    /// </summary>
    internal void RefreshCompression()
    {
      if(this.financial.IsZoomed)
      {
        if(this.financial.IsAttached)
        {
          if(this.financial.Chart.GalleryAttributes is DravoTec.WinForms.Financial.FinancialGallery)
          {
            ((DravoTec.WinForms.Financial.FinancialGallery)this.financial.Chart.GalleryAttributes).OnSeriesChanged();
          }
        }
      }
    }
    [System.ComponentModel.DefaultValue(false)]
    public bool Enabled
    {
      get
      {
        return this.enabled;
      }
      // Changes are ignored when the value is unchanged. Disabling resets Interval to Year;
      // enabling discards intraday data first when intraday mode is on, since the two modes are
      // not kept together. Compaction is then applied or undone before the whole gallery is
      // recalculated.
      set
      {
        if(value != this.enabled)
        {
          this.enabled = value;
          if(!(value))
          {
            this.interval = DravoTec.WinForms.Financial.Compression.Year;
          }
          else
          {
            if(this.financial.IntraDay.Enabled)
            {
              this.financial.ClearIntraDayData();
            }
          }
          this.ApplyCompaction(value);
          this.financial.Gallery.RecalculateAll();
        }
      }
    }
    [System.ComponentModel.DefaultValue(DravoTec.WinForms.Financial.Compression.Year)]
    public DravoTec.WinForms.Financial.Compression Interval
    {
      get
      {
        return this.interval;
      }
      set
      {
        // While compression is disabled the new interval is only stored; while enabled the data is
        // compacted again with the new step.
        if(this.interval != value)
        {
          this.interval = value;
          if(this.Enabled)
          {
            this.ApplyCompaction(true);
          }
        }
      }
    }
    internal double Step
    {
      // Compression values map to steps at value minus one, so a value of 1 reads steps[0] (365);
      // any value outside 1 to steps.Length yields 0.
      get
      {
        int index = ((int)this.interval) - 1;
        if(index >= 0)
        {
          if(index < steps.Length)
          {
            return steps[index];
          }
        }
        return 0;
      }
      // Setting a step selects the interval whose entry matches exactly; a value not in the table
      // falls back to Year, and 0 disables compression. Unlike the Enabled and Interval setters,
      // this neither compacts nor undoes compaction, and it recalculates the gallery only when the
      // enabled state flips.
      set
      {
        bool wasEnabled;
        int i;
        int index = ((int)this.interval) - 1;
        if(steps[index] == value)
        {
          return;
        }
        this.RefreshCompression();
        wasEnabled = this.enabled;
        if(value != 0)
        {
          this.enabled = true;
          for(i = 0; i < steps.Length; i++)
          {
            if(steps[i] == value)
            {
              this.interval = (DravoTec.WinForms.Financial.Compression)(i + 1);
              break;
            }
          }
          if(i == steps.Length)
          {
            this.interval = DravoTec.WinForms.Financial.Compression.Year;
          }
        }
        else
        {
          this.enabled = false;
        }
        if(wasEnabled != this.enabled)
        {
          this.financial.Gallery.RecalculateAll();
        }
      }
    }
    /// <summary>
    /// The same call both saves and loads: persist.Serialize returns the value to keep, which is
    /// written straight back into the fields.
    /// </summary>
    void DravoTec.WinForms.Internal.IPersistable.Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase persist)
    {
      this.interval = (DravoTec.WinForms.Financial.Compression)(persist.Serialize("Interval", (System.Enum)this.interval, (System.Enum)DefaultInterval));
      persist.Serialize("Enabled", ref this.enabled, false);
    }
    private const DravoTec.WinForms.Financial.Compression DefaultInterval = DravoTec.WinForms.Financial.Compression.Year;
    private bool enabled;
    private DravoTec.WinForms.Financial.Financial financial;
    private DravoTec.WinForms.Financial.Compression interval = DravoTec.WinForms.Financial.Compression.Year;
    /// <summary>
    /// Indexed by Compression value minus one; the Step getter and setter both depend on this
    /// order.
    /// </summary>
    private static double[] steps = new double[]{365, 90, 30, 7, 1, 0.04166666666666666666666666666666666666667, 0.02083333333333333333333333333333333333333, 0.01041666666666666666666666666666666666667, 0.006944444444444444444444444444444444444444, 0.003472222222222222222222222222222222222222, 0.0006944444444444444444444444444444444444444};
  }
}
namespace DravoTec.WinForms.Financial
{
  [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
  public sealed class IntraDaySettings : DravoTec.WinForms.Internal.IPersistable
  {
    public IntraDaySettings()
    {
    }
    internal IntraDaySettings(DravoTec.WinForms.Financial.Financial owner)
    {
      this.financial = owner;
    }
    internal void SetOwner(DravoTec.WinForms.Financial.Financial owner)
    {
      this.financial = owner;
    }
    internal void Refresh()
    {
      this.ApplyChanges(false);
    }
    /// <summary>
    /// Always flags the chart data for recalculation when attached; the gallery is notified and its
    /// data reconverted only when intraday mode is enabled or force is true, so Refresh on a
    /// disabled instance just sets the flag.
    /// </summary>
    internal void ApplyChanges(bool force)
    {
      if(this.financial != null && this.financial.IsAttached)
      {
        this.financial.ChartData.NeedsRecalc = true;
        if((this.enabled || force) && this.financial.Chart.GalleryAttributes is DravoTec.WinForms.Financial.FinancialGallery)
        {
          ((DravoTec.WinForms.Financial.FinancialGallery)this.financial.Chart.GalleryAttributes).OnSeriesChanged();
          ((DravoTec.WinForms.Internal.IGalleryTypeEx)this.financial.Chart.GalleryAttributes).ConvertData(0);
        }
      }
    }
    internal DravoTec.WinForms.Financial.IntraDayType IntraDayType
    {
      get
      {
        return this.intraDayType;
      }
      set
      {
        this.intraDayType = value;
      }
    }
    internal double GetCloseTime(DravoTec.WinForms.Financial.MarketTime time)
    {
      // For named times the close time is the enum's integer value times 0.0208333, e.g. a value
      // of 2 gives 0.0416667; Custom returns the stored custom time instead.
      if(time == DravoTec.WinForms.Financial.MarketTime.Custom)
      {
        return this.customCloseTime;
      }
      else
      {
        return (int)time * 0.02083333333333333333333333333333333333333;
      }
    }
    [System.ComponentModel.DefaultValue(false)]
    public bool Enabled
    {
      get
      {
        return this.enabled;
      }
      set
      {
        // Turning the mode off clears intraday data and forces reconversion, because a plain
        // Refresh would skip the gallery while enabled is false.
        this.enabled = value;
        if(value)
        {
          this.Refresh();
        }
        else
        {
          this.financial.ClearIntraDayData();
          this.ApplyChanges(true);
        }
      }
    }
    [System.ComponentModel.DefaultValue(0.687499999964)]
    [System.ComponentModel.Browsable(false)]
    public double CustomMarketCloseTime
    {
      get
      {
        return this.customCloseTime;
      }
      // Values above 1 keep only their fractional part, e.g. 2.75 becomes 0.75; values at or below
      // 1 are stored as given. Assigning a value also switches MarketCloseTime to Custom.
      set
      {
        if(value > 1)
        {
          this.customCloseTime = value - (int)value;
        }
        else
        {
          this.customCloseTime = value;
        }
        this.marketCloseTime = DravoTec.WinForms.Financial.MarketTime.Custom;
        this.Refresh();
      }
    }
    [System.ComponentModel.DefaultValue(DravoTec.WinForms.Financial.MarketTime.FourThirtyPM)]
    public DravoTec.WinForms.Financial.MarketTime MarketCloseTime
    {
      get
      {
        return this.marketCloseTime;
      }
      set
      {
        // The custom time is recomputed from the chosen time; choosing Custom leaves it unchanged,
        // because GetCloseTime then returns the current custom value.
        this.marketCloseTime = value;
        this.customCloseTime = this.GetCloseTime(value);
        this.Refresh();
      }
    }
    public double Step
    {
      get
      {
        // Unlike CompressionSettings.Step, this indexes the table directly by the interval's
        // integer value with no offset.
        return steps[(int)this.interval];
      }
    }
    [System.ComponentModel.DefaultValue(DravoTec.WinForms.Financial.IntraDayInterval.Min30)]
    public DravoTec.WinForms.Financial.IntraDayInterval Interval
    {
      get
      {
        return this.interval;
      }
      set
      {
        if(this.Interval != value)
        {
          this.interval = value;
          this.Refresh();
        }
      }
    }
    /// <summary>
    /// MarketTime is read before MarketCloseTime, and the custom time's default is derived from
    /// FourThirtyPM via GetCloseTime.
    /// </summary>
    void DravoTec.WinForms.Internal.IPersistable.Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase persist)
    {
      this.intraDayType = (DravoTec.WinForms.Financial.IntraDayType)(persist.Serialize("IntraDayType", (System.Enum)this.intraDayType, (System.Enum)DravoTec.WinForms.Financial.IntraDayType.SingleDay));
      this.marketCloseTime = (DravoTec.WinForms.Financial.MarketTime)(persist.Serialize("MarketTime", (System.Enum)this.marketCloseTime, (System.Enum)DravoTec.WinForms.Financial.MarketTime.FourThirtyPM));
      persist.Serialize("MarketCloseTime", ref this.customCloseTime, this.GetCloseTime(DravoTec.WinForms.Financial.MarketTime.FourThirtyPM));
      this.interval = (DravoTec.WinForms.Financial.IntraDayInterval)(persist.Serialize("IntraDayInterval", (System.Enum)this.interval, (System.Enum)DravoTec.WinForms.Financial.IntraDayInterval.Min30));
      persist.Serialize("Enabled", ref this.enabled, false);
    }
    private DravoTec.WinForms.Financial.IntraDayType intraDayType;
    private DravoTec.WinForms.Financial.IntraDayInterval interval = DravoTec.WinForms.Financial.IntraDayInterval.Min30;
    private double customCloseTime = 0.687499999964;
    private bool enabled;
    private DravoTec.WinForms.Financial.Financial financial;
    private DravoTec.WinForms.Financial.MarketTime marketCloseTime = DravoTec.WinForms.Financial.MarketTime.FourThirtyPM;
    /// <summary>
    /// Indexed directly by IntraDayInterval value; the order must match that enumeration.
    /// </summary>
    private static double[] steps = new double[]{0.08333333333333333333333333333333333333333, 0.04166666666666666666666666666666666666667, 0.03125, 0.02083333333333333333333333333333333333333, 0.01388888888888888888888888888888888888889, 0.01041666666666666666666666666666666666667, 0.006944444444444444444444444444444444444444, 0.003472222222222222222222222222222222222222};
  }
}
namespace DravoTec.WinForms.Financial
{
  /// <summary>
  /// Stands for a series with no data: every index yields the fallback value 1e+108.
  /// </summary>
  internal class MissingValueSeries : DravoTec.WinForms.Financial.IValueSeries
  {
    public MissingValueSeries()
    {
    }
    public double GetValue(int index)
    {
      return 1e+108;
    }
  }
}
namespace DravoTec.WinForms.Financial
{
  internal class DataArrayValueSeries : DravoTec.WinForms.Financial.IValueSeries
  {
    public DataArrayValueSeries(DravoTec.WinForms.Internal.IDataArrayEx data, int count, int series)
    {
      this.data = data;
      this.count = count;
      this.series = series;
    }
    /// <summary>
    /// Returns the stored value only when the series number lies in [0, data.Data.Series) and the
    /// index in [0, count); count comes from the constructor, not from the array. Any other case,
    /// including a null array, yields 1e+108.
    /// </summary>
    public double GetValue(int index)
    {
      if(this.data != null)
      {
        if(this.series >= 0)
        {
          if(this.series < this.data.Data.Series)
          {
            if(index >= 0)
            {
              if(index < this.count)
              {
                return this.data[this.series, index];
              }
            }
          }
        }
      }
      return 1e+108;
    }
    private DravoTec.WinForms.Internal.IDataArrayEx data;
    private int count;
    private int series;
  }
}
namespace DravoTec.WinForms.Financial
{
  internal class CallbackValueSeries : DravoTec.WinForms.Financial.IValueSeries
  {
    public CallbackValueSeries(DravoTec.WinForms.Financial.TryGetValueHandler handler, object[] args)
    {
      this.handler = handler;
      this.args = args;
    }
    /// <summary>
    /// Negative indices never reach the handler. The handler receives this series and the
    /// constructor's args, and when it returns false the result is 1e+108.
    /// </summary>
    public double GetValue(int index)
    {
      double value;
      if(this.handler != null)
      {
        if(index >= 0)
        {
          if(this.handler(index, this, out value, this.args))
          {
            return value;
          }
        }
      }
      return 1e+108;
    }
    private DravoTec.WinForms.Financial.TryGetValueHandler handler;
    private object[] args;
  }
}
namespace DravoTec.WinForms.Financial
{
  /// <summary>
  /// Keeps one process-wide Hashtable in a static field; it stays null until SetDrawingTypes runs,
  /// and SetDrawingTypes replaces the reference rather than merging entries.
  /// </summary>
  internal class SharedState
  {
    public static System.Collections.Hashtable GetDrawingTypes()
    {
      return drawingTypes;
    }
    public static void SetDrawingTypes(System.Collections.Hashtable table)
    {
      drawingTypes = table;
    }
    private static System.Collections.Hashtable drawingTypes;
  }
}
