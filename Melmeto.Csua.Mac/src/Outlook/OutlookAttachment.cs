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
			_profile = profile;
			_blockId = blockId;
			_content = content;
			_contentType = contentType;
			_contentId = contentId;
			_name = name;
			_relativePath = GetRelativePath(blockId);
		}

		/// <summary>
		/// Pictures live in the profile's data folder, named by their block id.
		/// </summary>
		public static string GetRelativePath(Guid blockId)
			=> $"Signature Attachments/0/{blockId.ToString().ToUpperInvariant()}.olk15SigAttachment";

		/// <summary>
		/// Builds the attachment from a downloaded and rendered signature attachment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public OutlookAttachment(OutlookProfile profile, Guid blockId, RenderedAttachment attachment)
			: this(profile, blockId, attachment.Content, attachment.ContentType, attachment.ContentId, attachment.Name)
		{
			_contentSize = attachment.Content?.Length;
		}

		/// <summary>
		/// The picture file under the profile's data folder.
		/// </summary>
		public string AbsolutePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => System.IO.Path.Combine(_profile.DataPath, _relativePath);
		}

		public Guid BlockId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get => _blockId;
		}

		public byte[] Content
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get => _content;
		}

		public string ContentId
		{
			get => _contentId;
			[MethodImpl(MethodImplOptions.NoInlining)]set => _contentId = value;
		}

		/// <summary>
		/// Null when no size has been set.
		/// </summary>
		public int? ContentSize
		{
			get => _contentSize;
			[MethodImpl(MethodImplOptions.NoInlining)]set => _contentSize = value;
		}

		public string ContentType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get => _contentType;
		}

		public string Name
		{
			get => _name;
			[MethodImpl(MethodImplOptions.NoInlining)]set => _name = value;
		}

		public OutlookProfile Profile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get => _profile;
		}

		/// <summary>
		/// Path of the attachment relative to the profile.
		/// </summary>
		public string RelativePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get => _relativePath;
		}
	}
}
