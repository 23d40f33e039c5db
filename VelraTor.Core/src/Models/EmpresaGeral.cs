/*
 * General company data. GetContent serializes six of its fields into a URL-encoded form body; the
 * ID, logo address, the three flags and the creation date are not part of that body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace VelraTor.Core.Models
{
    public class EmpresaGeral : BindableBase
    {
        /// <summary>
        /// Keys here are written out by hand rather than built with ToCamelCase, so renaming a
        /// property leaves its form field unchanged.
        /// </summary>
        public HttpContent GetContent() =>
            new FormUrlEncodedContent(new[]
            {
                    new KeyValuePair<string, string>("nome", this.Nome),
                    new KeyValuePair<string, string>("razaoSocial", this.RazaoSocial),
                    new KeyValuePair<string, string>("cnpj", this.CNPJ),
                    new KeyValuePair<string, string>("segmento", this.Segmento),
                    new KeyValuePair<string, string>("bio", this.Bio),
                    new KeyValuePair<string, string>("funcionamento", this.Funcionamento),
                });

        public string ID { get; set; }

        public string Nome { get; set; }

        public string RazaoSocial { get; set; }

        public string CNPJ { get; set; }

        public string Segmento { get; set; }

        public string Bio { get; set; }

        public string Funcionamento { get; set; }

        public string LogoUrl { get; set; }

        public bool TemEndereco { get; set; }

        public bool TemContato { get; set; }

        public bool TemLogo { get; set; }

        /// <summary>
        /// Binds the JSON field "created_at", whose name differs from the property's, so the
        /// attribute is what connects them.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreateAt { get; set; }
    }
}
