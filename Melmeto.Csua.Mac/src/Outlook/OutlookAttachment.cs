/*
 * Holds one signature picture of an Outlook profile: its bytes, MIME type, content id and name,
 * and the block id that sets its file name. The constructor derives the relative path once from
 * the block id, and AbsolutePath joins it to the profile's data folder on each read. The second
 * constructor copies a rendered attachment and also records its byte count as ContentSize.
 */
using System;
using Melmeto.Csua.Mac.Download;

namespace Melmeto.Csua.Mac.Outlook
{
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

		public OutlookAttachment(OutlookProfile profile, Guid blockId, byte[] content,
			string contentType, string contentId, string name)
		{
			_profile = profile;
			_blockId = blockId;
			_content = content;
			_contentType = contentType;
			_contentId = contentId;
			_name = name;
			// The path is fixed here because the block id cannot change; a block id gives
			// "Signature Attachments/0/" plus its upper-case text and ".olk15SigAttachment".
			_relativePath = GetRelativePath(blockId);
		}

		/// <summary>
		/// Pictures live in the profile's data folder, named by their block id.
		/// </summary>
		public static string GetRelativePath(Guid blockId)
			=> $"Signature Attachments/0/{blockId.ToString().ToUpperInvariant()}.olk15SigAttachment";

		public OutlookAttachment(OutlookProfile profile, Guid blockId, RenderedAttachment attachment)
			: this(profile, blockId, attachment.Content, attachment.ContentType, attachment.ContentId, attachment.Name)
		{
			// With null content, ContentSize stays null, as it does after the first constructor
			// alone.
			_contentSize = attachment.Content?.Length;
		}

		/// <summary>
		/// The picture file under the profile's data folder.
		/// </summary>
		public string AbsolutePath
		{
			get => System.IO.Path.Combine(_profile.DataPath, _relativePath);
		}

		public Guid BlockId
		{
			get => _blockId;
		}

		public byte[] Content
		{
			get => _content;
		}

		public string ContentId
		{
			get => _contentId;
			set => _contentId = value;
		}

		public int? ContentSize
		{
			get => _contentSize;
			set => _contentSize = value;
		}

		public string ContentType
		{
			get => _contentType;
		}

		public string Name
		{
			get => _name;
			set => _name = value;
		}

		public OutlookProfile Profile
		{
			get => _profile;
		}

		public string RelativePath
		{
			get => _relativePath;
		}
	}
}
