// Stand-in for the NControl and NGraphics packages: a view built from a drawing callback that is
// never called, since no renderer runs here.
using System;
using NGraphics;

namespace NGraphics
{
    public interface ICanvas { }

    public struct Rect { }

    public struct Color { }

    public static class CanvasEx
    {
        public static void FillEllipse(this ICanvas canvas, Rect rect, Color color) { }
    }
}

namespace NControl.Abstractions
{
    public class NControlView : Xamarin.Forms.View
    {
        public NControlView(Action<ICanvas, Rect> drawingFunction) { }
    }
}

namespace NControl.Controls
{
    public static class ColorExtensions
    {
        public static Color ToNColor(this Xamarin.Forms.Color color) => new Color();
    }
}
