/*
 * Declares adding a signature into a signatures directory, removing one by its file path, and
 * finding an existing signature by template GUID, mail address and the all-signatures PList.
 */
using System;
using System.Net.Mail;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.MacMail
{
    interface IMacMailSignatureMimeEditor
    {
        void AddSignature(string signaturesDirectory, MacMailSignature signature);

        void RemoveSignature(string signaturePath);

        bool TryGetSignature(string signaturesDirectory, Guid templateId, MailAddress address, 
            PList allSignatures, out MacMailSignature existingSignature);
    }
}
