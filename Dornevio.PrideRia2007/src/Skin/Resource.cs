using System.Drawing;
using System.Resources;

namespace Dornevio.OfficeAddin.Presentation.Skin
{
    /// <summary>
    /// The add-in's images (the class DornevioRibbon names; its .resx with the images did not come with the tree, so
    /// an image missing from the assembly's resources is null).
    /// </summary>
    internal static class Resource
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("Dornevio.OfficeAddin.Presentation.Skin.Resource", typeof(Resource).Assembly);

        internal static Bitmap prideria
        {
            get
            {
                try { return (Bitmap)ResourceManager.GetObject("prideria"); }
                catch (MissingManifestResourceException) { return null; }
            }
        }
    }
}
