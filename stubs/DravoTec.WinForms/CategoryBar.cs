// Stand-in for the chart core (DravoTec.WinForms): the category bar - a dockable bar of categories, each a caption and a client (a list of items or a hosted control).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.CategBar.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.CategBar.Internal
{
	public interface ICategoryBar : IDockableBar
	{
		object OwnerExtension { get; set; }
	}

	[Flags]
	public enum CategoryFlags
	{
		None = 0
	}

	[Flags]
	public enum CategoryStates
	{
		None = 0,
		Activated = 1
	}

	public interface ICategory
	{
		Rectangle Bounds { get; set; }
		Font Font { get; }
		void Paint(IGraphicsEx graphics, Rectangle rectangle, ColorButton colorButton);
		CategoryFlags Flags { get; }
		ICategoryBarPainter Painter { get; set; }
		void Activate(ICategoryBar bar, CategoryStates states, bool redraw);
		Size CalcMinSize(IGraphicsEx graphics);
		Category Category { get; set; }
		void UpdateSize();
	}

	public interface ICategoryBarPainter
	{
		void PaintSeparator(IGraphicsEx graphics, ColorButton colorButton, Rectangle rectangle, int y, bool etched);
		int Flags { get; }
		Size SeparatorSize { get; }
	}

	// The colours the bar paints with.
	public class ColorButton
	{
		public Color Face { get; set; } = SystemColors.Control;
		public Color Text { get; set; } = SystemColors.ControlText;
		public Color Shadow { get; set; } = SystemColors.ControlDark;
		public Color Light { get; set; } = SystemColors.ControlLightLight;
		public Color Highlight { get; set; } = SystemColors.Highlight;
		public Color HighlightText { get; set; } = SystemColors.HighlightText;
		public Color Link { get; set; } = Color.Blue;
	}

	sealed class CategoryBarPainter : ICategoryBarPainter
	{
		public void PaintSeparator(IGraphicsEx graphics, ColorButton colorButton, Rectangle rectangle, int y, bool etched)
		{
			using (Pen dark = new Pen(colorButton.Shadow))
			using (Pen light = new Pen(colorButton.Light))
			{
				graphics.DrawLine(dark, rectangle.Left + 4, y, rectangle.Right - 4, y);
				if (etched)
					graphics.DrawLine(light, rectangle.Left + 4, y + 1, rectangle.Right - 4, y + 1);
			}
		}

		public int Flags { get { return 0; } }
		public Size SeparatorSize { get { return new Size(0, 2); } }
	}

	// The metrics and state of painting a list's items.
	public class CategoryPaint
	{
		internal const int CheckSize = 13;
		internal IGraphicsEx Graphics;
		internal Font Font;
		internal Size IconSize;
		internal int RowHeight;
		readonly CategoryListMode mode;

		[Flags]
		public enum PaintFlags
		{
			None = 0,
			BackColor = 1
		}

		public CategoryPaint(CategoryList list, CategoryListMode mode)
		{
			List = list;
			this.mode = mode;
			ImageGap = 4;
		}

		public Size SizeImageExtra { get; set; }
		public int ImageGap { get; set; }
		public CategoryList List { get; set; }
		public Rectangle Rectangle { get; set; }
		public ICategoryBarPainter Painter { get; set; }
		internal bool Fill { get { return mode == CategoryListMode.Fill; } }

		internal CategoryBar Bar { get { return List != null && List.Category != null ? List.Category.Bar : null; } }

		internal void Recalc()
		{
			CategoryBar bar = Bar;
			Font = List != null && ((ICategory)List).Font != null ? ((ICategory)List).Font : bar != null && bar.Window != null ? bar.Window.Font : Control.DefaultFont;
			int frame = bar != null && bar.ImageSmall != null ? bar.ImageSmall.Height : 16;
			IconSize = new Size(frame + SizeImageExtra.Width, frame + SizeImageExtra.Height);
			RowHeight = Math.Max(Math.Max(Font.Height, IconSize.Height), CheckSize) + 4;
		}

		public void BeginPaint(IGraphicsEx graphics, CategoryList list, Rectangle rectangle)
		{
			Graphics = graphics;
			if (list != null)
				List = list;
			if (!rectangle.IsEmpty)
				Rectangle = rectangle;
			Recalc();
		}

		public void EndPaint(IGraphicsEx graphics)
		{
			Graphics = null;
		}

		public Rectangle GetIconRect(Point location, CategoryItem item)
		{
			if (RowHeight == 0)
				Recalc();
			int x = location.X + 2 + (item.CheckBox ? CheckSize + ImageGap : 0);
			return new Rectangle(x, location.Y + (RowHeight - IconSize.Height) / 2, IconSize.Width, IconSize.Height);
		}

		internal Rectangle GetCheckRect(Point location)
		{
			return new Rectangle(location.X + 2, location.Y + (RowHeight - CheckSize) / 2, CheckSize, CheckSize);
		}
	}
}

