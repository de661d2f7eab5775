namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// It determines when to show the title for the user defined panes.
	/// </summary>
	public enum ShowPanesTitle
	{
		/// <summary>
		/// Never is 0 and therefore the default value of the type.
		/// </summary>
		Never,
		OnClick,
		OnMouseOver
	}
}
