using System;
using System.Windows.Forms;

namespace AvrProgrammer {
	static class Program {
		/// <summary>
		/// FTAVRW-GUI start
		/// </summary>
		[STAThread]
		static void Main() {
			Application.Run(new MainForm());
		}
	}
}