namespace DravoTec.WinForms.CategBar
{
	public enum CategoryListMode
	{
		List,
		Fill
	}

	public enum CategoryEvent
	{
		Selected,
		Checked,
		LinkClicked
	}

	public class CategoryEventArgs : EventArgs
	{
		public CategoryEventArgs(CategoryEvent categoryEvent, Category category, object categoryObject)
		{
			CategoryEvent = categoryEvent;
			Category = category;
			CategoryObject = categoryObject;
		}

		public CategoryEvent CategoryEvent { get; }
		public Category Category { get; }
		public object CategoryObject { get; }
	}

	public delegate void CategoryEventHandler(object sender, CategoryEventArgs e);

	public class CategoryItem
	{
		string text;
		bool isChecked;
		internal Point location;
		internal int height;

		[Flags]
		public enum Flags
		{
			None = 0,
			Control = 1
		}

		public enum Click
		{
			None,
			Item,
			CheckBox,
			Link
		}

		public string Text
		{
			get { return text; }
			set { text = value; Invalidate(); }
		}

		public bool Checked
		{
			get { return isChecked; }
			set { isChecked = value; Invalidate(); }
		}

		public bool CheckBox { get; set; }
		public int Picture { get; set; } = -1;
		public bool Selectable { get; set; } = true;
		public CategoryList List { get; internal set; }
		public Point Location { get { return location; } }
		public Flags StateFlags { get; set; }
		public CategoryPaint.PaintFlags ListPaintFlags { get; set; }

		void Invalidate()
		{
			CategoryBar bar = List != null && List.Category != null ? List.Category.Bar : null;
			if (bar != null)
				bar.Invalidate();
		}

		protected internal virtual void UpdatePaint(CategoryPaint paint, bool force)
		{
			RecalcPaint(paint, false, force);
		}

		protected void RecalcPaint(CategoryPaint paint, bool paintOnly, bool force)
		{
			if (force || paint.RowHeight == 0)
				paint.Recalc();
		}

		protected internal virtual Click DetectMouseClick(Point point, Point location, CategoryPaint paint)
		{
			return DetectMouse(point, location, paint);
		}

		protected Click DetectMouse(Point point, Point location, CategoryPaint paint)
		{
			Rectangle row = new Rectangle(location.X, location.Y, paint.Rectangle.Width, paint.RowHeight);
			if (!row.Contains(point))
				return Click.None;
			if (CheckBox && paint.GetCheckRect(location).Contains(point))
				return Click.CheckBox;
			return (StateFlags & Flags.Control) != 0 ? Click.Link : Click.Item;
		}

		protected internal virtual int GetItemHeight(CategoryPaint paint, int width, bool recalc)
		{
			return GetHeight(paint, width, recalc);
		}

		protected int GetHeight(CategoryPaint paint, int width, bool recalc)
		{
			if (recalc || paint.RowHeight == 0)
				paint.Recalc();
			return paint.RowHeight;
		}

		protected internal virtual int PaintItem(IGraphicsEx graphics, Point location, int size, bool highlighted, CategoryPaint paint, ColorButton colorButton, CategoryPaint.PaintFlags flags)
		{
			return Paint(graphics, location, size, highlighted, paint, colorButton, flags);
		}

