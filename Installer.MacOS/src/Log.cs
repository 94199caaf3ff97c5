/*
 * Writes each message to the console and appends it to install.log in the app's folder under local
 * application data, creating the folder on demand. The file is deleted once it exceeds 0x100000
 * bytes (1 MiB), so the log starts over instead of growing.
 */
using System;
using System.IO;

namespace Installer.MacOS
{
	public static class Log
	{
		public static void Write(string pMessage)
		{
			Console.WriteLine(pMessage);
			try
			{
                string dataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + Settings.AppName; 
                string logPath = dataDir + Path.DirectorySeparatorChar + "install.log";

				if (!Directory.Exists(dataDir))
				{
					Directory.CreateDirectory(dataDir);
				}

                if (File.Exists(logPath) == true)
                {
                    if(new FileInfo(logPath).Length > 0x100000)
                    {
                        File.Delete(logPath);
                    }
                }

				StreamWriter writer;
                if (!File.Exists(logPath))
				{
					writer = new StreamWriter(logPath);
				}
				else
				{
                    writer = new StreamWriter(logPath, true);
				}
                
				writer.WriteLine(pMessage);
				writer.Close();
			}
			catch (Exception ex)
			{
				// File or path errors are written to the console instead of reaching the caller.
				Console.WriteLine(ex.Message, ex);
			}
		}
	}
}
