/*
 * Category item that draws its content through its own CategoryPaint in fill mode and then paints
 * a separator line below it. UpdatePaint copies the list, rectangle and painter from the bar's
 * paint into that private paint, so height, hit-testing and drawing all measure against it.
 * Hit-testing and painting both push the content down by half of the inter-icon gap plus the
 * separator height, keeping clicks aligned with what is drawn.
 */
using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.CategBar;
using DravoTec.WinForms.CategBar.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial 
{
	internal class SeparatorCategoryItem : CategoryItem
	{
		private CategoryPaint itemPaint;
		internal int TotalHeight;
		public SeparatorCategoryItem(CategoryBar bar)
		{
			base.Picture = 0;
			this.itemPaint = new CategoryPaint(base.List, CategoryListMode.Fill);
			this.itemPaint.SizeImageExtra = new Size(12, 0);
			this.itemPaint.ImageGap = 0;
			base.StateFlags |= CategoryItem.Flags.Control;
		}

		protected override void UpdatePaint(CategoryPaint paint, bool force)
		{
			this.itemPaint.List = paint.List;
			this.itemPaint.Rectangle = paint.Rectangle;
			this.itemPaint.Painter = paint.Painter;
			base.RecalcPaint(this.itemPaint, false, force);
		}

		protected override CategoryItem.Click DetectMouseClick(Point point, Point location, CategoryPaint paint)
		{
			location.Y += (base.List.InterIconGap + this.GetSeparatorHeight(paint)) / 2;
			return base.DetectMouse(point, location, this.itemPaint);
		}

		protected override int GetItemHeight(CategoryPaint paint, int width, bool recalc)
		{
			int height;
				height = base.GetHeight(this.itemPaint, width, recalc);
			height += this.GetSeparatorHeight(paint);
			// Height of the content plus the separator, also kept in TotalHeight for callers.
			this.TotalHeight = height;
			return height;
		}

		protected override int PaintItem(IGraphicsEx graphics, Point location, int size, bool highlighted, CategoryPaint paint, ColorButton colorButton, CategoryPaint.PaintFlags flags)
		{
			this.itemPaint.BeginPaint(graphics, base.List, Rectangle.Empty);
			int top = location.Y;
			int separatorHeight = this.GetSeparatorHeight(paint);
			location.Y += (base.List.InterIconGap + separatorHeight) / 2;
			int paintedHeight = base.Paint(graphics, location, size, highlighted, this.itemPaint, colorButton, flags | CategoryPaint.PaintFlags.BackColor);
			// Example: with a separator height of 8, content painted from top 100 with height 20
			// puts the separator at y 124; when painter flag bit 2 is clear the clip starts 4
			// lower, at 128, and runs to the bottom of the paint rectangle.
			int separatorY = top + paintedHeight + separatorHeight / 2;
			Rectangle rectangle;
			rectangle = paint.Rectangle;
			paint.Painter.PaintSeparator(graphics, colorButton, rectangle, separatorY, true);
			if ((paint.Painter.Flags & 2) == 0)
			{
				separatorY += separatorHeight / 2;
			}
			rectangle.Height = rectangle.Bottom - separatorY;
			rectangle.Y = separatorY;
			graphics.Clip = new Region(rectangle);
			this.itemPaint.EndPaint(graphics);
			return paintedHeight + separatorHeight;
		}

		/// <summary>
		/// Six pixels plus the painter's separator height; it reads the painter copied by
		/// UpdatePaint, so before that call it is just 6.
		/// </summary>
		private int GetSeparatorHeight(CategoryPaint paint)
		{
			int height = 6;
			if (this.itemPaint.Painter != null)
			{
				height += this.itemPaint.Painter.SeparatorSize.Height;
			}
			return height;
		}

		internal void SetPaintFlag(bool value)
		{
			if (value)
			{
				base.ListPaintFlags |=  CategoryPaint.PaintFlags.BackColor;
			}
			else
			{
				base.ListPaintFlags &=  ~CategoryPaint.PaintFlags.BackColor;
			}
		}

		internal Point GetIconLocation()
		{
			Rectangle iconRect;
				iconRect = this.itemPaint.GetIconRect(new Point(this.itemPaint.Rectangle.Left, base.Location.Y), this);
			return new Point(iconRect.X, iconRect.Bottom + 1);
		}
	}
}
