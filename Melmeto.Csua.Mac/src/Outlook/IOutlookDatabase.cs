using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Access to the Outlook database.
    /// </summary>
    internal interface IOutlookDatabase
    {
        /// <summary>
        /// The caller owns the returned connection and transaction; the write methods must run
        /// inside them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task<(DbConnection, DbTransaction)> BeginTransactionAsync(CancellationToken cancel);

        /// <summary>
        /// Lists attachment files linked to a signature, so they can be deleted along with it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task<IReadOnlyCollection<string>> GetAssociatedAttachmentFilesAsync(string signaturePath,
            CancellationToken cancellationToken);

        [MethodImpl(MethodImplOptions.NoInlining)]
        Task<IReadOnlyCollection<OutlookMailAccount>> GetUserAccountsAsync(CancellationToken cancellation);

        /// <summary>
        /// Removes a signature record by its path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task RemoveSignatureAsync(string path, CancellationToken cancellation);

        /// <summary>
        /// The signature record id must come from WriteSignatureAsync in the same transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task WriteAttachmentAsync(DbConnection connection, DbTransaction transaction, int signatureRecordId,
            OutlookAttachment attachment,
            CancellationToken cancel);

        /// <summary>
        /// Returns the id of the new signature record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task<long> WriteSignatureAsync(DbConnection connection, DbTransaction transaction, string path,
            CancellationToken cancellation);
    }
}
