using System.Drawing;
using System.Resources;

namespace PrecisionManagementHelper
{
    /// <summary>
    /// The download window's progress picture (ImageResources.resx).
    /// </summary>
    public static class ImageResources
    {
        public static Bitmap GetBitmap()
        {
            return (Bitmap)new ResourceManager(typeof(ImageResources)).GetObject("Progress");
        }
    }
}
