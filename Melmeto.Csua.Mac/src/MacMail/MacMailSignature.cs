/*
 * Holds one Mail signature, either to be written or as read back: its id, display name, HTML,
 * pictures, and the template and address metadata. Every field is fixed at construction except the
 * id, which stays settable.
 */
using System;
using System.Collections.Generic;
using Melmeto.Csua.Mac.Download;

namespace Melmeto.Csua.Mac.MacMail
{
    internal sealed class MacMailSignature
    {
        private readonly IReadOnlyCollection<RenderedAttachment> _attachments;
        private readonly string _html;
        /// <summary>
        /// The Guid.Empty initializer is always overwritten by the constructor.
        /// </summary>
        private Guid _id = Guid.Empty;
        private readonly SignatureMetadata _metadata;
        private readonly string _name;

        public MacMailSignature(Guid id, string name, string html, IReadOnlyCollection<RenderedAttachment> attachments,
            SignatureMetadata metadata)
        {
            _attachments = attachments;
            _id = id;
            _html = html;
            _metadata = metadata;
            _name = name;
        }

        public IReadOnlyCollection<RenderedAttachment> Attachments => _attachments;
        public string Html => _html;

        public Guid Id
        {
            get => _id;
            set => _id = value;
        }

        public SignatureMetadata Metadata => _metadata;
        public string Name => _name;
    }
}
