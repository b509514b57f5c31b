/*
 * Declares Outlook database access. BeginTransactionAsync returns a connection and transaction
 * that the caller passes into WriteSignatureAsync and WriteAttachmentAsync. The other calls read
 * user accounts and attachment files or remove a signature by path.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookDatabase
    {
        /// <summary>
        /// Returns both so the write calls below can run on the same connection and transaction.
        /// </summary>
        Task<(DbConnection, DbTransaction)> BeginTransactionAsync(CancellationToken cancel);

        Task<IReadOnlyCollection<string>> GetAssociatedAttachmentFilesAsync(string signaturePath,
            CancellationToken cancellationToken);

        Task<IReadOnlyCollection<OutlookMailAccount>> GetUserAccountsAsync(CancellationToken cancellation);

        Task RemoveSignatureAsync(string path, CancellationToken cancellation);

        Task WriteAttachmentAsync(DbConnection connection, DbTransaction transaction, int signatureRecordId,
            OutlookAttachment attachment,
            CancellationToken cancel);

        Task<long> WriteSignatureAsync(DbConnection connection, DbTransaction transaction, string path,
            CancellationToken cancellation);
    }
}
