namespace VelraTor.Core.Models
{
    /// <summary>
    /// A store as the consumer sees it: identity, address, phones, coordinates and the fields of
    /// its "about" tab.
    /// </summary>
    public class Empresa
    {
        public int ID { get; set; }

        public string Nome { get; set; }

        public string LogoUrl { get; set; }

        public string Segmento { get; set; }

        public string Bio { get; set; }

        public string Funcionamento { get; set; }

        public string Telefone1 { get; set; }

        public string Telefone2 { get; set; }

        public string Endereco { get; set; }

        public string EnderecoNum { get; set; }

        public string Complemento { get; set; }

        public string Bairro { get; set; }

        public string Cidade { get; set; }

        public string Estado { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }
    }
}
