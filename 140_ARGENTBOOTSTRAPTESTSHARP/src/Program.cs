/*
 * Prints a banner line and exits with code 0, or 9999 if an exception escapes.
 */
using System;

namespace ARGENT_BOOTSTRAP_TESTSHARP {
	class Program {
		private static int Main(string[] args) {
			try {
				System.Console.WriteLine("C# Testing Program");

				return 0;
			} catch (Exception e) {
				Console.WriteLine("Unhandled Exception: {0}", e.Message);
				return 9999;
			}
		}
	}
}
