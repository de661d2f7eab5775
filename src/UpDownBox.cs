using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;


namespace DravoTec.WinForms.Financial
{
#region UpDownBox
	/// <summary>
	/// Up/Down Boxes which enhance the common bar and line charts.
	/// </summary>
	public abstract class UpDownBox : JapaneseGallery
	{
		#region constants
		#endregion constants

		#region fields
		#endregion fields
		#region variables
		/// <summary>
		/// Color to use for boxes above the trend,
		/// </summary>
		protected Color BoxUpColor;
		/// <summary>
		/// Color to use for boxes below the trend,
		/// </summary>
		protected Color BoxDownColor;
		/// <summary>
		/// Each new point is identified by an original data index (index in the non-calculated data)
		/// </summary>
		protected int[] OriginalIndexArray;

		/// <summary>
		/// Holds the first value of a pair between PaintGallery calls. -1 means no value is
		/// pending.
		/// </summary>
		int nLastxyValueToCompare = -1;
		int[] boxCounts;
		#endregion variables
	    #region constructors
		/// <summary>
		/// Constructs a UpDownBox
		/// </summary>
		protected UpDownBox ()
		{
		}

		#endregion constructors

		#region methods
		#region public
		#endregion public
		#region protected
		/// <summary>
		/// Runs the box calculation; when a callback is given it is called for every new point
		/// </summary>
		/// <param name="newpointFunc">Callback that stores a new point, or null to only count</param>
		/// <returns>The quantity of new points</returns>
		protected internal abstract int RunChartAlgorith(NewPointCallback newpointFunc);

		/// <summary>
		/// Overriden for <see cref="JapaneseGallery"/>.
		/// Draws one box for every pair of values
		/// </summary>
		/// <param name="nGallery">Gallery</param>
		/// <param name="pms"><see cref="PaintMarkBase"/></param>
		/// <param name="pnChangeSeries">Series to change</param>
		/// <param name="pnChangePoint">Point to change</param>
		protected internal override void PaintGallery(int nGallery, PaintMarkBase pms, 
			out int pnChangeSeries, out int pnChangePoint)
		{
			bool bWasDrawn = false;

			// Values arrive in pairs. The first call only stores its value. The second draws the
			// box between the stored and current values, then clears the store.
			if (nLastxyValueToCompare <= -1)
				nLastxyValueToCompare = pms.m_xyValue;
			else
			{
				// Series order decides the box ends. With m_firstSeries < m_lastSeries the stored
				// value is the bottom (yIni) and the current one the top; otherwise they swap.
				if(pms.m_firstSeries < pms.m_lastSeries)
					bWasDrawn = DrawOneBox(pms, pms.m_xyIndex, nLastxyValueToCompare, pms.m_xyValue, pms.m_xyDist);
				else
					bWasDrawn = DrawOneBox(pms, pms.m_xyIndex, pms.m_xyValue, nLastxyValueToCompare, pms.m_xyDist);
				nLastxyValueToCompare = -1;
			}

			// A box hit during detection reports 0 for both outputs. Every other call, including
			// the storing call, reports series 1 and point 0.
			if(bWasDrawn)
				pnChangeSeries = pnChangePoint = 0;
			else
			{
				pnChangeSeries = 1;
				pnChangePoint = 0;
			}
		}

		/// <summary>
		/// Get the count of boxes
		/// </summary>
		/// <returns>count of boxes</returns>
		protected internal override int CountNewDataPoints()
		{
			// A null callback makes the algorithm only count points, so nothing is written.
			return RunChartAlgorith (null);
		}

