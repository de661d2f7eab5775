// Stand-in for the chart core (DravoTec.WinForms): the legend protocol and the per-item legend attributes.
using System.Collections.Generic;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	public interface ILegendBoxItem
	{
	}

	public interface ILegendItem : ILegendBoxItem
	{
		PointAttributes Attributes { get; }
	}

	public interface ILegendBoxItemCollection
	{
	}

	public interface ILegendItemCollection
	{
		bool ShowInLegend { get; }
		int CountVisible();
		bool HasKeyLegends { get; }
		bool DrawLine(PaintMarkBase pms);
		void BeforeLoop(PaintMarkBase pms, bool shadow, bool realRender, ref bool exit);
		void AfterLoop(PaintMarkBase pms);
		bool NextItem(PaintMarkBase pms, bool shadow, out string key, out string text, out ILegendBoxItem mimic, out int index);
		Size GetTextExtent(IGraphicsEx g, Font font, out bool terminated, out Size glyphSize);
		bool GetHighlightArgs(Chart chart, int index, HighlightEventArgs args);
		ILabelCollection Labels { get; }
	}
}

namespace DravoTec.WinForms
{
	public class LegendItemAttributes
	{
		public int OrderIndex { get; set; }
		public bool Visible { get; set; } = true;
	}

	public class LegendItemAttributesCollection
	{
		readonly Dictionary<object, LegendItemAttributes> items = new Dictionary<object, LegendItemAttributes>();
		readonly Dictionary<KeyValuePair<ILegendBoxItemCollection, int>, LegendItemAttributes> subItems = new Dictionary<KeyValuePair<ILegendBoxItemCollection, int>, LegendItemAttributes>();

		public LegendItemAttributes this[object collection]
		{
			get { return Get(items, collection); }
			set { Set(items, collection, value); }
		}

		public LegendItemAttributes this[ILegendBoxItemCollection collection, int index]
		{
			get { return Get(subItems, new KeyValuePair<ILegendBoxItemCollection, int>(collection, index)); }
			set { Set(subItems, new KeyValuePair<ILegendBoxItemCollection, int>(collection, index), value); }
		}

		internal LegendItemAttributes Find(object collection, int index)
		{
			LegendItemAttributes a;
			if (collection is ILegendBoxItemCollection c && index >= 0)
				subItems.TryGetValue(new KeyValuePair<ILegendBoxItemCollection, int>(c, index), out a);
			else
				items.TryGetValue(collection, out a);
			return a;
		}

		static LegendItemAttributes Get<T>(Dictionary<T, LegendItemAttributes> d, T key)
		{
			LegendItemAttributes a;
			if (!d.TryGetValue(key, out a))
				d[key] = a = new LegendItemAttributes();
			return a;
		}

		static void Set<T>(Dictionary<T, LegendItemAttributes> d, T key, LegendItemAttributes value)
		{
			if (value == null)
				d.Remove(key);
			else
				d[key] = value;
		}
	}
}
