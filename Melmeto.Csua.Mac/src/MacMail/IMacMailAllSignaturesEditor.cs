/*
 * Loads an all-signatures PList from a path, adds a signature, looks up a name or removes an entry
 * by GUID, and saves the PList back to a path.
 */
using System;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.MacMail
{
    interface IMacMailAllSignaturesEditor
    {
        void AddSignature(PList allSignatures, MacMailSignature signature);

        string GetSignatureName(PList allSignatures, Guid signatureId);

        PList Load(string path);

        void RemoveSignature(PList allSignatures, Guid signatureId);
        void Save(PList allSignatures, string path);
    }
}
