using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// libgdiplus under Mono is not safe for painting from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DravoTec.WinForms.Financial.Tests
{
	// Builds a chart with known daily prices, the way the example does, and attaches the extension.
	static class ChartFixture
	{
		// Rows of Low, Open, Close, High, Volume: the default binding order for five series.
		public static Chart Create(double[][] rows, int seriesCount = 5)
		{
			Chart chart = new Chart();
			// Series and points are sized before any value is written.
			chart.Data.Series = seriesCount;
			chart.Data.Points = rows.Length;
			// A Monday, so whole weeks start at bars 0 and 7.
			DateTime day = new DateTime(2026, 1, 5);
			for (int p = 0; p < rows.Length; p++)
			{
				chart.Data.X[0, p] = day.AddDays(p).ToOADate();
				for (int s = 0; s < seriesCount; s++)
				{
					// Only the first seriesCount columns are read, so every row needs at least
					// that many.
					chart.Data.Y[s, p] = rows[p][s];
				}
			}
			chart.Data.CommitChanges();
			return chart;
		}

		// A steady series of n days: open = 10 + p, close = open + 1, low = open - 1, high = close + 1, volume = 100 * (p + 1).
		public static double[][] Rising(int n)
		{
			double[][] rows = new double[n][];
			for (int p = 0; p < n; p++)
			{
				double open = 10 + p;
				rows[p] = new double[] { open - 1, open, open + 1, open + 2, 100 * (p + 1) };
			}
			return rows;
		}

		public static Financial Attach(Chart chart)
		{
			// Assigning Chart is what attaches the extension.
			return new Financial { Chart = chart };
		}

		// What a toolbar click does: the chart raises InternalCommand with the merged ids.
		public static void Command(Financial financial, FinCommandID id, int subId = 0)
		{
			// subId carries a chosen item; ShowPricesAs passes the chart id of the picked display.
			typeof(Chart).GetMethod("OnInternalCommand", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(financial.Chart, new object[] { financial.CommandHandler.ToCommandId(id), subId });
		}

		// A mouse event as the window system hands it to the control ("OnMouseDown", "OnMouseMove", "OnMouseUp").
		public static void Mouse(Control control, string method, MouseButtons button, int x, int y)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
		}
	}
}
