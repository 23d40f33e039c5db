/*
 * An HTML page that shows the terms-of-use file.
 */
namespace VelraTor.Consumidor.Views
{
    public class TermosUsoPage : HtmlPage
    {
        public TermosUsoPage() : base("termos-uso.html")
        {
            Title = "Termos de uso";
        }
    }
}
