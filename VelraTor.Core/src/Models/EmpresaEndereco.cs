/*
 * Company address model for binding and saving. Street, district, city and state raise change
 * notifications through Prism's SetProperty, while number, complement and CEP are plain
 * properties. GetContent turns all seven into a URL-encoded form body.
 */
using System.Collections.Generic;
using System.Net.Http;
using Prism.Mvvm;
using VelraTor.Core.Extensions;

namespace VelraTor.Core.Models
{
    public class EmpresaEndereco : BindableBase
    {
        private string _endereco;
        private string _bairro;
        private string _cidade;
        private string _estado;

        public string Endereco
        {
            get { return _endereco; }
            set { SetProperty(ref _endereco, value); }
        }

        /// <summary>
        /// Plain auto-property: setting it raises no PropertyChanged, so a bound view does not
        /// refresh on its own.
        /// </summary>
        public string EnderecoNum { get; set; }

        public string Complemento { get; set; }

        public string Bairro
        {
            get { return _bairro; }
            set { SetProperty(ref _bairro, value); }
        }

        public string Cidade
        {
            get { return _cidade; }
            set { SetProperty(ref _cidade, value); }
        }

        public string Estado
        {
            get { return _estado; }
            set { SetProperty(ref _estado, value); }
        }

        public string CEP { get; set; }

        /// <summary>
        /// Keys come from the property names via ToCamelCase, so renaming a property renames its
        /// form field. CEP uses the literal key "cep", since ToCamelCase would give "cEP".
        /// </summary>
        public HttpContent GetContent() =>
            new FormUrlEncodedContent(new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>(nameof(Endereco).ToCamelCase(), Endereco),
                new KeyValuePair<string, string>(nameof(EnderecoNum).ToCamelCase(), EnderecoNum),
                new KeyValuePair<string, string>(nameof(Complemento).ToCamelCase(), Complemento),
                new KeyValuePair<string, string>(nameof(Bairro).ToCamelCase(), Bairro),
                new KeyValuePair<string, string>(nameof(Cidade).ToCamelCase(), Cidade),
                new KeyValuePair<string, string>(nameof(Estado).ToCamelCase(), Estado),
                new KeyValuePair<string, string>("cep", CEP),
            });
    }
}
