/*
 * String extensions: one lowercases just the first character, which the models use to build form
 * keys from property names, and one strips accents by decomposing the text and dropping combining
 * marks.
 */
using System.Globalization;
using System.Linq;
using System.Text;

namespace VelraTor.Core.Extensions
{
    public static class StringUtils
    {
        public static string ToCamelCase(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }

            // Only the first character changes, and ToLower uses the current culture:
            // "EnderecoNum" becomes "enderecoNum", but "CEP" becomes "cEP".
            return  str.Substring(0, 1).ToLower() + str.Substring(1);
        }

        /// <summary>
        /// The text without its accents: "São Paulo" becomes "Sao Paulo".
        /// </summary>
        public static string RemoverAcentos(this string str) =>
            new string(str.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .ToArray());
    }
}
