/*
 * Builds a share message for an offer or a store, with Portuguese text and a site link made of the
 * entity's ID plus a slug of its title or name. It then hands the message to the platform's share
 * mechanism.
 */
using System;
using System.Threading.Tasks;
using VelraTor.Controls.Extensions;
using VelraTor.Core.Models;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;


namespace VelraTor.Consumidor
{
    public class ShareHelper
    {
        public static async Task<bool> ShareOferta(Oferta _oferta)
        {
            var storeName = $"Confira essa grande oferta oferecida por {_oferta.Empresa.Nome}";
            var slug = _oferta.Titulo.GenerateSlug();
            var message = new ShareMessage
            {
                Text = $"{storeName}. Esta oferta está acabando, baixe o Mellanex e aproveite!",
                Url = $"{Config.SITE_OFERTA_URL}/{_oferta.ID}/{slug}",
            };
            
            // On iOS only the URL goes to the IUrlShare implementation from DependencyService, so
            // the text is dropped. Other platforms pass the whole message to the share plugin.
            if(Device.RuntimePlatform == Device.iOS)
                return await DependencyService.Get<IUrlShare>().Share(message.Url);
			else
            	return await CrossShare.Current.Share(message);
        }

        /// <summary>
        /// Returns the share task without awaiting it, so the caller awaits it, and the boolean
        /// result is hidden behind a plain Task.
        /// </summary>
        public static Task ShareStore(Empresa store)
        {
			var message = new ShareMessage
			{
				Text = $"Baixe o Mellanex e aproveite as ofertas imperdíveis de {store.Nome}",
				Url = $"{Config.SITE_LOJA_URL}/{store.ID}/{store.Nome.GenerateSlug()}",
			};
          
			if(Device.RuntimePlatform == Device.iOS)
				return DependencyService.Get<IUrlShare>().Share(message.Url);
			else
            	return CrossShare.Current.Share(message);
        }
    }
}
