/*
 * Delegate that turns a key into display text, a colour and a font style through out parameters.
 */
using System.Drawing;

namespace DravoTec.WinForms.Financial
{
	internal delegate void ParseStyleHandler(string key, out string text, out System.Drawing.Color color, out System.Drawing.FontStyle style);
}
