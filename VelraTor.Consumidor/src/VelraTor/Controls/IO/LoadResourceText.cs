/*
 * Reads an embedded resource of this assembly as text, using the given name as the full manifest
 * resource name without adding any prefix. It throws FileNotFoundException when no resource has
 * that name.
 */
using System.IO;
using System.Reflection;

namespace VelraTor.Controls.IO
{
    public class LoadResourceText
    {
        public static string GetContentFromFile(string filename)
        {
            string text = "";
            using (Stream stream = typeof(LoadResourceText).GetTypeInfo().Assembly.GetManifestResourceStream(filename))
            {
				if(stream == null)
				{
					throw new System.IO.FileNotFoundException("File not found", filename);
				}
                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
            }
            return text;
        }
    }
}
