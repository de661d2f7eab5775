/*
 * Series attributes tied to a JapaneseGallery; the chart's Ambient is passed to the base only
 * while the gallery is attached, and null otherwise.
 */
using System;

namespace DravoTec.WinForms.Financial
{
	public class JapaneseSeriesAttributes : SeriesAttributes
	{
		public JapaneseSeriesAttributes()
		{
		}

		public JapaneseSeriesAttributes(JapaneseGallery gallery, int index)
			: base(gallery.IsAttached ? gallery.ParentChart.Ambient : null, index)
		{
			FinancialGallery = gallery;
			SeriesIndex = index;
		}
	}
}
