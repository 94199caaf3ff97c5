using System.Globalization;
using System.Resources;

namespace BelnoZo.Branding.Properties
{
    /// <summary>
    /// Strongly typed access to the brand strings in Properties/Branding.resx (the class its callers
    /// in 015, 068, 072, 073 and 098 name; no .resx came with the tree).
    /// </summary>
    public class Branding
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("BelnoZo.Branding.Properties.Branding", typeof(Branding).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string AppName => ResourceManager.GetString("AppName", Culture);
        public static string AppDisplayName => ResourceManager.GetString("AppDisplayName", Culture);
        public static string AppShellExtDisplayName => ResourceManager.GetString("AppShellExtDisplayName", Culture);
        public static string AppWndHandle => ResourceManager.GetString("AppWndHandle", Culture);
        public static string AppExeName => ResourceManager.GetString("AppExeName", Culture);
    }
}
