using Xamarin.Forms;

namespace VelraTor.Consumidor.Controls
{
    /// <summary>
    /// Web view for the about pages' HTML.
    /// </summary>
    public class AboutWebView : WebView
    {
    }
}
