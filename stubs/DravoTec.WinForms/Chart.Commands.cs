// Stand-in for the chart core (DravoTec.WinForms): the chart's commands, toolbar, docked bars, and Export/Import.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		static readonly int[] DefaultToolBar = { 29513, 29457, 29442, -1, 29467, 29517, 29518, -1, 29522, 29453, 29456, -1, 29558 };
		static readonly string[] GalleryTypeNames = { "Lines", "Bar", "Area", "Scatter", "Pie", "Curve", "Step", "High-Low", "Surface", "Radar",
			"Cube", "Doughnut", "Pyramid", "Bubble", "Open-High-Low-Close", "Candlestick", "Contour", "Curve Area", "Gantt", "Polar" };

		CommandCollection commands;
		ChartToolBar toolBar;
		bool persistingChart;

		public event CommandUIEventHandler InternalCommand;

		public CommandCollection Commands
		{
			get
			{
				if (commands == null)
					commands = CreateCommands();
				return commands;
			}
		}

		public IToolBar ToolBar
		{
			get
			{
				EnsureToolBar();
				return toolBar;
			}
		}

		void EnsureToolBar()
		{
			if (toolBar != null)
				return;
			toolBar = new ChartToolBar(Commands);
			toolBar.Init(DefaultToolBar);
			Controls.Add(toolBar);
		}

		CommandCollection CreateCommands()
		{
			CommandCollection c = new CommandCollection();
			c.IgnoreDirty = true;
			c.Add(29513, "Copy");
			c.Add(29457, "Print");
			c.Add(29442, "Palette");
			int[] galleries = new int[GalleryTypeNames.Length];
			for (int i = 0; i < galleries.Length; i++)
				c.Add(galleries[i] = 29481 + i, GalleryTypeNames[i]);
			c.Add(29467, "Gallery", galleries).Style = CommandStyle.Selector;
			c.Add(29517, "3D");
			c.Add(29518, "Rotate");
			c.Add(29522, "Zoom");
			c.Add(29453, "Data Editor");
			c.Add(29456, "Legend Box");
			c.Add(29558, "Properties");
			c.Add(29468, "Color").Style = CommandStyle.ColorList;
			c.Add(29474, "Chart", 29467, 29442, -1, 29456, 29453, -1, 29558);
			c.IgnoreDirty = false;
			c.Execute = OnInternalCommand;
			c.PaletteColors = () => ((IContainerX)this).GetPaletteColors();
			return c;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			EnsureToolBar();
		}

		internal void OnInternalCommand(int id, int subId)
		{
			InternalCommand?.Invoke(this, new CommandUIEventArgs(id, subId));
		}

		// The command menu of an object under the mouse (a right click): the command at index commandIndex of the
		// collection, shown at location; the choice goes to the object first.
		internal void ShowCommandMenu(int commandIndex, Point location, IUIObject obj)
		{
			Command c = Commands.GetCommandAt(commandIndex);
			if (c != null)
				((ICommandCollection)Commands).ShowCommandMenu(c, 0, this, location, null, CommandMenuFlags.None, obj != null ? new CommandsEventHandler(obj.OnCommandEvent) : null);
		}

		// A bar's window docked at its edge, inside the toolbar; lay out again.
		internal void DockBar(IDockableBar bar, bool visible)
		{
			Control window = bar.Control;
			if (!Controls.Contains(window))
			{
				Controls.Add(window);
				window.BringToFront();
			}
			PerformLayout();
			Invalidate();
		}

		internal void UndockBar(IDockableBar bar)
		{
			Controls.Remove(bar.Control);
			PerformLayout();
			Invalidate();
		}

		// Saves the data, panes and gallery of the chart, then each extension that persists itself - linked extensions first,
		// each object once (galleries a linked extension saved are not saved again).
		public void Export(Stream stream)
		{
			PersistStore store = new PersistStore(true) { GetReference = GetPersistReference };
			persistingChart = true;
			try
			{
				store.Write("Chart", new ChartRecord(this));
			}
			finally
			{
				persistingChart = false;
			}
			List<object> extensions = new List<object>();
			foreach (object o in Extensions)
				if (o is IPersistable)
					extensions.Insert(o is ILinkedExtension ? CountLinked(extensions) : extensions.Count, o);
			int n = 0;
			foreach (object o in extensions)
				if (!store.WasWritten(o))
					store.Write("Extension" + n++, o);
			store.Save(stream);
		}

		static int CountLinked(List<object> list)
		{
			int n = 0;
			while (n < list.Count && list[n] is ILinkedExtension)
				n++;
			return n;
		}

		// Restores what Export saved into this chart: the data and panes, then each saved extension into the extension of its type here.
		public void Import(Stream stream)
		{
			PersistStore store = PersistStore.Load(stream);
			store.ResolveReference = ResolvePersistReference;
			store.Read("Chart", new ChartRecord(this));
			List<object> used = new List<object>();
			for (int n = 0; ; n++)
			{
				string typeName = store.GetTypeName("Extension" + n);
				if (typeName == null)
					break;
				Type type;
				try
				{
					type = PersistStore.FindType(typeName);
				}
				catch (TypeLoadException)
				{
					continue;
				}
				object target = null;
				foreach (object o in Extensions)
					if (o.GetType() == type && !used.Contains(o))
					{
						target = o;
						break;
					}
				if (target == null)
					continue;
				used.Add(target);
				store.Read("Extension" + n, target);
			}
			// The extensions read may change how the data is compacted (their compact formulas).
			if (RawValues.Compacted)
				RawValues.CommitChanges();
			UpdateLayout();
			RecalculateScale();
		}

		string GetPersistReference(object o)
		{
			if (persistingChart)
				return null;
			for (int i = 0; i < Panes.Count; i++)
			{
				if (o == Panes[i])
					return "Pane:" + i;
				if (o == Panes[i].AxisY)
					return "AxisY:" + i;
			}
			return null;
		}

		object ResolvePersistReference(string reference)
		{
			string[] parts = reference.Split(':');
			int i;
			if (parts.Length != 2 || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out i) || i < 0 || i >= Panes.Count)
				return null;
			return parts[0] == "AxisY" ? (object)Panes[i].AxisY : parts[0] == "Pane" ? Panes[i] : null;
		}

		// The chart's own part of a file: the user's data (Y per series, X), the panes, the gallery.
		sealed class ChartRecord : IPersistable
		{
			readonly Chart chart;

			public ChartRecord(Chart chart)
			{
				this.chart = chart;
			}

			void IPersistable.Serialize(bool saving, IPersistBase store)
			{
				ChartValues data = chart.RawValues;
				int series = data.Series, points = data.Points;
				store.Serialize("Series", ref series, 0);
				store.Serialize("Points", ref points, 0);
				string x = saving && data.X.HasData ? Join(data.X, 0, points) : null;
				store.Serialize("X", ref x);
				string[] y = new string[series];
				for (int s = 0; s < series; s++)
				{
					y[s] = saving ? Join(data.Y, s, points) : null;
					store.Serialize("Y" + s, ref y[s]);
				}
				double compactedBy = data.Compacted ? data.CompactedBy : 0;
				store.Serialize("CompactedBy", ref compactedBy, 0);
				int panes = chart.Panes.Count;
				store.Serialize("Panes", ref panes, 1);
				chart.Gallery = (Gallery)store.Serialize("Gallery", chart.Gallery, Gallery.Lines);
				if (!saving)
				{
					data.Clear();
					data.Series = series;
					data.Points = points;
					for (int s = 0; s < series; s++)
						Split(y[s], data.Y, s, points);
					Split(x, data.X, 0, points);
					while (chart.Panes.Count > panes)
						chart.Panes.RemoveAt(chart.Panes.Count - 1);
					while (chart.Panes.Count < panes)
						chart.Panes.Add(new Pane());
				}
				for (int i = 0; i < panes; i++)
				{
					store.Serialize("Pane" + i, chart.Panes[i], null, ObjFlags.EmbeddedSerialization);
					store.Serialize("AxisY" + i, new AxisRecord(chart.Panes[i].AxisY), null, ObjFlags.EmbeddedSerialization);
				}
				store.Serialize("AxisX", new AxisRecord(chart.AxisX), null, ObjFlags.EmbeddedSerialization);
				if (!saving)
				{
					data.CommitChanges();
					data.Compact(compactedBy);
				}
			}

			sealed class AxisRecord : IPersistable
			{
				readonly Axis axis;

				public AxisRecord(Axis axis)
				{
					this.axis = axis;
				}

				void IPersistable.Serialize(bool saving, IPersistBase store)
				{
					bool forceZero = axis.ForceZero, auto = axis.AutoScale;
					double unit = axis.ScaleUnit, min = axis.Min, max = axis.Max, step = Math.Max(axis.Step, 0);
					int decimals = axis.LabelsFormat.Decimals;
					store.Serialize("ForceZero", ref forceZero, false);
					store.Serialize("ScaleUnit", ref unit, 1);
					store.Serialize("Decimals", ref decimals, 0);
					axis.Position = (AxisPosition)store.Serialize("Position", axis.Position, AxisPosition.Near);
					axis.Style = (AxisStyles)store.Serialize("Style", axis.Style, AxisStyles.None);
					axis.LabelsFormat.Format = (AxisFormat)store.Serialize("Format", axis.LabelsFormat.Format, AxisFormat.Number);
					store.Serialize("AutoScale", ref auto, true);
					if (!auto)
					{
						store.Serialize("Min", ref min, 0);
						store.Serialize("Max", ref max, 0);
					}
					store.Serialize("Step", ref step, 0);
					if (saving)
						return;
					axis.ForceZero = forceZero;
					axis.ScaleUnit = unit;
					axis.LabelsFormat.Decimals = decimals;
					if (!auto)
					{
						axis.Min = min;
						axis.Max = max;
					}
					axis.AutoScale = auto;
					if (step > 0)
						axis.Step = step;
				}
			}

			static string Join(IDataArray array, int s, int points)
			{
				StringBuilder sb = new StringBuilder();
				for (int p = 0; p < points; p++)
					sb.Append(p > 0 ? ";" : "").Append(array[s, p].ToString("R", CultureInfo.InvariantCulture));
				return sb.ToString();
			}

			static void Split(string text, IDataArray array, int s, int points)
			{
				if (string.IsNullOrEmpty(text))
					return;
				string[] values = text.Split(';');
				for (int p = 0; p < points && p < values.Length; p++)
					array[s, p] = double.Parse(values[p], CultureInfo.InvariantCulture);
			}
		}
	}
}
