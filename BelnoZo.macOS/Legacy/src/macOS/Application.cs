/*
 * Prints the working directory before AppConfig changes it, configures the app, then hands control
 * to GUIManager.
 */
using System;
using BelnoZo.Presentation;
using BelnoZo.Branding;
using System.IO;

namespace BelnoZo.macOS
{
	public class Application
	{
		public Application ()
		{
		}

		public void Startup ()
		{
			Console.WriteLine ("Program constructor!");
			Console.WriteLine("Current Directory was: {0}", Directory.GetCurrentDirectory());
			new AppConfig ().Config ();

			GUIManager.run ();
		}
	}
}
