// Stand-in for the scanner program, which can't be had here: it prints the owner window handle
// that it was started with and exits.
using System;

namespace WCExpress
{
	public class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("WCExpress: started for owner window {0}", args.Length > 0 ? args[0] : "(none)");
			return 0;
		}
	}
}
