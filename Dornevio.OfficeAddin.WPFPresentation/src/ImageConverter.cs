/*
 * Exposes AxHost's protected picture conversion as a static call, turning a System.Drawing image
 * into an OLE picture object.
 */
using System;
using System.Drawing;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public class ImageConverter : System.Windows.Forms.AxHost
    {
        private ImageConverter() : base(null) { }

        public static object Convert(Image image)
        {
            return System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image);
        }
    }
}
