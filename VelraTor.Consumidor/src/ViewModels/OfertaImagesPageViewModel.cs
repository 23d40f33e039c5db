/*
 * Shows the images of one offer in a gallery. OnNavigatedTo takes the Oferta passed under "oferta"
 * and exposes its image URLs and title, and CloseCommand goes back. On leaving, the view model
 * adds "ofertaId" and "isBack" so the detail page keeps its loaded data. Destroy clears the images
 * and the image memory cache.
 */
using FFImageLoading;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using VelraTor.Core.Models;

namespace VelraTor.Consumidor.ViewModels
{
    public class OfertaImagesPageViewModel : ViewModelBase, INavigatedAware, IDestructible
    {
        private Oferta _oferta;

        public DelegateCommand CloseCommand { get; private set; }

        private IList<string> _images;
        public IList<string> Images
        {
            get {  return _images; }
            set { SetProperty(ref _images, value); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public OfertaImagesPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
                  : base(navigationService, pageDialogService)
        {
            CloseCommand = new DelegateCommand(async () =>
            {
                await NavigationService.GoBackAsync();
            });
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("ofertaId", _oferta.ID);
            parameters.Add("isBack", true);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The "oferta" parameter is required and must be an Oferta. _oferta is also read later
            // in OnNavigatedFrom.
            _oferta = (Oferta)parameters["oferta"];
            Images = _oferta.Imagens.Select(x => x.Url).ToList();
            Title = _oferta.Titulo;
        }

        public void Destroy()
        {
            Images = null;
            ImageService.Instance.InvalidateMemoryCache();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
