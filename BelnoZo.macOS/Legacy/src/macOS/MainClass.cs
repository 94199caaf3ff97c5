/*
 * Entry point that creates the Application, keeps it in a static field and starts it.
 */
using AppKit;

namespace BelnoZo.macOS
{
	static class MainClass
	{
		static Application App;
		static void Main (string[] args)
		{
			App = new Application ();
			App.Startup ();
		}
	}
}
