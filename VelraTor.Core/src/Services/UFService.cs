using System.Collections.Generic;
using VelraTor.Core.Extensions;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// A Brazilian state's name to its two-letter code, without HTTP. Case, accents and outer
    /// spaces do not matter: "São Paulo", "sao paulo" and "SAO PAULO" all give "SP".
    /// </summary>
    public class UFService : IUFService
    {
        private static readonly Dictionary<string, string> Siglas = new Dictionary<string, string>
        {
            { "acre", "AC" }, { "alagoas", "AL" }, { "amapa", "AP" }, { "amazonas", "AM" },
            { "bahia", "BA" }, { "ceara", "CE" }, { "distrito federal", "DF" }, { "espirito santo", "ES" },
            { "goias", "GO" }, { "maranhao", "MA" }, { "mato grosso", "MT" }, { "mato grosso do sul", "MS" },
            { "minas gerais", "MG" }, { "para", "PA" }, { "paraiba", "PB" }, { "parana", "PR" },
            { "pernambuco", "PE" }, { "piaui", "PI" }, { "rio de janeiro", "RJ" }, { "rio grande do norte", "RN" },
            { "rio grande do sul", "RS" }, { "rondonia", "RO" }, { "roraima", "RR" }, { "santa catarina", "SC" },
            { "sao paulo", "SP" }, { "sergipe", "SE" }, { "tocantins", "TO" },
        };

        /// <summary>
        /// Null when desc is null, blank or no state's name.
        /// </summary>
        public string ObterSiglaEstado(string desc)
        {
            if (string.IsNullOrWhiteSpace(desc))
            {
                return null;
            }

            var chave = desc.Trim().ToLowerInvariant().RemoverAcentos();

            return Siglas.TryGetValue(chave, out var sigla) ? sigla : null;
        }
    }
}
