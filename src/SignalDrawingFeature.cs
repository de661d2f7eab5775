/*
 * Base for drawing features that draw an extra signal line with its own dash style, separate from
 * the main line. It stores that style, persists it along with the base state, and builds the
 * signal pen from it.
 */
namespace DravoTec.WinForms.Financial
{
	public abstract class SignalDrawingFeature : DrawingFeature
	{
		const System.Drawing.Drawing2D.DashStyle DefaultSignalStyle = System.Drawing.Drawing2D.DashStyle.Dash;

		internal System.Drawing.Drawing2D.DashStyle signalLineStyle = System.Drawing.Drawing2D.DashStyle.Dash;

		public SignalDrawingFeature()
		{
		}

		public SignalDrawingFeature(double startDateTime, double endDateTime) : base(startDateTime, endDateTime)
		{
		}

		/// <summary>
		/// Dates become OLE Automation values and go to the double overload.
		/// </summary>
		public SignalDrawingFeature(System.DateTime startDateTime, System.DateTime endDateTime) : this(startDateTime.ToOADate(), endDateTime.ToOADate())
		{
		}

		internal override void SerializeState(bool save, DravoTec.WinForms.Internal.IPersistBase persist)
		{
			base.SerializeState(save, persist);
			// One call either writes or reads depending on save, under the key SignalStyle, with
			// Dash as the default.
			this.signalLineStyle = (System.Drawing.Drawing2D.DashStyle)persist.Serialize("SignalStyle", (System.Enum)this.signalLineStyle, (System.Enum)System.Drawing.Drawing2D.DashStyle.Dash);
		}

		protected internal System.Drawing.Pen CreateSignalPen(bool bDetect)
		{
			return CreatePen(SignalLineStyle, bDetect);
		}

		[System.ComponentModel.Editor("DravoTec.WinForms.Financial.Editors.ExternalEditor", typeof(System.Drawing.Design.UITypeEditor)), System.ComponentModel.DefaultValue(System.Drawing.Drawing2D.DashStyle.Dash)]
		public System.Drawing.Drawing2D.DashStyle SignalLineStyle
		{
			get
			{
				return this.signalLineStyle;
			}
			set
			{
				this.signalLineStyle = value;
				// Visibility is refreshed after every change of style.
				this.UpdateVisibility();
			}
		}
	}
}
