/*
 * Row item for the store "about" tab, wrapping the store (Empresa) with change notification.
 */
using Prism.Mvvm;
using VelraTor.Core.Models;

namespace VelraTor.Consumidor.Views.Store
{
    public class AboutListItemType : BindableBase
    {
        private Empresa _store;

        public AboutListItemType()
        {
        }

        public Empresa Store
        {
            get { return _store; }
            set { SetProperty(ref _store, value); }
        }
    }
}
