using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Backup
{
    /// <summary>
    /// Backs up existing signatures, which lets later writes be undone.
    /// </summary>
    internal interface ISignatureBackup
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void BackupSignatures();
    }
}
