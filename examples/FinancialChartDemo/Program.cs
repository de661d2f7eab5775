/*
 * Loads a CSV of dated price rows into a chart, one point per row after the header, and shows it
 * in a form with the financial extension attached.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Financial;

namespace FinancialChartDemo
{
	static class Program
	{
		// Series in the order the extension binds five series by default: Low, Open, Close, High, Volume.
		static readonly int[] columns = { 3, 1, 4, 2, 5 };

		[STAThread]
		static void Main(string[] args)
		{
			string[] lines = File.ReadAllLines(args.Length > 0 ? args[0] : "sample.csv");
			Chart chart = new Chart { Dock = DockStyle.Fill };
			chart.Data.Series = columns.Length;
			chart.Data.Points = lines.Length - 1;
			for (int p = 1; p < lines.Length; p++)
			{
				string[] fields = lines[p].Split(',');
				// Dates are stored as OLE Automation doubles in the first X row.
				chart.Data.X[0, p - 1] = DateTime.Parse(fields[0], CultureInfo.InvariantCulture).ToOADate();
				for (int s = 0; s < columns.Length; s++)
				{
					// columns[s] picks the CSV field for series s, so series 0 reads field 3.
					chart.Data.Y[s, p - 1] = double.Parse(fields[columns[s]], CultureInfo.InvariantCulture);
				}
			}
			chart.Data.CommitChanges();
			chart.AxisY.LabelsFormat.Decimals = 2;

			Form form = new Form { Text = "Financial chart", Width = 1000, Height = 700 };
			form.Controls.Add(chart);
			Financial financial = new Financial { Chart = chart };
			Application.Run(form);
		}
	}
}