		// Paints the row at location, size wide: check box, picture, text; returns its height.
		protected int Paint(IGraphicsEx graphics, Point location, int size, bool highlighted, CategoryPaint paint, ColorButton colorButton, CategoryPaint.PaintFlags flags)
		{
			if (paint.RowHeight == 0)
				paint.Recalc();
			Graphics g = graphics.Graphics;
			Rectangle row = new Rectangle(location.X, location.Y, size, paint.RowHeight);
			Rectangle icon = paint.GetIconRect(location, this);
			int textX = Picture >= 0 || paint.Fill ? icon.Right + paint.ImageGap : icon.Left;
			bool link = (StateFlags & Flags.Control) != 0;
			if ((flags & CategoryPaint.PaintFlags.BackColor) != 0)
				using (Brush b = new SolidBrush(colorButton.Light))
					g.FillRectangle(b, row);
			if (highlighted)
			{
				Rectangle back = List != null && List.ShowFullRow ? row : Rectangle.FromLTRB(textX - 2, row.Top, row.Right, row.Bottom);
				using (Brush b = new SolidBrush(colorButton.Highlight))
					g.FillRectangle(b, back);
			}
			if (CheckBox)
				ControlPaint.DrawCheckBox(g, paint.GetCheckRect(location), Checked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Normal | ButtonState.Flat);
			CategoryBar bar = paint.Bar;
			if (Picture >= 0 && bar != null && bar.ImageSmall != null)
				CategoryBar.DrawFrame(g, bar.ImageSmall, Picture, icon);
			using (Font font = link ? new Font(paint.Font, FontStyle.Underline) : null)
			using (Brush b = new SolidBrush(highlighted ? colorButton.HighlightText : link ? colorButton.Link : colorButton.Text))
			using (StringFormat sf = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
				g.DrawString(Text ?? "", font ?? paint.Font, b, Rectangle.FromLTRB(textX, row.Top, row.Right, row.Bottom), sf);
			return paint.RowHeight;
		}
	}

	public class CategoryItems : IEnumerable
	{
		readonly List<CategoryItem> items = new List<CategoryItem>();
		readonly CategoryList list;

		internal CategoryItems(CategoryList list)
		{
			this.list = list;
		}

		public int Count { get { return items.Count; } }
		public CategoryItem this[int index] { get { return items[index]; } }

		public void Add(CategoryItem item)
		{
			item.List = list;
			items.Add(item);
			list.Changed();
		}

