/*
 * Static drawing utilities for the chart: pens with a selected-state variant, darker and lighter
 * shades derived from a color, color comparison and replacement in bitmaps, list and font-dialog
 * setup, and loading embedded images.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms.Financial.Internal
{

/// <summary>
/// Composition of different support functions.
/// </summary>
internal sealed class DrawingHelper
{	const int LightDarknessRatio = 2;
	internal static void Swap(ref int a, ref int b) { int t = a; a = b; b = t; }

	/// <summary>
	/// Disposes and clears the caller's reference, so a second call is harmless.
	/// </summary>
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
		// A cancelled dialog returns the font that was passed in.
		if (dialog.ShowDialog() == DialogResult.OK)
			font = dialog.Font;
		return font;
	}

	/// <summary>
	/// A selected pen is drawn black and 2 units wider: width 1.5 becomes 3.5.
	/// </summary>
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
	/// <summary>
	/// Clears the caller's reference after disposing, so repeated calls do nothing.
	/// </summary>
	internal static void ReleasePen(ref Pen pen) {
		if (pen == null)
			return;
		pen.Dispose();
		pen = null;
	}

	/// <summary>
	/// With a ratio of 2 the shades are (c+1)*7/8 and (c+1)*6/8 per channel, so 255 gives 224 and
	/// 192 and 0 stays 0; results never exceed 224, and alpha is kept.
	/// </summary>
	internal static void GetDarkerShades(Color sourceColor, out Color dark, out Color darker) {
		int r = sourceColor.R + 1, g = sourceColor.G + 1, b = sourceColor.B + 1;
		dark = Color.FromArgb(sourceColor.A,
			r * (LightDarknessRatio + 5) / (LightDarknessRatio + 6),
			g * (LightDarknessRatio + 5) / (LightDarknessRatio + 6),
			b * (LightDarknessRatio + 5) / (LightDarknessRatio + 6));
		darker = Color.FromArgb(sourceColor.A,
			r * (LightDarknessRatio + 4) / (LightDarknessRatio + 6),
			g * (LightDarknessRatio + 4) / (LightDarknessRatio + 6),
			b * (LightDarknessRatio + 4) / (LightDarknessRatio + 6));
	}

	/// <summary>
	/// Each channel is scaled by 9/8 and 10/8 and capped at 255: 200 gives 225 and 250, 240 gives
	/// 255 for both, and black stays black.
	/// </summary>
	internal static void GetLighterShades(Color sourceColor, out Color light, out Color lighter) {
		int r = sourceColor.R, g = sourceColor.G, b = sourceColor.B;
		light = Color.FromArgb(sourceColor.A,
			Math.Min(255, (LightDarknessRatio + 7) * r / (LightDarknessRatio + 6)),
			Math.Min(255, (LightDarknessRatio + 7) * g / (LightDarknessRatio + 6)),
			Math.Min(255, (LightDarknessRatio + 7) * b / (LightDarknessRatio + 6)));
		lighter = Color.FromArgb(sourceColor.A,
			Math.Min(255, (LightDarknessRatio + 8) * r / (LightDarknessRatio + 6)),
			Math.Min(255, (LightDarknessRatio + 8) * g / (LightDarknessRatio + 6)),
			Math.Min(255, (LightDarknessRatio + 8) * b / (LightDarknessRatio + 6)));
	}

	/// <summary>
	/// Returns the darker shade when the dark shade matches either given color in all four ARGB
	/// channels, so the result differs from both.
	/// </summary>
	internal static Color ChooseContrastColor(Color source, Color first, Color second) {
		Color dark, darker;
		GetDarkerShades(source, out dark, out darker);
		if (AreColorsEqual(dark, first))
			return darker;
		if (AreColorsEqual(dark, second))
			return darker;
		return dark;
	}

	/// <summary>
	/// The smaller of the two, but at least 1: (0, 5) gives 1, (3, 5) gives 3.
	/// </summary>
	internal static int ClampToMinimumOne(int a, int b) {
		return Math.Max(1, Math.Min(a, b));
	}

	/// <summary>
	/// Pixels match on red, green and blue only, ignoring their alpha, and are rewritten with the
	/// new color's alpha; the early return needs all four channels equal.
	/// </summary>
	internal static void ReplaceColor(Bitmap bitmap, Color oldColor, Color newColor) {
		if (AreColorsEqual(oldColor, newColor))
			return;
		for (int x = 0; x < bitmap.Width; x++) {
			for (int y = 0; y < bitmap.Height; y++) {
				Color pixel = bitmap.GetPixel(x, y);
				if (pixel.R == oldColor.R && pixel.G == oldColor.G && pixel.B == oldColor.B)
					bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(newColor.A, newColor.R, newColor.G, newColor.B));
			}
		}
	}
	
	internal static bool AreColorsEqual(Color first, Color second) {
		return first.A == second.A && first.R == second.R && first.G == second.G && first.B == second.B;
	}

	/// <summary>
	/// The image is a PNG resource embedded in the Financial type's assembly, looked up by its
	/// namespace and res.&lt;name&gt;.png; Tag keeps the short name.
	/// </summary>
	internal static Bitmap LoadImageResource(string resource) {
		Bitmap bitmap = new Bitmap(typeof(Financial), "res." + resource + ".png");
		bitmap.Tag = resource;
		return bitmap; 
	}
}	// class DrawingHelper

}	// namespace 
