/*
 * Declares internal enums for modes, levels, series kinds and fifteen option slots, plus a
 * delegate for drawing a string within a rectangle.
 */
using System.Drawing;
using DravoTec.WinForms.Financial;

namespace DravoTec.WinForms.Financial
{
	internal enum Mode
	{
		Fast,
		Normal,
		Slow,
		Off
	}

	internal enum Level
	{
		Low,
		Medium,
		High,
		Maximum
	}

	internal enum SeriesKind
	{
		Primary,
		Secondary,
		Tertiary
	}

	/// <summary>
	/// Members take default values 0 through 14, so Slot n has integer value n.
	/// </summary>
	internal enum Option
	{
		Slot0,
		Slot1,
		Slot2,
		Slot3,
		Slot4,
		Slot5,
		Slot6,
		Slot7,
		Slot8,
		Slot9,
		Slot10,
		Slot11,
		Slot12,
		Slot13,
		Slot14
	}
	/// <summary>
	/// The signature takes separate back and fore brushes and a StringAlignment for the text within
	/// the bounds.
	/// </summary>
	internal delegate void DrawTextHandler(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, System.Drawing.Font font, string text, System.Drawing.StringAlignment alignment);
}
