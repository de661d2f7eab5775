/*
 * Wraps a DrawingFeature as a check-box category item whose text and checked state are copied from
 * the feature once, at construction.
 */
using DravoTec.WinForms.CategBar;

namespace DravoTec.WinForms.Financial 
{
	internal class DrawingFeatureItem : CategoryItem
	{
		private DrawingFeature feature;
		internal DrawingFeatureItem(DrawingFeature feature)
		{
			this.feature = feature;
			base.Text = feature.DisplayName;
			base.CheckBox = true;
			base.Checked = feature.Visible;
			base.Picture = -1;
		}

		internal DrawingFeature GetFeature()
		{
			return this.feature;
		}
	}
}
