/*
 * Adapts a DrawingFeature to the chart's IUIObject interface, so the chart can offer it a command
 * menu. A menu pick can change the line's color, width or dash style, hide or remove the feature,
 * or show it in the legend box. The feature is given after construction through SetFeature.
 * GetCommandMenu and OnCommandEvent work as a pair around a highlight of the feature.
 */
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	class DrawingFeatureUi : DravoTec.WinForms.Internal.IUIObject
	{
		/// <summary>
		/// Null until SetFeature is called, and every member that reads it dereferences it, so
		/// SetFeature must come first.
		/// </summary>
		DrawingFeature feature;

		Analytical analytical;

		public DrawingFeatureUi(Analytical analytical)
		{
			this.analytical = analytical;
		}

		internal DrawingFeature GetFeature()
		{
			return this.feature;
		}

		internal void SetFeature(DrawingFeature feature)
		{
			this.feature = feature;
		}

		public DravoTec.WinForms.Internal.HitType HitType
		{
			get
			{
				return DravoTec.WinForms.Internal.HitType.MoreMenu;
			}
		}

		public object ContextData
		{
			get
			{
				return null;
			}
		}

		public object GetValue(DravoTec.WinForms.Internal.UIValue valueType)
		{
			// Only FillColor is answered, with the feature's line color; every other value type
			// gets null.
			if (valueType == DravoTec.WinForms.Internal.UIValue.FillColor)
			{
				return this.feature.Line.Color;
			}
			return null;
		}

		public bool MouseTrack(int x, int y)
		{
			return false;
		}

		public int GetCommandMenu()
		{
			ICommandCollection commands = this.analytical.commandCollection;
			// Marks the feature while the menu is open; OnCommandEvent passes -2 once a command
			// arrives.
			this.feature.Highlight(2);
			// Converts the financial command id to the handler's id, then to its index in the
			// analytical's command collection.
			return commands.GetCommandIndexFromID(this.analytical.ParentChart.CommandHandler.ToCommandId(FinCommandID.DrawingFeatureUI));
		}

		public void OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{
			this.feature.Highlight(-2);
			// This id is checked before any id conversion, and nID2 is used as an index into the
			// core's palette colors.
			if (e.nID == 29468)
			{
				this.feature.Line.Color = this.analytical.ParentChart.Core.GetPaletteColors()[e.nID2];
				return;
			}

			FinCommandID commandId = this.analytical.ParentChart.CommandHandler.ToFinCommandId(e.nID);
			switch (commandId)
			{
			case FinCommandID.DrawingFeatureProperties:
				this.analytical.LegendBox.ShowDrawingFeature(this.feature);
				break;
			case FinCommandID.DrawingFeatureHide:
				this.analytical.HideDrawing(this.feature);
				break;
			case FinCommandID.DrawingFeatureRemove:
				this.analytical.RemoveDrawing(this.feature, true);
				break;
			// These parent entries of the width and style submenus change nothing.
			case FinCommandID.DrawingFeatureLineWidth:
			case FinCommandID.DrawingFeatureLineStyle:
				break;
			case FinCommandID.DrawingFeatureLineWidth1:
			case FinCommandID.DrawingFeatureLineWidth2:
			case FinCommandID.DrawingFeatureLineWidth3:
			case FinCommandID.DrawingFeatureLineWidth4:
			case FinCommandID.DrawingFeatureLineWidth5:
			case FinCommandID.DrawingFeatureLineWidth6:
				// The width is the offset from DrawingFeatureLineWidth1 plus one, so
				// DrawingFeatureLineWidth1 gives a width of 1.
				this.feature.Line.Width = commandId - FinCommandID.DrawingFeatureLineWidth1 + 1;
				break;
			case FinCommandID.DrawingFeatureLineStyleSolid:
				this.feature.Line.Style = DashStyle.Solid;
				break;
			case FinCommandID.DrawingFeatureLineStyleDash:
				this.feature.Line.Style = DashStyle.Dash;
				break;
			case FinCommandID.DrawingFeatureLineStyleDot:
				this.feature.Line.Style = DashStyle.Dot;
				break;
			case FinCommandID.DrawingFeatureLineStyleDashDot:
				this.feature.Line.Style = DashStyle.DashDot;
				break;
			case FinCommandID.DrawingFeatureLineStyleDashDotDot:
				this.feature.Line.Style = DashStyle.DashDotDot;
				break;
			}
		}

		public string GetString(DravoTec.WinForms.Internal.UIString stringType)
		{
			// The requested string type is ignored, so the display name comes back for every type.
			return this.feature.DisplayName;
		}
	}
}
