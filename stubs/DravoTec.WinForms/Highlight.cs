// Stand-in for the chart core (DravoTec.WinForms): highlighting of a series (dims the others).
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal.Highlight
{
	public enum HighlightModes
	{
		None = 0,
		Highlight = 1,
	}

	public enum HighlightType
	{
		Series,
		Point,
	}

	public enum HighlightState
	{
		Normal,
		Highlighted,
		Dimmed,
	}

	public class SeriesPointInfo
	{
		public int Series { get; set; } = -1;
		public int Point { get; set; } = -1;
	}

	public class SeriesPointResolver
	{
		public SeriesPointResolver(Chart chart, int series, int point)
		{
			Chart = chart;
			Series = series;
			Point = point;
		}

		public Chart Chart { get; }
		public int Series { get; }
		public int Point { get; }
	}

	public class HighlightEventArgs : EventArgs
	{
		public SeriesPointResolver Resolver { get; set; }
	}

	public class HighlightManager
	{
		// The highlighted series, -1 when nothing is highlighted.
		internal int Series = -1;
		HighlightState lastState;

		public HighlightState GetState(HighlightType type, SeriesPointInfo info)
		{
			lastState = Series < 0 ? HighlightState.Normal : info.Series == Series ? HighlightState.Highlighted : HighlightState.Dimmed;
			return lastState;
		}

		public void ApplyHighlight(AttributesBase attributes)
		{
			ApplyHighlight(attributes, lastState);
		}

		internal static void ApplyHighlight(AttributesBase attributes, HighlightState state)
		{
			if (attributes != null && state == HighlightState.Dimmed)
			{
				Color c = attributes.color;
				attributes.color = Color.FromArgb(c.A, (c.R + 3 * 255) / 4, (c.G + 3 * 255) / 4, (c.B + 3 * 255) / 4);
			}
		}
	}
}
