using DravoTec.WinForms.CategBar;

namespace DravoTec.WinForms.Financial 
{
	internal class DrawingFeatureItem : CategoryItem
	{
		private DrawingFeature feature;
		internal DrawingFeatureItem(DrawingFeature value)
		{
			this.feature = value;
			base.Text = value.DisplayName;
			base.CheckBox = true;
			base.Checked = value.Visible;
			base.Picture = -1;
		}

		internal DrawingFeature GetFeature()
		{
			return this.feature;
		}
	}
}
