using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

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
            var semAcento = new StringBuilder();
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    semAcento.Append(c);
                }
            }

            string slug = Regex.Replace(semAcento.ToString().ToLowerInvariant(), "[^a-z0-9]+", "-");
            return slug.Trim('-');
        }
    }
}
