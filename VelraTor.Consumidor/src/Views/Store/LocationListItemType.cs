/*
 * Row item for the store location tab. Setting Store recomputes the display strings (address, city
 * and phones) and a map pin from the store's coordinates. These derived properties are plain
 * auto-properties, so they are filled in when Store is assigned and not when the fields are read.
 */
using System;
using Prism.Mvvm;
using VelraTor.Consumidor.Helpers;
using VelraTor.Core.Models;
using Xamarin.Forms.Maps;

namespace VelraTor.Consumidor.Views.Store
{
    public class LocationListItemType : BindableBase
    {
        private Empresa _store;

        public LocationListItemType()
        {
        }

        public Empresa Store
        {
            get { return _store; }
            set
            {
                // FormatInfo must run before SetMapLocation, because the pin's Address is copied
                // from Endereco. Setting Store to null returns early in both methods, so the
                // previous derived values stay as they were.
                SetProperty(ref _store, value);
                FormatInfo();
                SetMapLocation();
            }
        }

        private void SetMapLocation()
        {
            // Without both coordinates no pin is built, and MapLocation keeps whatever value it
            // had.
            if (Store == null || !Store.Latitude.HasValue || !Store.Longitude.HasValue)
                return;

            var position = new Position(Store.Latitude.Value, Store.Longitude.Value);
            MapLocation = new Pin()
            {
                Type = PinType.SavedPin,
                Position = position,
                Label = Store.Nome,
                Address = Endereco,
            };
        }

        public string Endereco { get; set; }
        public string Cidade { get; set; }
        public string Telefones { get; set; }
        public Pin MapLocation { get; set; }

        private void FormatInfo()
        {
            if (Store == null)
                return;

            Endereco = FormatEndereco(Store);
            // For example, Cidade "Recife" and Estado "PE" give "Recife, PE".
            Cidade = $"{Store.Cidade}, {Store.Estado}";
            Telefones = Store.Telefone1;
            // A second phone is appended after a comma. For example, "1111" and "2222" give "1111,
            // 2222", and an empty Telefone2 gives "1111".
            if (!string.IsNullOrEmpty(Store.Telefone2))
                Telefones += $", {Store.Telefone2}";
        }

        /// <summary>
        /// Joins the street, number and neighbourhood with ", ", skipping the empty parts. For
        /// example, "Rua A", "10" and "Centro" give "Rua A, 10, Centro". It returns null for a null
        /// store.
        /// </summary>
        public static string FormatEndereco(Empresa store)
        {
            if (store == null)
                return null;

            string endereco = store.Endereco;
            if (!string.IsNullOrEmpty(store.EnderecoNum))
                endereco += $", {store.EnderecoNum}";
            if (!string.IsNullOrEmpty(store.Bairro))
                endereco += $", {store.Bairro}";

            return endereco;

        }
    }
}
