using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms.Financial.Internal
{

/// <summary>
/// Composition of different support functions.
/// </summary>
internal sealed class DrawingHelper
{	const int LightDarknessRatia = 2;
	internal static void Swap(ref int a, ref int b) { int t = a; a = b; b = t; }

	internal static void ReleaseFont(ref Font font, bool isCustom) { if (font != null) { font.Dispose(); font = null; } }

	public static void ConfigureListBox(ListBox box, bool sorted) {
		box.Visible = true;
		box.Dock = DockStyle.Fill;
		box.IntegralHeight = false;
		box.BorderStyle = BorderStyle.None;
		box.Sorted = sorted;
	}
	internal static Font ShowFontPicker(Font font) {
		FontDialog dialog = new FontDialog();
		dialog.Font = font;
		if (dialog.ShowDialog() == DialogResult.OK)
			font = dialog.Font;
		return font;
	}

	internal static Pen CreatePen(Color color, float width, bool isSelected) {
		if (isSelected) {
			width += 2;
			color = Color.Black;
		}
		return new Pen(color, width);
	}
	internal static Pen CreatePen(Color color, float width) {
		return CreatePen(color, width, false);
	}
	internal static Pen CreatePen(SeriesAttributes attributes, bool isSelected) {
		return CreatePen(attributes.Color, attributes.Line.Width, isSelected);
	}
	internal static void ReleasePen(ref Pen pen) {
		if (pen == null)
			return;
		pen.Dispose();
		pen = null;
	}

	internal static void GetDarkerShades(Color sourceColor, out Color dark, out Color darker) {
		int r = sourceColor.R + 1, g = sourceColor.G + 1, b = sourceColor.B + 1;
		dark = Color.FromArgb(sourceColor.A,
			r * (LightDarknessRatia + 5) / (LightDarknessRatia + 6),
			g * (LightDarknessRatia + 5) / (LightDarknessRatia + 6),
			b * (LightDarknessRatia + 5) / (LightDarknessRatia + 6));
		darker = Color.FromArgb(sourceColor.A,
			r * (LightDarknessRatia + 4) / (LightDarknessRatia + 6),
			g * (LightDarknessRatia + 4) / (LightDarknessRatia + 6),
			b * (LightDarknessRatia + 4) / (LightDarknessRatia + 6));
	}

	internal static void GetLighterShades(Color sourceColor, out Color light, out Color lighter) {
		int r = sourceColor.R, g = sourceColor.G, b = sourceColor.B;
		light = Color.FromArgb(sourceColor.A,
			Math.Min(255, (LightDarknessRatia + 7) * r / (LightDarknessRatia + 6)),
			Math.Min(255, (LightDarknessRatia + 7) * g / (LightDarknessRatia + 6)),
			Math.Min(255, (LightDarknessRatia + 7) * b / (LightDarknessRatia + 6)));
		lighter = Color.FromArgb(sourceColor.A,
			Math.Min(255, (LightDarknessRatia + 8) * r / (LightDarknessRatia + 6)),
			Math.Min(255, (LightDarknessRatia + 8) * g / (LightDarknessRatia + 6)),
			Math.Min(255, (LightDarknessRatia + 8) * b / (LightDarknessRatia + 6)));
	}

	internal static Color ChooseContrastColor(Color source, Color first, Color second) {
		Color dark, darker;
		GetDarkerShades(source, out dark, out darker);
		if (AreColorsEqual(dark, first))
			return darker;
		if (AreColorsEqual(dark, second))
			return darker;
		return dark;
	}

	internal static int ClampToMinimumOne(int a, int b) {
		return Math.Max(1, Math.Min(a, b));
	}

	internal static void ReplaceColor(Bitmap bitmap, Color trackColor, Color sourceColor) {
		if (AreColorsEqual(trackColor, sourceColor))
			return;
		for (int x = 0; x < bitmap.Width; x++) {
			for (int y = 0; y < bitmap.Height; y++) {
				Color oldColor = bitmap.GetPixel(x, y);
				if (oldColor.R == trackColor.R && oldColor.G == trackColor.G && oldColor.B == trackColor.B)
					bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(sourceColor.A, sourceColor.R, sourceColor.G, sourceColor.B));
			}
		}
	}
	
	internal static bool AreColorsEqual(Color first, Color second) {
		return first.A == second.A && first.R == second.R && first.G == second.G && first.B == second.B;
	}

	internal static Bitmap LoadImageResource(string resource) {
		Bitmap bitmap = new Bitmap(typeof(Financial), "res." + resource + ".png");
		bitmap.Tag = resource;
		return bitmap; 
	}
}	// class DrawingHelper

}	// namespace 
