/*
 * An HTML page that shows the privacy policy file.
 */
namespace VelraTor.Consumidor.Views
{
    public class PrivacidadePage : HtmlPage
    {
        public PrivacidadePage() : base("politica-privacidade.html")
        {
            Title = "Privacidade";
        }
    }
}
