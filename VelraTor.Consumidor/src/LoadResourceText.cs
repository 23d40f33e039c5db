using System.IO;
using System.Reflection;

namespace VelraTor.Consumidor
{
	public class LoadResourceText
	{
		/// <summary>
		/// Looks up the resource under the "VelraTor.Consumidor.Content." prefix, so pass only the
		/// file name. Example: "terms.txt".
		/// </summary>
		public static string GetContentFromFile(string filename)
		{
			string text = "";
			using (Stream stream = typeof(LoadResourceText).GetTypeInfo().Assembly.GetManifestResourceStream($"VelraTor.Consumidor.Content.{filename}"))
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
