// Stand-in for the Xamarin.FFImageLoading and Xam.Plugins.Forms.ImageCircle packages.
namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        // No image cache is kept here.
        public void InvalidateMemoryCache() { }
    }
}

namespace ImageCircle.Forms.Plugin.Abstractions
{
    /// <summary>An Image the phone would clip to a circle.</summary>
    public class CircleImage : Xamarin.Forms.Image { }
}
