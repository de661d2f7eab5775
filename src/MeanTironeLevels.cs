/*
 * A Tirone levels variant that differs from its base only in its default name and in its layout.
 * It passes false to PaintTironeLevels, so the centre comes from the bounds averaged with the end
 * point's Y rather than from the midpoint of the bounds.
 */
using System;
using System.Drawing;
using System.Text;
using DravoTec.WinForms.Financial.Internal;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Financial
{
	public class MeanTironeLevels : MidpointTironeLevels
	{
		public MeanTironeLevels()
		{
		}

		public MeanTironeLevels(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		public MeanTironeLevels(DateTime startDateTime, DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override string BuildDefaultName()
		{
			return ((IResourceProvider)Owner.ParentChart).GetString("MeanTironeLevels_Name");
		}

		protected override void IntPaint(IGraphicsEx gx, Rectangle r, bool hitTest)
		{
			this.PaintTironeLevels(false, gx, r, hitTest);
		}
	}
}
