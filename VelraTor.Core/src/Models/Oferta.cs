/*
 * Offer model for display and editing. Title, text, prices, stock, likes and main image raise
 * change notifications through SetProperty. Desconto derives the percentage off from the two
 * prices, and GetContent builds the form body for saving, with decimals formatted in en-US style.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Newtonsoft.Json;
using Prism.Mvvm;
using VelraTor.Core.Extensions;

namespace VelraTor.Core.Models
{
    public class Oferta : BindableBase
    {
        private string _titulo;
        private string _descricao;
        private decimal _precoNormal;
        private decimal _precoPromocional;
        private int _qtdeEstoque;
        /// <summary>
        /// Nullable, so a JSON null or an absent field leaves it null rather than 0.
        /// </summary>
        private int? _qtdeVendida;
        private int _curtidas;
        private bool _curtiu;
        private OfertaImagem _imagemPrincipal;

        public int ID { get; set; }

        public string Codigo { get; set; }

        public string Titulo
        {
            get { return _titulo; }
            set { SetProperty(ref _titulo, value); }
        }

        public string Descricao
        {
            get { return _descricao; }
            set { SetProperty(ref _descricao, value); }
        }

        public decimal PrecoNormal
        {
            get { return _precoNormal; }
            set { SetProperty(ref _precoNormal, value); }
        }

        public decimal PrecoPromocional
        {
            get { return _precoPromocional; }
            set { SetProperty(ref _precoPromocional, value); }
        }

        public int QtdeEstoque
        {
            get { return _qtdeEstoque; }
            set { SetProperty(ref _qtdeEstoque, value); }
        }

        public int? QtdeVendida
        {
            get { return _qtdeVendida; }
            set { SetProperty(ref _qtdeVendida, value); }
        }

        /// <summary>
        /// Plain property, unlike the stock and sold counts: changing it raises no notification.
        /// </summary>
        public int QtdeDisponivel { get; set; }

        /// <summary>
        /// Binds the JSON fields "likes" and "user_liked"; both notify, so assigning new values
        /// refreshes bound views.
        /// </summary>
        [JsonProperty("likes")]
        public int Curtidas
        {
            get { return _curtidas; }
            set { SetProperty(ref _curtidas, value); }
        }

        [JsonProperty("user_liked")]
        public bool Curtiu
        {
            get { return _curtiu; }
            set { SetProperty(ref _curtiu, value); }
        }

        /// <summary>
        /// This is the percentage off, rounded to a whole number. With a normal price of 100 and a
        /// promotional price of 80, 80 / 100 * 100 = 80, 80 - 100 = -20, and * -1 = 20. Math.Round
        /// defaults to banker's rounding, so 12.5 becomes 12. With no normal price there is no
        /// discount: 0.
        /// </summary>
        public decimal Desconto => PrecoNormal == 0 ? 0 :
            Math.Round(((PrecoPromocional / PrecoNormal * 100m) - 100m) * -1m, 0);

        /// <summary>
        /// Plain array with no notification. ImagemPrincipal is held separately and does notify,
        /// and nothing in this class keeps the two in step.
        /// </summary>
        public OfertaImagem[] Imagens { get; set; }

        public OfertaImagem ImagemPrincipal
        {
            get { return _imagemPrincipal; }
            set { SetProperty(ref _imagemPrincipal, value); }
        }

        public Empresa Empresa { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Sends id, code, title, description, both prices and stock, and leaves out the sold
        /// count, likes, images and dates. The id is always included, and is 0 when the property
        /// was never set.
        /// </summary>
        public HttpContent GetContent()
        {
            // Fixed en-US formatting keeps the decimal separator a dot whatever the device
            // culture: 19.9 is sent as "19.9", where pt-BR would give "19,9".
            var format = new CultureInfo("en-US").NumberFormat;

            return new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", this.ID.ToString()),
                new KeyValuePair<string, string>(nameof(Codigo).ToCamelCase(), this.Codigo),
                new KeyValuePair<string, string>(nameof(Titulo).ToCamelCase(), this.Titulo),
                new KeyValuePair<string, string>(nameof(Descricao).ToCamelCase(), this.Descricao),
                new KeyValuePair<string, string>(nameof(PrecoNormal).ToCamelCase(), this.PrecoNormal.ToString(format)),
                new KeyValuePair<string, string>(nameof(PrecoPromocional).ToCamelCase(), this.PrecoPromocional.ToString(format)),
                new KeyValuePair<string, string>(nameof(QtdeEstoque).ToCamelCase(), this.QtdeEstoque.ToString()),
            });
        }
    }
}
