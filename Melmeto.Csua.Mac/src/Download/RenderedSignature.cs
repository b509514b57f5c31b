/*
 * Holds one downloaded signature: its id, name, rendered bodies, attachments and read-only flag.
 * The bodies are copied into a new list sorted by Position. Attachments are kept exactly as passed
 * in.
 */
namespace Melmeto.Csua.Mac.Download
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class RenderedSignature
    {
        private readonly IReadOnlyCollection<RenderedAttachment> _attachments;
        private readonly IReadOnlyCollection<RenderedBody> _bodies;
        private readonly Guid _id;
        private readonly string _name;
        private readonly bool _readOnly;

        public RenderedSignature(Guid id, string name, IReadOnlyCollection<RenderedBody> bodies, IReadOnlyCollection<RenderedAttachment> attachments, bool readOnly)
        {
            _id = id;
            _name = name;
            _attachments = attachments;
            _readOnly = readOnly;

            // Sorts by Position and breaks ties by original index, so bodies with equal positions
            // keep their incoming order. For example, positions 2, 1, 2 for bodies A, B, C give
            // the order B, A, C.
            _bodies = bodies
                .Select((body, index) => new { Body = body, Index = index })
                .OrderBy(entry => entry.Body.Position)
                .ThenBy(entry => entry.Index)
                .Select(entry => entry.Body)
                .ToList();
        }

        public IReadOnlyCollection<RenderedAttachment> Attachments
        {
            get => _attachments;
        }

        public IReadOnlyCollection<RenderedBody> Bodies
        {
            get => _bodies;
        }

        public Guid Id
        {
            get => _id;
        }

        public string Name
        {
            get => _name;
        }

        public bool ReadOnly
        {
            get => _readOnly;
        }
    }
}
