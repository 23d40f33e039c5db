namespace VelraTor.Core.Models
{
    /// <summary>
    /// A store with its offer and follower counts.
    /// </summary>
    public class EmpresaDetalhes
    {
        public Empresa Empresa { get; set; }

        public int Ofertas { get; set; }

        public int Seguidores { get; set; }
    }
}
