/*
 * Subscription plan as loaded from JSON. Gratis is derived from its code or its prices, and Atual
 * is the only property that raises change notifications.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace VelraTor.Core.Models
{
    public class Plano : BindableBase
    {
        private bool _atual;

        public int Sequencia { get; set; }

        public string Codigo { get; set; }

        public string Nome { get; set; }

        public string SubTitulo { get; set; }

        public decimal Mensalidade { get; set; }

        [JsonProperty("preco_anual")]
        public decimal PrecoAnual { get; set; }

        /// <summary>
        /// True for code "gratis" or "gratuito" (an exact, case-sensitive match), or when both
        /// prices are zero. Mensalidade 0 with PrecoAnual 0 gives true even with another code; 0
        /// with 99.9 gives false.
        /// </summary>
        public bool Gratis => this.Codigo == "gratis" || this.Codigo == "gratuito" || (this.Mensalidade == decimal.Zero && this.PrecoAnual == decimal.Zero);

        public string Descricao { get; set; }

        public bool Recomendado { get; set; }

        [JsonProperty("icone_svg")]
        public string IconeSvg { get; set; }

        public bool Atual
        {
            get { return _atual; }
            set { SetProperty(ref _atual, value); }
        }

        public IList<PlanoFeature> Features { get; set; }
    }
}
