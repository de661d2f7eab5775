using System.Drawing;

namespace DravoTec.WinForms.Financial
{
	internal delegate void ParseStyleHandler(string text, out string name, out System.Drawing.Color color, out System.Drawing.FontStyle style);
}
