using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using VelraTor.Core.Models;
using Xamarin.Forms;

namespace VelraTor.Consumidor.ViewModels
{
	/// <summary>
	/// ViewModel da tela de Share da oferta
	/// </summary>
	public class OfertaShareDialogViewModel : ViewModelBase, INavigatedAware
	{
		private Oferta _oferta = null;
		private bool _isShared;

		public DelegateCommand CloseCommand { get; private set; }
		public DelegateCommand ShareCommand { get; private set; }
		public DelegateCommand DoneCommand { get; private set; }

		#region Bind Properties
		public bool IsShared {
			get => _isShared;
			set => SetProperty(ref _isShared, value);
		}
		#endregion

		/// <summary>
		/// Construtor da classe
		/// </summary>
		public OfertaShareDialogViewModel(
			INavigationService navigationService,
			IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
		{
			CloseCommand = new DelegateCommand(async () =>
			{
				await ExecuteClose();
			});
			ShareCommand = new DelegateCommand(ExecuteShare);
			DoneCommand = new DelegateCommand(ExecuteDone);
		}

		/// <summary>
		/// Executa a ação de compartilhar
		/// </summary>
		private async void ExecuteShare()
		{
			// ShareOferta reports whether the share happened. On false, the dialog closes without
			// the "shared" parameter.
			var shared = await ShareHelper.ShareOferta(_oferta);
			if (shared)
			{
				// Android: se o compartilhamento funciona voltamos para a página de detalhe
				// para atualizar as informações. É preciso trocar o nav pelo do detalhe
				// porque esta página foi aberta como dialog
				// no iOS voltar causa loop infinito fazendo a página de detalhe voltar para detalhe
				if (Device.RuntimePlatform == Device.Android)
				{
					await NavigationService
						.GoBackAsync(new NavigationParameters
						{
							{ "shared", true }
						});
				}

				// On platforms other than Android the dialog stays open in its shared state. Done
				// then closes it and sends "shared".
				IsShared = true;
			}
			else
			{
				await ExecuteClose();
			}
		}

		/// <summary>
		/// Executa a ação de fechar o dialog
		/// </summary>
		private async Task ExecuteClose()
		{
			await NavigationService.GoBackAsync();
		}

		/// <summary>
		/// Executa a ação done
		/// </summary>
		private async void ExecuteDone()
		{
			// Returns "shared" = true so the detail page knows a share took place.
			await NavigationService.GoBackAsync(new NavigationParameters
			{
				{ "shared", true }
			});
		}

		/// <summary>
		/// Ao sair da página
		/// </summary>
		/// <param name="parameters"></param>
		public void OnNavigatedFrom(INavigationParameters parameters)
		{
			// envia o parâmetro para a página de detalhe saber que não é para fechar a página
			parameters.Add("isBack", true);
		}

		/// <summary>
		/// Ao entrar na página
		/// </summary>
		/// <param name="parameters"></param>
		public void OnNavigatedTo(INavigationParameters parameters)
		{
			// ExecuteShare uses _oferta, so "oferta" must be passed when opening this dialog. A
			// value of another type makes the cast throw.
			_oferta = (Oferta)parameters["oferta"];
		}
	}
}
