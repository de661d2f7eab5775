/*
 * Hosts a fixed 150x24 Button and draws it by hand: a flat face in the container's BackColor, or
 * in a pale highlight tint while the mouse is over it, a gray border with beveled top corners and
 * bold centred text. Mouse enter and leave toggle the hovering flag and invalidate the button so
 * its Paint handler redraws. The highlight tint is computed on first hover and cached in
 * highlightColor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.WinForms.Financial 
{
	internal class GradientButton : Control
	{
		private Button button;
		private bool hovering;
		private Color highlightColor;
		internal GradientButton()
		{
			this.button = new Button();
			this.button.Size = new Size(150, 24);
			this.button.Visible = true;
			this.button.Paint += new PaintEventHandler(this.OnButtonPaint);
			this.button.MouseEnter += new EventHandler(this.OnButtonMouseEnter);
			this.button.MouseLeave += new EventHandler(this.OnButtonMouseLeave);
			Controls.Add(this.button);
		}

		protected override void OnResize(EventArgs e)
		{
			if (ClientSize.IsEmpty)
			{
				return;
			}
			// Centres the button horizontally and keeps it 5 pixels above the bottom; for a
			// 200x100 client area it lands at (25, 71).
			this.button.Location = new Point((ClientSize.Width - this.button.Width) / 2, ClientSize.Height - this.button.Height - 5);
		}

		public Button GetButton()
		{
			return this.button;
		}

		private void OnButtonPaint(object sender, PaintEventArgs e)
		{
			Color color = this.BackColor;
			if (this.hovering)
			{
				if (this.highlightColor.IsEmpty)
				{
					this.ComputeHighlightColor();
				}
				color = this.highlightColor;
			}
			SolidBrush faceBrush;
				faceBrush = new SolidBrush(color);
			SolidBrush borderBrush;
			
				borderBrush = new SolidBrush(Color.FromArgb(172, 168, 153));
			Pen pen;
			
				pen = new Pen(borderBrush);
			Font font;
			
				font = new Font(this.button.Font, FontStyle.Bold);
			SizeF textSize;
			
				textSize = e.Graphics.MeasureString(this.button.Text, font, this.button.Width, StringFormat.GenericDefault);
			e.Graphics.FillRectangle(faceBrush, 0, 0, this.button.Width, this.button.Height);
			e.Graphics.DrawRectangle(pen, 0, 0, this.button.Width - 1, this.button.Height - 1);
			// The top corners are overpainted with the face brush after the border is drawn, then
			// one border-colored pixel is set diagonally inside each corner, giving a beveled
			// look.
			this.FillCorner(e.Graphics, faceBrush, 0, 0, false);
			this.FillCorner(e.Graphics, faceBrush, this.button.Width, 0, true);
			e.Graphics.FillRectangle(borderBrush, 1, 1, 1, 1);
			e.Graphics.FillRectangle(borderBrush, this.button.Width - 2, 1, 1, 1);
			e.Graphics.DrawString(this.button.Text, font, Brushes.Black, new PointF((this.button.Width - textSize.Width) / 2f, (this.button.Height - textSize.Height) / 2f), StringFormat.GenericDefault);
			faceBrush.Dispose();
			borderBrush.Dispose();
			pen.Dispose();
			font.Dispose();
		}

		/// <summary>
		/// For the left corner (x 0) it covers pixels (0,0), (1,0) and (0,1); for the right corner
		/// x is the button width W, so the shifts cover (W-2,0), (W-1,0) and (W-1,1).
		/// </summary>
		private void FillCorner(Graphics graphics, Brush brush, int x, int y, bool right)
		{
			int rowX = x;
			int columnX = x;
			if (right)
			{
				columnX--;
				rowX -= 2;
			}
			graphics.FillRectangle(brush, rowX, y, 2, 1);
			graphics.FillRectangle(brush, columnX, y, 1, 2);
		}

		private void OnButtonMouseEnter(object sender, EventArgs e)
		{
			this.hovering = true;
			this.button.Cursor = Cursors.Hand;
			this.button.Invalidate();
		}

		private void OnButtonMouseLeave(object sender, EventArgs e)
		{
			this.hovering = false;
			this.button.Cursor = Cursors.Arrow;
			this.button.Invalidate();
		}

		/// <summary>
		/// Takes the system highlight color without its alpha, composites it at alpha 64 of 255
		/// over a white 1x1 bitmap and reads the pixel back, giving roughly a quarter-strength
		/// tint.
		/// </summary>
		private void ComputeHighlightColor()
		{
			Color color;
				color = this.ToOpaque(SystemColors.Highlight);
			Bitmap bitmap;
				bitmap = new Bitmap(1, 1);
			Graphics graphics;
			
				graphics = Graphics.FromImage(bitmap);
			this.highlightColor = this.BlendOnWhite(graphics, bitmap, 64, color);
			graphics.Dispose();
			bitmap.Dispose();
		}

		private Color BlendOnWhite(Graphics graphics, Bitmap bitmap, int alpha, Color color)
		{
			bitmap.SetPixel(0, 0, Color.White);
			SolidBrush solidBrush;
				solidBrush = new SolidBrush(Color.FromArgb(alpha, color.R, color.G, color.B));
			graphics.FillRectangle(solidBrush, 0, 0, 1, 1);
			solidBrush.Dispose();
			return bitmap.GetPixel(0, 0);
		}

		private Color ToOpaque(Color color)
		{
			return Color.FromArgb(color.R, color.G, color.B);
		}
	}
}
