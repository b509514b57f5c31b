using System;
using System.Runtime.CompilerServices;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.MacMail
{
    /// <summary>
    /// Edits the Apple Mail property list that lists all signatures.
    /// </summary>
    interface IMacMailAllSignaturesEditor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddSignature(PList allSignatures, MacMailSignature signature);

        /// <summary>
        /// Looks up a signature's display name by its id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetSignatureName(PList allSignatures, Guid signatureId);

        [MethodImpl(MethodImplOptions.NoInlining)]
        PList Load(string path);

        /// <summary>
        /// Changes are made in memory; call Save to persist them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveSignature(PList allSignatures, Guid signatureId);
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Save(PList allSignatures, string path);
    }
}
