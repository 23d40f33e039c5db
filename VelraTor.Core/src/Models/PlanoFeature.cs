/*
 * One feature line of a plan, held as a key, a value and a description string.
 */
namespace VelraTor.Core.Models
{
    public class PlanoFeature
    {
        public string Chave { get; set; }

        public string Valor { get; set; }

        public string Descricao { get; set; }
    }
}
