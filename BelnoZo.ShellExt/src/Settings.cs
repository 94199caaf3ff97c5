using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using BelnoZo.Branding.Properties;


/// <summary>
/// Methods and variable which enables the app to have config directory settings.
/// 
/// </summary>
public class Settings
{
    private static String _ConfigDir;

    /// <summary>
    /// Get the config directory of the app.
    /// First checks if there is one set and if not
    /// sets the default and returns the default folder.
    /// </summary>
    /// <returns>Default or custom config dir</returns>
    public static String ConfigDir
    {
        // Defaults to the local application data folder plus the app name and creates it on first
        // read.
        get
        {
            if (String.IsNullOrEmpty(_ConfigDir))
            {
                _ConfigDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                                     + Path.DirectorySeparatorChar + Branding.AppName;
                if (!Directory.Exists(_ConfigDir))
                {
                    Directory.CreateDirectory(_ConfigDir);


                }
            }
            return _ConfigDir;
        }

        // Creates the folder before storing it, so the getter never hands out a missing custom
        // path.
        set
        {
            if (!Directory.Exists(value))
            {
                Directory.CreateDirectory(value);
            }
            _ConfigDir = value;

        }
    }
    /// <summary>
    /// Return the path of the shell extension logging file.
    /// 
    /// </summary>        
    public static String ShellExtLogFile
    {
        // Creates the Logs folder on each read if needed, so callers can open the file directly.
        get
        {
            String logsFolder = ConfigDir + Path.DirectorySeparatorChar + "Logs";
            if (!String.IsNullOrEmpty(ConfigDir) && !Directory.Exists(logsFolder))
            {
                Directory.CreateDirectory(logsFolder);
            }
            return ConfigDir + Path.DirectorySeparatorChar + "Logs" + Path.DirectorySeparatorChar + "shell.log";
        }
    }
    /// <summary>
    /// Return the path of the time logging file.
    /// 
    /// </summary>        
    public static String ShellExtTimeLogFile
    {
        get
        {
            String logsFolder = ConfigDir + Path.DirectorySeparatorChar + "Logs";
            if (!String.IsNullOrEmpty(ConfigDir) && !Directory.Exists(logsFolder))
            {
                Directory.CreateDirectory(logsFolder);
            }
            return ConfigDir + Path.DirectorySeparatorChar + "Logs" + Path.DirectorySeparatorChar + "time.log";
        }
    }
    /// <summary>
    /// Returns the path to the folder containing shell extension icons.
    /// </summary>
    public static String ShellExtensionIconPath
    {
        // Ends with a separator, so icon file names can be appended directly.
        get { return Communicator.GetInstallPath + Path.DirectorySeparatorChar + "ShellExtension" + Path.DirectorySeparatorChar + "icons" + Path.DirectorySeparatorChar; }
    }

    /// <summary>
    /// GetLanguage.
    /// 
    /// </summary>     
    /// 
    public static String Language
    {
        // Read from HKCU under the display name; a missing key, missing value or empty string
        // gives "en-US".
        get
        {
            String pLanguage = "en-US";

            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey pKey = currentUser.OpenSubKey(Branding.AppDisplayName);

                pLanguage = (String)pKey.GetValue("Language");
            }
            catch (Exception)
            {
                pLanguage = "en-US";
            }
            if (String.IsNullOrEmpty(pLanguage))
                pLanguage = "en-US";

            return pLanguage;
        }
    }
}

/// <summary>
/// Severity of a log message.
/// </summary>
public enum LogType
{
    Debug = 0,
    Fatal,
    Info
}