		/// <summary>
		/// Fills the calculated boxes
		/// </summary>
		/// <returns>count of boxes filled</returns>
		protected internal override int FillNewDataPoints()
		{
			// Both arrays are sized to the chart's current point count before filling. Until this
			// runs, OriginalIndex and BoxesCount are null.
			int points = ParentChart.ChartData.GetData().Points;

			OriginalIndexArray = new int[points];
			boxCounts = new int[points];
			return RunChartAlgorith (new NewPointCallback (AddNewPoint));
		}
		/// <summary>
		/// Original data index of each calculated point
		/// </summary>
		protected int[] OriginalIndex
		{
			get
			{
				return OriginalIndexArray;
			}
		}
		/// <summary>
		/// Count of boxes of each calculated point
		/// </summary>
		protected int[] BoxesCount
		{
			get
			{
				return boxCounts;
			}
		}
		/// <summary>
		/// Adds a new data point with the indicated X and Y series values
		/// </summary>
		/// <param name="iniValue">Ordinate for box which should be drawn below the trend line</param>
		/// <param name="Value">Ordinate for box which should be drawn above the trend line</param>
		/// <param name="bUseXValue">Defines whether xValue should be set or not</param>
		/// <param name="xValue">X value to be used</param>
		/// <param name="originalDataIndex">The original data index to assign for the new point</param>
		/// <param name="pointIndex">The point index to assign for the new point</param>
		protected internal virtual void AddNewPoint (double iniValue, double Value, 
			bool bUseXValue, double xValue, int originalDataIndex, int pointIndex)
		{
			IDataEx data = ParentChart.ChartData.GetData();

			IDataArray dy = data.Y;
			
			// Row 0 takes the ordinate of the box below the trend and row 1 the one above.
			dy [0, pointIndex] = iniValue;
			dy [1, pointIndex] = Value;

			if (bUseXValue)
			{
				IDataArray dx = data.X;
				dx [0, pointIndex] = xValue ;
				// With shared X values only row 0 is written; otherwise both rows get the same X.
				if (!dx.Shared)
					dx [1, pointIndex] = xValue;
			}

			// An out-of-range pointIndex skips only the original index. The Y values above are
			// already written.
			if (pointIndex >= 0 && pointIndex < OriginalIndex.Length)
				OriginalIndex[pointIndex] = originalDataIndex;
		}
		/// <summary>
		/// Draws one box and checks whether it is hit when detecting
		/// </summary>
		/// <param name="pms">PaintMarkBase to use</param>
		/// <param name="x">Index value of X</param>
		/// <param name="yIni">box bottom</param>
		/// <param name="yValue">box top</param>
		/// <param name="nBarWidth">bar width</param>
		/// <returns>True if the box was detected</returns>
		protected internal virtual bool DrawOneBox(PaintMarkBase pms, int x, int yIni, int yValue, int nBarWidth)
		{
			Point3D point1, point2;
			Flag3D flags3D = (Flag3D)0;
			Face faces = (Face)0x00010000;
			int z;

			// point1 is the top corner at yValue and point2 the bottom corner at yIni, one bar
			// width apart. Both share a depth clamped to be non-negative.
			point1.x = x;
			point1.y = (yValue);
			point2.x = x + nBarWidth;
			point2.y = yIni;
			point2.z = z = Math.Max(pms.m_p3DMarker.z, 0);
			point1.z = z;

			if (pms.IsFlag((AttributesFlags)0x02000000))
			{
				flags3D |= (Flag3D)1;
			}
			pms.m_engine3D.Cuboid(pms.m_gx, point1, point2,
								  pms.m_brushFill, pms.m_penBorder,
								  null, faces, flags3D);
			// A hit is checked only while detecting. The series reported is 0 when yIni > yValue,
			// else 1.
			if (pms.m_bDetecting && pms.DetectCheck())
			{
				pms.m_currentSeries = ((yIni > yValue) ? 0 : 1);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the picture of the gallery attributes
		/// </summary>
		/// <param name="series">Gallery attributes</param>
		/// <param name="bmp">Bitmap to use</param>
		protected internal void LoadSeriesAttributesPicture(SeriesAttributes series, Bitmap bmp)
		{
			ChangeJapanesePixels (bmp, series.Color);
			series.Picture = bmp;
			series.MarkerShape = MarkerShape.UserPicture;
		}

		/// <summary>
		/// Changes the color of the image used to draw markers
		/// </summary>
		/// <param name="bmp">Target bitmap to change</param>
		/// <param name="newClr">New image color to set</param>
		protected internal void ChangeJapanesePixels (Bitmap bmp, Color newClr)
		{
			if (bmp == null)
				return;
			// The pixel at (4, 8) is taken as the picture's current colour, and that colour is
			// replaced. The bitmap must be at least 5 by 9 pixels, or GetPixel throws.
			Color oldClr = bmp.GetPixel(4, 8);
			DrawingHelper.ReplaceColor(bmp, oldClr, newClr);
		}
		/// <summary>
		/// Configure text and border of the box series
		/// </summary>
		/// <param name="series">Gallery Attributes</param>
		/// <param name="text">Text to show</param>
		protected internal void ConfigureBoxSeries (SeriesAttributes series, string text)
		{
			series.InternalText = text;
			BorderAttributes borderAttr = series.Border;
			borderAttr.Visible = true;
			borderAttr.Color = Color.Black;
			borderAttr.Effect = BorderEffect.None;
		}

		/// <summary>
		/// Returns true whenever the border differs from what ConfigureBoxSeries sets (visible,
		/// black, no effect) or width or style differ from their defaults. Keep the two methods in
		/// step.
		/// </summary>
		protected bool ShouldSerializeBoxSeriesBorder (SeriesAttributes series)
		{
			BorderAttributes brdAttr = series.Border;
			if (!brdAttr.Visible)
				return true;
			if (brdAttr.Effect != BorderEffect.None)
				return true;
			if (!DrawingHelper.AreColorsEqual (brdAttr.Color, Color.Black))
				return true;
			if (brdAttr.ShouldSerializeWidth())
				return true;
			return brdAttr.ShouldSerializeStyle();
		}
		#endregion protected
		#region internal


		internal override void OnDragPositionChanged(int pointIndex)
		{
			// Nothing is drawn before FillNewDataPoints has created OriginalIndex, or when
			// pointIndex is past its end.
			if (OriginalIndex == null || OriginalIndex.Length <= pointIndex)
				return;

			AxisY axY = ParentChart.Chart.AxisY;
			string text=null;
			bool isTrading = GetTradingLabel(ref text ,pointIndex);
			// The original data index follows the label in parentheses, with a space only for a
			// trading label. Label "X" gives "X (7)"; no trading label gives "(7)".
			text = string.Concat(text, isTrading ? " (" : "(", OriginalIndex[pointIndex].ToString(), ")");
			
			Control wnd = (Control)ParentChart.Core.Window;
			Graphics gr = wnd.CreateGraphics();
			SolidBrush textBrush = new SolidBrush(axY.TextColor);
			Rectangle plotArea = ParentChart.Core.PlotArea;
			Int32 iTextLeft = plotArea.Left;
			DrawLabelWithBrush( text, gr, axY.Font, plotArea.Width, ref iTextLeft, plotArea, textBrush);
			textBrush.Dispose();
			gr.Dispose();
		}

		#endregion internal
		#endregion methods
		#region properties
		#endregion properties

		#region Internal Delegados
		/// <summary>
		/// Callback that stores a new calculated point.
		/// </summary>
		protected internal delegate void NewPointCallback(double iniValue, double value, bool useXValue, double xValue, int originalDataIndex, int pointIndex);
		#endregion Internal Delagados
	}
	#endregion UpDownBox
}
