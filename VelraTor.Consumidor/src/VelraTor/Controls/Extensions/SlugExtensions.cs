using System.Text.RegularExpressions;
using VelraTor.Core.Extensions;

namespace VelraTor.Controls.Extensions
{
    public static class SlugExtensions
    {
        /// <summary>
        /// URL slug of a text: accents dropped, lower case, every run of other characters made one
        /// hyphen. Example: "Tênis Azul 42" gives "tenis-azul-42".
        /// </summary>
        public static string GenerateSlug(this string text)
        {
            string slug = Regex.Replace(text.RemoverAcentos().ToLowerInvariant(), "[^a-z0-9]+", "-");
            return slug.Trim('-');
        }
    }
}
