/*
 * Holds a template ID and a mail address, both fixed at construction; the address is kept as a
 * plain string.
 */
using System;
using System.Net.Mail;

namespace Melmeto.Csua.Mac
{
    internal sealed class SignatureMetadata
    {
        private readonly string _address;
        private readonly Guid _templateId;

        public SignatureMetadata(Guid templateId, string address)
        {
            _templateId = templateId;
            _address = address;
        }

        public string Address => _address;

        public Guid TemplateId => _templateId;
    }
}
