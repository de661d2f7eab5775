/*
 * Resolves strings, bitmaps and cursors by string key.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms.Financial.Internal
{
	public interface IResourceProvider
	{
		string GetString(string key);
		Bitmap GetBitmap(string key);
		Cursor GetCursor(string key);
	}
}
