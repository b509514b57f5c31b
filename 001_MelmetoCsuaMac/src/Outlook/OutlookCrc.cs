using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Outlook
{
	/// <summary>
	/// Checksum used for each property record written by FileUtils.
	/// </summary>
	internal static class OutlookCrc
	{
		/// <summary>
		/// Lookup table filled by the static constructor.
		/// </summary>
		private static readonly object Table;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static OutlookCrc() { }
	}
}