		public void RemoveAt(int index)
		{
			items[index].List = null;
			items.RemoveAt(index);
			if (list.SelectedIndex >= items.Count)
				list.SelectedIndex = items.Count - 1;
			list.Changed();
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	// A category's client that lists items, one row each, from ScrollPosition on.
	public class CategoryList : ICategory
	{
		int selectedIndex = -1, scrollPosition;
		Rectangle bounds;
		CategoryPaint paint;

		public CategoryList()
		{
			Items = new CategoryItems(this);
		}

		public CategoryListMode Mode { get; set; }
		public bool ShowSelected { get; set; }
		public bool ShowFullRow { get; set; }
		public CategoryItems Items { get; }
		public int InterIconGap { get { return 4; } }
		internal Category Category { get; private set; }
		internal ICategoryBarPainter Painter { get; private set; }

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set { selectedIndex = Math.Max(-1, Math.Min(value, Items.Count - 1)); Changed(); }
		}

		public int ScrollPosition
		{
			get { return scrollPosition; }
			set { scrollPosition = Math.Max(0, Math.Min(value, Items.Count - 1)); Changed(); }
		}

		internal void Changed()
		{
			if (Category != null && Category.Bar != null)
				Category.Bar.Invalidate();
		}

		Rectangle ICategory.Bounds { get { return bounds; } set { bounds = value; } }
		Font ICategory.Font { get { return null; } }
		CategoryFlags ICategory.Flags { get { return CategoryFlags.None; } }
		ICategoryBarPainter ICategory.Painter { get { return Painter; } set { Painter = value; } }
		Category ICategory.Category { get { return Category; } set { Category = value; } }
		void ICategory.Activate(ICategoryBar bar, CategoryStates states, bool redraw) { }
		void ICategory.UpdateSize() { }

		Size ICategory.CalcMinSize(IGraphicsEx graphics)
		{
			return new Size(40, GetPaint().RowHeight * Math.Min(Items.Count, 3));
		}

		CategoryPaint GetPaint()
		{
			if (paint == null)
				paint = new CategoryPaint(this, Mode);
			paint.Rectangle = bounds;
			paint.Painter = Painter;
			paint.Recalc();
			return paint;
		}

		void ICategory.Paint(IGraphicsEx graphics, Rectangle rectangle, ColorButton colorButton)
		{
			CategoryPaint p = GetPaint();
			p.Rectangle = rectangle;
			Region clip = graphics.Clip;
			graphics.Clip = new Region(rectangle);
			try
			{
				int y = rectangle.Top + InterIconGap;
				for (int i = 0; i < Items.Count; i++)
				{
					CategoryItem item = Items[i];
					item.height = 0;
					if (i < scrollPosition || y >= rectangle.Bottom)
						continue;
					p.BeginPaint(graphics, this, rectangle);
					item.UpdatePaint(p, false);
					item.location = new Point(rectangle.Left, y);
					item.height = item.GetItemHeight(p, rectangle.Width, false);
					item.PaintItem(graphics, item.location, rectangle.Width, ShowSelected && i == selectedIndex, p, colorButton, item.ListPaintFlags);
					p.EndPaint(graphics);
					y += item.height + InterIconGap;
				}
			}
			finally
			{
				graphics.Clip = clip;
			}
		}

		// The item under point and what of it was hit.
		internal int HitTest(Point point, out CategoryItem.Click click)
		{
			click = CategoryItem.Click.None;
			CategoryPaint p = GetPaint();
			for (int i = scrollPosition; i < Items.Count; i++)
			{
				CategoryItem item = Items[i];
				if (item.height == 0 || point.Y < item.location.Y || point.Y >= item.location.Y + item.height)
					continue;
				item.UpdatePaint(p, false);
				click = item.DetectMouseClick(point, item.location, p);
				return click == CategoryItem.Click.None ? -1 : i;
			}
			return -1;
		}
	}

	public class Category
	{
		ICategory client;
		string text;
		bool visible = true;
		internal CategoryBar Bar;
		internal Rectangle CaptionRect;
		internal bool ClientActive;

		public int Picture { get; set; } = -1;
		public int Group { get; set; }
		public bool Active { get; set; }

		public string Text
		{
			get { return text; }
			set { text = value; Bar?.Invalidate(); }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; Bar?.Refresh(); }
		}

		public ICategory Client
		{
			get { return client; }
			set
			{
				if (client != null && ClientActive)
					Bar?.Deactivate(this);
				client = value;
				if (client != null)
				{
					client.Category = this;
					client.Painter = Bar?.Painter;
				}
				Bar?.Refresh();
			}
		}
	}

	public class CategoryCollection : IEnumerable
	{
		readonly List<Category> list = new List<Category>();
		readonly CategoryBar bar;

		internal CategoryCollection(CategoryBar bar)
		{
			this.bar = bar;
		}

		public int Count { get { return list.Count; } }
		public Category this[int index] { get { return list[index]; } }

		public Category Add()
		{
			Category c = new Category { Bar = bar };
			list.Add(c);
			bar.Refresh();
			return c;
		}

		public int IndexOf(Category category)
		{
			return list.IndexOf(category);
		}

