/*
 * Works on an accounts-map PList: load it from a path, add or remove a signature by GUID, then
 * Save it to a path.
 */
using System;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.MacMail
{
    interface IMacMailAccountsMapEditor
    {
        void AddSignature(PList accountsMap, MacMailAccount account, Guid signatureId);

        PList Load(string path);

        void RemoveSignature(PList accountsMap, Guid signatureId);

        void Save(PList accountsMap, string path);
    }
}
