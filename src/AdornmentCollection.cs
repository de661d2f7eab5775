/*
 * Draws a strip of text labels, such as a footer, into an off-screen bitmap and then copies that
 * bitmap onto the chart's graphics. AdornmentCollection holds the shared font, the two brushes and
 * the strip size, and keeps TextAdornment items in list order. DrawAdornments paints the
 * background and then asks each adornment in turn to draw itself. A running column offset is
 * passed by reference from one label to the next, so the labels sit side by side. Each
 * TextAdornment caches its column width, and that cache is cleared whenever the strip size
 * changes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	internal class AdornmentCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// The font and both brushes belong to this collection, and the setters dispose the old
		/// value before replacing it.
		/// </summary>
		private Font m_footerFont;
        private SolidBrush m_darkBrush;
        private SolidBrush m_lightBrush;
		private int m_height;
		private int m_width;
		private Chart m_chart;

		internal AdornmentCollection(Font f, Color darkColor, Color lightColor, Chart chart)
		{
			// The constructor copies the caller's font into a new Font, so disposing the copy
			// later leaves the caller's font untouched.
			m_footerFont = new Font(f.FontFamily, f.Size, f.Style);
			m_darkBrush = new SolidBrush(darkColor);
			m_lightBrush = new SolidBrush(lightColor);
			m_height = 0;
			m_width = 0;
			m_chart = chart;
		}

		public Font Font
		{
			get
			{
				return m_footerFont;
			}
			// The setter keeps the passed font itself rather than a copy, so the collection takes
			// ownership of it and disposes it on the next set.
			set
			{
				if (m_footerFont != null)
                    m_footerFont.Dispose();
				m_footerFont = value;
			}
		}
		public SolidBrush FirstBrush
		{
			get
			{
				return m_darkBrush;
			}
			// The setter builds a new brush from only the colour of the passed brush, so the
			// caller keeps ownership of the brush it passed in.
			set
			{
				if (m_darkBrush != null) m_darkBrush.Dispose();
				m_darkBrush = new SolidBrush(value.Color);
			}
		}
		public SolidBrush SecondBrush
		{
			get
			{
				return m_lightBrush;
			}
			set
			{
				if (m_lightBrush != null)
                    m_lightBrush.Dispose();
				m_lightBrush = new SolidBrush(value.Color);
			}
		}
		public int Height
		{
			get
			{
				return m_height;
			}
			// Changing the strip size clears every label's cached column width, so each label
			// measures its width again on the next draw.
			set
			{
				m_height = value;
				foreach(TextAdornment adornment in List)
				{
                    adornment.InvalidateWidth(true);
				}
			}
		}
		public int Width
		{
			get
			{
				return m_width;
			}
			set
			{
				m_width = value;
				foreach(TextAdornment adornment in List)
				{                   
                    adornment.InvalidateWidth(true);
				}
			}
		}
		public void AddAdornment(TextAdornment adornment)
		{
			List.Add(adornment);
		}

		public void InsertAt(int index, TextAdornment adornment)
		{
			List.Insert(index, adornment);
		}

		public void RemoveItem(TextAdornment adornment)
		{
			List.Remove(adornment);
		}

		public bool ContainsItem(TextAdornment adornment)
		{
			return List.Contains(adornment);
		}

		public void CopyToArray(TextAdornment[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public int IndexOfItem(TextAdornment adornment)
		{
			return List.IndexOf(adornment);
		}

		public void DrawAdornments(Graphics graphics, int left, int top)
		{
			int columnWidths;
			Bitmap buffer;
			Graphics memGraphics;
			Rectangle r;

			// A zero height draws nothing and allocates no bitmap.
			if (Height == 0)
			{
				return;
			}
			columnWidths = 0;

			// create the backbuffer:
			buffer = new Bitmap(Width, Height, graphics);
			memGraphics = Graphics.FromImage(buffer);
			memGraphics.SetClip(new Rectangle(0, 0, m_width, m_height));

			// create the rectangle
			r = new Rectangle(left, top, Width, Height);
			AdornmentPainter.Draw(memGraphics, r, m_chart, FirstBrush);

			// columnWidths starts at 0 and each label moves it right by its own column width, so
			// it becomes the x position of the next label.
			foreach(TextAdornment adornment in List)
			{
				adornment.DrawLabel(memGraphics, r.Width, r.Height, ref columnWidths, Font, FirstBrush, SecondBrush);
			}

			graphics.DrawImage(buffer, r);

			memGraphics.Dispose ();
			buffer.Dispose ();
		}
	}

	/// <summary>
	/// A single label column. It is either drawn by a custom painter delegate, or drawn as text
	/// whose content, colour and style a provider delegate can replace.
	/// </summary>
	internal class TextAdornment
	{
		#region Private Data Members:
		private string m_key;
		private StringAlignment m_alignment;
		private ParseStyleHandler m_textProvider;
		private DrawTextHandler m_painter;
		private bool m_fDraw;
		private string m_dataText;
		private FontStyle m_fontStyle;
		/// <summary>
		/// A value of -1 means the width has not been measured yet. Any other value is the cached
		/// column width in pixels.
		/// </summary>
		private int m_drawWidth = -1;
		#endregion Private Data Members:

		#region Constructors:
		internal TextAdornment() 
		{
			m_dataText = m_key = string.Empty;
			m_alignment = StringAlignment.Near;
			m_fontStyle = FontStyle.Regular;
			m_textProvider = null;
			m_painter = null;
		}
		internal TextAdornment(string text, FontStyle fontStyle) 
		{
			m_dataText = m_key = text;
			m_alignment = StringAlignment.Near;
			m_fontStyle = fontStyle;
			m_textProvider = null;
			m_painter = null;
		}
		/// <summary>
		/// This constructor chains through the (text, style) constructor, which sets both the key
		/// and the text to key. It then replaces the text, so the key and the text can differ.
		/// </summary>
		internal TextAdornment(string key, string text,
			StringAlignment alignment, ParseStyleHandler func, FontStyle fontStyle) :
			this( key, fontStyle)
		{
			m_alignment = alignment;
			m_textProvider = func;
			m_dataText = text;
		}
		/// <summary>
		/// A label built this way starts with a fixed width and a painter, so the painter path is
		/// used and no measuring happens unless the width is cleared.
		/// </summary>
		internal TextAdornment(int width, DrawTextHandler func) :
			this()
		{
			m_drawWidth = width;
			m_painter = func;
			m_fDraw = (func != null);
		}
		#endregion Constructors:

		#region Public Members.

        public ParseStyleHandler TextProvider
		{
			get 
			{
				return m_textProvider;
			}
		}

        public bool HasTextProvider
        {
            get
            {
                return (m_textProvider != null);
            }
        }

        public DrawTextHandler Painter
		{
			get 
			{
				return m_painter;
			}
		}
        internal bool HasPainter
        {
            get
            {
                return (m_painter != null);
            }
        }
        public string Key
        {
            get
            {
                return m_key;
            }
            set
            {
                m_key = value;
            }
        }

        public StringAlignment Alignment
        {
            get
            {
                return m_alignment;
            }
            set
            {
                m_alignment = value;
            }
        }

        public FontStyle Style
        {
            get
            {
                return m_fontStyle;
            }
            set
            {
                m_fontStyle = value;
            }
        }
		public string Text
		{
            get
            {
                return m_dataText;
            }
            set
            {
                m_dataText = value;
            }
		}

		public bool HasCachedWidth
		{
			get
			{
				return (m_drawWidth != -1);
			}
		}

        public void InvalidateWidth ( bool toResize )
  		{
			m_drawWidth = -1;
        }

		/// <summary>
		/// x is the shared column offset. When a label is drawn it advances x by its cached width;
		/// when the text does not fit inside width, x is left unchanged. Any font or brush made
		/// here is disposed at the end, and the fonts and brushes passed in are never disposed.
		/// </summary>
		internal void DrawLabel( Graphics graphics, int width, int height, ref int x,
			Font valueFont, Brush firstBrush, Brush secondBrush )
		{
			string information;
			Color informationColor;
			FontStyle style;
			SizeF stringSize;
			int adjust;
			bool fBrushChanged;
			bool fFontChanged;
			Font previousFont;

			information = Key;
			fBrushChanged = false;
			fFontChanged = false;

			if(valueFont.Style != this.Style)
			{
				valueFont = new Font(valueFont, this.Style);
				fFontChanged = true;
			}

			// On a cache miss the column width comes from measuring the label's own text in the
			// style-adjusted font, not the text that the provider may return.
			if( m_drawWidth == -1 )
			{
				// measure the header to gauge the column width:
				m_drawWidth = (int)graphics.MeasureString( m_dataText, valueFont ).Width;
			}

			if( HasPainter )
			{
				Painter( graphics, new Rectangle( x, 0, m_drawWidth, height ),
					firstBrush, secondBrush, valueFont, 
					information, m_alignment );
				x += m_drawWidth;
			}
			else
			{
				if ( HasTextProvider )
				{
					style = valueFont.Style;
					informationColor = Color.Empty;
					// The provider receives the key and may replace the text shown, its colour and
					// its style. Color.Empty means the colour stays as it is.
					TextProvider( Key, out information, out informationColor, out style );

					if(!informationColor.Equals(Color.Empty))
					{
						secondBrush = new SolidBrush(informationColor);
						fBrushChanged = true;
					}

					if(style != valueFont.Style)
					{
						previousFont = valueFont;
						valueFont = new Font(previousFont, style);
						// The style font made above is disposed only if it was created in this
						// method. The caller's font is never disposed here.
						if (fFontChanged)
						{
							previousFont.Dispose();
						}
						fFontChanged = true;
					}
				}

				stringSize = graphics.MeasureString( information, valueFont );

				if( m_drawWidth > 0 )
				{
					// draw the string:
					if( x + stringSize.Width <= width )
					{
						adjust = 0;

						// Worked example: with a column of 80 and text 50 wide, Center gives
						// (80-50)/2 = 15 and Far gives 30. Far applies no shift when the text is
						// as wide as the column or wider.
						switch( m_alignment )
						{
							case StringAlignment.Near:
								// no-op.
								break;
							case StringAlignment.Center:
								adjust = (m_drawWidth - (int)stringSize.Width) / 2;
								break;
							case StringAlignment.Far:
								if (stringSize.Width < m_drawWidth)
								{
									adjust = m_drawWidth - (int)stringSize.Width;
								}
								break;
						}

						graphics.DrawString(information, valueFont, secondBrush, 
							new RectangleF(x + adjust, -1, stringSize.Width, stringSize.Height), StringFormat.GenericDefault);   

						x += m_drawWidth;
					}
				}
			}

			if (secondBrush != null && fBrushChanged)
			{
				secondBrush.Dispose();
			}
			if (valueFont != null && fFontChanged)
			{
				valueFont.Dispose();
			}
		}
		#endregion Public Members.
    }
}
