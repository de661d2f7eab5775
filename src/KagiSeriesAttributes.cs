/*
 * Subclass of JapaneseSeriesAttributes that adds no members; both constructors pass straight to
 * the base ones.
 */
using System;

namespace DravoTec.WinForms.Financial
{
	public class KagiSeriesAttributes : JapaneseSeriesAttributes
	{
		public KagiSeriesAttributes()
		{
		}

		public KagiSeriesAttributes(JapaneseGallery gallery, int index)
			: base(gallery, index)
		{
		}
	}
}
