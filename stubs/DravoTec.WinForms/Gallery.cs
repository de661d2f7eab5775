// Stand-in for the chart core (DravoTec.WinForms): the protocol through which the chart drives a gallery.
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public interface IGalleryType
	{
		void Reset();
		int GetNumSeries(int nGallery);
		GalleryProp GetProperties(int nGallery);
		object GetAttr(int nGallery, GalleryAttribute nAttr, object param, PaintMarkBase pms);
		void Paint(int nGallery, PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint);
	}

	public interface IGalleryTypeEx : IGalleryType
	{
		void Activate(int nGallery, bool bActivate, int nSeriesActive, IDualData chartData);
		bool CanActivate(int nGallery, int nSeries);
		bool ConvertData(int nGallery);
		bool ScaleResize(int nGallery, IGraphicsEx gx, ref Rectangle pRect, bool printing);
		void OverrideWizardValidation(ValidationInfo validationInfo);
	}

	public interface IPaintX
	{
		bool PaintBackground(IGraphicsEx gx, Rectangle r, bool printing, int nLogicalX, int nLogicalY);
		bool PaintBefore(IGraphicsEx gx, Rectangle r, bool printing, int nLogicalX, int nLogicalY);
		bool PaintRecalc(IGraphicsEx gx, Rectangle r, bool printing);
		bool PaintAfter(IGraphicsEx gx, Rectangle r, bool printing, int nLogicalX, int nLogicalY);
	}

	public interface IMouseX
	{
		bool MouseDown(MouseEventArgs e);
		bool MouseMove(MouseEventArgs e);
		bool MouseUp(MouseEventArgs e);
	}

	public interface IGalleryTypeHitTest
	{
		bool HitTest(int gallery, PaintMarkBase pms, int x, int y, out IUIObject obj);
	}

	public enum HitType
	{
		None,
		MoreMenu,
	}

	public enum UIValue
	{
		FillColor,
	}

	public enum UIString
	{
		Name,
	}

	public interface IUIObject
	{
		HitType HitType { get; }
		object ContextData { get; }
		object GetValue(UIValue valueType);
		bool MouseTrack(int x, int y);
		int GetCommandMenu();
		void OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled);
		string GetString(UIString stringType);
	}

	public interface IContainerX
	{
		Rectangle PlotArea { get; }
		object Window { get; }
		int Flags { get; }
		CommandCollection Commands { get; }
		bool ValidateSeriesGallery { get; set; }
		IGalleryType GetGalleryObj(Gallery gallery);
		AttributesBase GetAttributesBase(int series, int point, object reserved);
		Color[] GetPaletteColors();
		void AddBar(IDockableBar bar, bool visible);
		void RemoveBar(IDockableBar bar);
	}
}