		public void Clear()
		{
			foreach (Category c in list)
				if (c.ClientActive)
					bar.Deactivate(c);
			list.Clear();
			bar.SelectedCategory = null;
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	// Outlook-style: the captions of the categories up to the selected one at the top, the selected one's client, the other
	// captions at the bottom; an active category of Group -1 (an auxiliary pane) takes the lower part of the bar.
	public class CategoryBar : DockableBar, IDockableBar, ICategoryBar, IPersistable
	{
		const int DefaultWidth = 200;
		Category selected;
		object owner;
		int width = DefaultWidth;
		internal readonly ICategoryBarPainter Painter = new CategoryBarPainter();

		public CategoryBar()
		{
			Categories = new CategoryCollection(this);
			Colors = new ColorButton();
		}

		public CategoryCollection Categories { get; }
		public ColorButton Colors { get; }
		public Bitmap ImageBig { get; set; }
		public Bitmap ImageSmall { get; set; }
		public event CategoryEventHandler Click;

		object ICategoryBar.OwnerExtension { get { return owner; } set { owner = value; } }

		public Category SelectedCategory
		{
			get { return selected; }
			set
			{
				selected = value;
				Refresh();
			}
		}

		public void Serialize(bool saving, IPersistBase store)
		{
			bool visible = Visible;
			store.Serialize("Visible", ref visible, DefaultVisible);
			Dock = (DockArea)store.Serialize("Dock", (Enum)Dock, DefaultDock);
			store.Serialize("Width", ref width, DefaultWidth);
			if (!saving)
			{
				Visible = visible;
				Window.Width = width;
			}
		}

		protected override Control CreateControl()
		{
			return new CategoryBarControl(this);
		}

		public void Invalidate()
		{
			Window.Invalidate();
		}

		public void Refresh()
		{
			Arrange();
			Window.Invalidate();
		}

		internal void Deactivate(Category c)
		{
			c.ClientActive = false;
			c.Client?.Activate(this, CategoryStates.None, false);
		}

		int CaptionHeight
		{
			get { return Math.Max(Window.Font.Height + 8, 24); }
		}

		Category Auxiliary
		{
			get
			{
				foreach (Category c in Categories)
					if (c.Group < 0 && c.Visible && c.Active && c.Client != null)
						return c;
				return null;
			}
		}

		// Places the captions and the clients; the shown clients are activated, the others deactivated.
		void Arrange()
		{
			Control window = Window;
			width = window.Width;
			Rectangle r = window.ClientRectangle;
			int h = CaptionHeight;
			Category aux = Auxiliary;
			List<Category> main = new List<Category>();
			foreach (Category c in Categories)
			{
				c.CaptionRect = Rectangle.Empty;
				if (c.Group >= 0 && c.Visible)
					main.Add(c);
			}
			if (selected == null || !main.Contains(selected))
				selected = main.Count > 0 ? main[0] : null;
			Rectangle auxRect = Rectangle.Empty;
			if (aux != null)
			{
				int top = r.Top + Math.Max(r.Height * 55 / 100, main.Count * h + h);
				auxRect = Rectangle.FromLTRB(r.Left, Math.Min(top, r.Bottom), r.Right, r.Bottom);
				r.Height = auxRect.Top - r.Top;
				aux.CaptionRect = new Rectangle(auxRect.Left, auxRect.Top, auxRect.Width, h);
				auxRect = Rectangle.FromLTRB(auxRect.Left, auxRect.Top + h, auxRect.Right, auxRect.Bottom);
			}
			int index = main.IndexOf(selected);
			int y = r.Top;
			for (int i = 0; i <= index; i++, y += h)
				main[i].CaptionRect = new Rectangle(r.Left, y, r.Width, h);
			int bottom = r.Bottom;
			for (int i = main.Count - 1; i > index; i--)
			{
				bottom -= h;
				main[i].CaptionRect = new Rectangle(r.Left, bottom, r.Width, h);
			}
			Rectangle clientRect = Rectangle.FromLTRB(r.Left, y, r.Right, Math.Max(y, bottom));
			foreach (Category c in Categories)
			{
				Rectangle bounds = c == selected ? clientRect : c == aux ? auxRect : Rectangle.Empty;
				if (c.Client == null)
					continue;
				if (bounds.IsEmpty)
				{
					if (c.ClientActive)
						Deactivate(c);
					continue;
				}
				if (!c.ClientActive)
				{
					c.ClientActive = true;
					c.Client.Painter = Painter;
					c.Client.Activate(this, CategoryStates.Activated, false);
				}
				c.Client.Bounds = bounds;
			}
		}

		internal void PaintBar(Graphics g)
		{
			g.Clear(Colors.Face);
			IGraphicsEx gx = new GraphicsEx(g);
			Font font = Window.Font;
			foreach (Category c in Categories)
			{
				if (c.CaptionRect.IsEmpty)
					continue;
				Rectangle r = c.CaptionRect;
				ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner);
				int x = r.Left + 4;
				if (c.Picture >= 0 && ImageBig != null)
				{
					int size = r.Height - 6;
					DrawFrame(g, ImageBig, c.Picture, new Rectangle(x, r.Top + 3, size, size));
					x += size + 4;
				}
				using (Font bold = new Font(font, c == selected ? FontStyle.Bold : FontStyle.Regular))
				using (Brush b = new SolidBrush(Colors.Text))
				using (StringFormat sf = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
					g.DrawString(c.Text ?? "", bold, b, Rectangle.FromLTRB(x, r.Top, r.Right - 2, r.Bottom), sf);
			}
			foreach (Category c in Categories)
				if (c.ClientActive && c.Client != null)
					c.Client.Paint(gx, c.Client.Bounds, Colors);
		}

		// Frame index of an image strip of square frames.
		internal static void DrawFrame(Graphics g, Image strip, int index, Rectangle target)
		{
			int frame = strip.Height;
			if (frame <= 0 || (index + 1) * frame > strip.Width)
				return;
			int size = Math.Min(Math.Min(target.Width, target.Height), frame);
			g.DrawImage(strip, new Rectangle(target.Left + (target.Width - size) / 2, target.Top + (target.Height - size) / 2, size, size), new Rectangle(index * frame, 0, frame, frame), GraphicsUnit.Pixel);
		}

		internal void OnMouseDown(MouseEventArgs e)
		{
			foreach (Category c in Categories)
				if (c.CaptionRect.Contains(e.Location))
				{
					if (c.Group >= 0)
					{
						SelectedCategory = c;
						OnClick(new CategoryEventArgs(CategoryEvent.Selected, c, null));
					}
					return;
				}
			foreach (Category c in Categories)
			{
				CategoryList list = c.Client as CategoryList;
				if (!c.ClientActive || list == null || !c.Client.Bounds.Contains(e.Location))
					continue;
				CategoryItem.Click click;
				int index = list.HitTest(e.Location, out click);
				if (index < 0)
					return;
				CategoryItem item = list.Items[index];
				if (item.Selectable && click != CategoryItem.Click.Link)
					list.SelectedIndex = index;
				switch (click)
				{
					case CategoryItem.Click.CheckBox:
						item.Checked = !item.Checked;
						OnClick(new CategoryEventArgs(CategoryEvent.Checked, c, item));
						break;
					case CategoryItem.Click.Link:
						OnClick(new CategoryEventArgs(CategoryEvent.LinkClicked, c, item));
						break;
					default:
						if (item.Selectable)
							OnClick(new CategoryEventArgs(CategoryEvent.Selected, c, item));
						break;
				}
				return;
			}
		}

		internal void OnMouseWheel(MouseEventArgs e)
		{
			CategoryList list = selected != null ? selected.Client as CategoryList : null;
			if (list != null)
				list.ScrollPosition -= Math.Sign(e.Delta);
		}

		protected virtual void OnClick(CategoryEventArgs e)
		{
			Click?.Invoke(this, e);
			Window.Invalidate();
		}

		sealed class CategoryBarControl : Control
		{
			readonly CategoryBar bar;

			public CategoryBarControl(CategoryBar bar)
			{
				this.bar = bar;
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			}

			protected override Size DefaultSize { get { return new Size(DefaultWidth, 100); } }

			protected override void OnPaint(PaintEventArgs e)
			{
				bar.PaintBar(e.Graphics);
			}

			protected override void OnResize(EventArgs e)
			{
				base.OnResize(e);
				bar.Refresh();
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				base.OnMouseDown(e);
				bar.OnMouseDown(e);
			}

			protected override void OnMouseWheel(MouseEventArgs e)
			{
				base.OnMouseWheel(e);
				bar.OnMouseWheel(e);
			}
		}
	}
}
