using Xamarin.Forms;

namespace VelraTor.Consumidor.Controls
{
    /// <summary>
    /// Page whose content the platform keeps above the on-screen keyboard.
    /// </summary>
    public class KbPage : ContentPage
    {
    }
}
