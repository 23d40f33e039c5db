/*
 * An image of an offer: identifier, position, a state string and optional raw bytes. Url and
 * ThumbUrl raise change notifications, so a view updates once those addresses are set.
 */
using Prism.Mvvm;

namespace VelraTor.Core.Models
{
    public class OfertaImagem : BindableBase
    {
        private string _url;
        private string _thumbUrl;

        public string Uuid { get; set; }

        public int Posicao { get; set; }

        public string State { get; set; }

        public byte[] Bytes { get; set; }

        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }

        public string ThumbUrl
        {
            get { return _thumbUrl; }
            set { SetProperty(ref _thumbUrl, value); }
        }
    }
}
