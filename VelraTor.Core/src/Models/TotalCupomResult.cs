/*
 * Two counts read from the API, matched to the JSON by property name.
 */
namespace VelraTor.Core.Models
{
    public class TotalCupomResult
    {
        public int Ativos { get; set; }

        public int Usados { get; set; }
    }
}
