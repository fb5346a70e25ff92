using ICSharpCode.SharpZipLib.Zip;

namespace engcard
{
	public static class ZipUtil
	{
		/// <summary>
		/// Extracts every entry into outDir (created when missing); password may be null.
		/// </summary>
		public static void Unzip(string zipPath, string outDir, string password)
		{
			var zip = new FastZip();
			zip.Password = password;
			zip.ExtractZip(zipPath, outDir, null);
		}
	}
}
