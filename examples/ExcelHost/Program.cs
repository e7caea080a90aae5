/*
 * Plays Excel's part for the add-in, as Excel and Excel-DNA's loader would: opens the add-in, asks
 * the stand-in Excel to compute the worksheet function named on the command line with the numbers
 * after it, prints the result, and closes the add-in.
 *
 *   ExcelHost.exe AddNumbers 2 3
 */
using System;
using System.Globalization;
using System.Linq;
using ESharper;
using ExcelDna.Integration;
using ExcelDna.Integration.Extensibility;

namespace ExcelHost {
	static class Program {
		[STAThread]
		static void Main(string[] args) {
			new AddIn().AutoOpen();

			if (args.Length > 0) {
				object[] numbers = args.Skip(1).Select(a => (object)double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
				dynamic excel = ExcelDnaUtil.Application;
				Console.WriteLine(excel.Run(args[0], numbers));
			}

			Array custom = new object[0];
			new Ribbon().OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
		}
	}
}
