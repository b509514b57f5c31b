using System;
using Melmeto.Csua.Mac.Download;
using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Outlook
{
	/// <summary>
	/// An image attached to an Outlook signature block, tied to one profile and block id.
	/// </summary>
	internal sealed class OutlookAttachment
	{
		private readonly Guid _blockId;
		private readonly byte[] _content;
		private string _contentId;
		private int? _contentSize;
		private readonly string _contentType;
		private string _name;
		private readonly OutlookProfile _profile;
	    private readonly string _relativePath;

		/// <summary>
		/// Takes the content, type, id and name directly rather than from a rendered attachment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public OutlookAttachment(OutlookProfile profile, Guid blockId, byte[] content,
			string contentType, string contentId, string name)
		{
		}

		/// <summary>
		/// Builds the attachment from a downloaded and rendered signature attachment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public OutlookAttachment(OutlookProfile profile, Guid blockId, RenderedAttachment attachment)
		{
		}

		public string AbsolutePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
		}

		public Guid BlockId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get;
		}

		public byte[] Content
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get;
		}

		public string ContentId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]set { }
		}

		/// <summary>
		/// Null when no size has been set.
		/// </summary>
		public int? ContentSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]set { }
		}

		public string ContentType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get;
		}

		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]set { }
		}

		public OutlookProfile Profile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get;
		}

		/// <summary>
		/// Path of the attachment relative to the profile.
		/// </summary>
		public string RelativePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get;
		}
	}
}
