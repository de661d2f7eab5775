/*
 * Carries the FinCommandID of a financial command to an event handler, read back through Command.
 */
using System;

namespace DravoTec.WinForms.Financial
{
	public class FinancialCommandEventArgs : EventArgs
	{
		private FinCommandID command;

		public FinancialCommandEventArgs(FinCommandID command)
		{
			this.command = command;
		}

		public FinCommandID Command
		{
			get { return this.command; }
		}
	}
}
