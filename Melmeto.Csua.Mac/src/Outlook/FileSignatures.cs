namespace Melmeto.Csua.Mac.Outlook
{
	/// <summary>
	/// Markers that open the records of Outlook's data files.
	/// </summary>
	internal static class FileSignatures
	{
		/// <summary>
		/// Opens each property record that FileUtils writes: the code 'Prop', reversed as the files
		/// keep their four-letter codes.
		/// </summary>
		public static readonly byte[] Property = { (byte)'p', (byte)'o', (byte)'r', (byte)'P' };
	}
}
