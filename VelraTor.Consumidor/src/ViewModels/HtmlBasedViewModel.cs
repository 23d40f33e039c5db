/*
 * Supplies a web view with HTML read by LoadResourceText.GetContentFromFile from the file named in
 * the constructor. HtmlSource builds the source on first read and caches it. It sets the
 * platform's IBaseUrl, taken from DependencyService, as the base, so relative references in the
 * page resolve. Destroy drops the cache, so a later read loads the file again.
 */
using Prism.Navigation;
using VelraTor.Controls;
using Xamarin.Forms;

namespace VelraTor.Consumidor.ViewModels
{
    public class HtmlBasedViewModel : IDestructible
    {
        private readonly IBaseUrl _baseUrl;
        private readonly string _page;

        public HtmlBasedViewModel(string page)
        {
            _baseUrl = DependencyService.Get<IBaseUrl>();
            _page = page;
        }

        public void Destroy()
        {
            _htmlSource = null;
        }

        private HtmlWebViewSource _htmlSource;
        public HtmlWebViewSource HtmlSource
        {
            get
            {
                if (_htmlSource != null)
                {
                    return _htmlSource;
                }

                string html = LoadResourceText.GetContentFromFile(_page);

                _htmlSource = new HtmlWebViewSource
                {
                    Html = html,
                    BaseUrl = _baseUrl.Get()
                };

                return _htmlSource;
            }
        }
    }
}
