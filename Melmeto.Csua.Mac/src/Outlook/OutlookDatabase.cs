/*
 * Wraps one Outlook SQLite database file. Each read method opens its own connection from the
 * injected provider factory and disposes it. The write methods instead take a caller's connection
 * and transaction, so several inserts commit or roll back together. A caller typically gets both
 * from BeginTransactionAsync, calls WriteSignatureAsync for the new record id, and passes that id
 * to WriteAttachmentAsync for each picture before committing and disposing. Paths are
 * percent-encoded on the way in and decoded on the way out, and RemoveSignatureAsync runs its own
 * transaction from start to finish.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using Melmeto.Csua.Mac.Properties;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

#pragma warning disable AZC0012 // Avoid single word API names.
#pragma warning disable AZC0007 // DO provide a Task or Task<T> return value when marking method with the async keyword.
#pragma warning disable AZC0110 // DO NOT use await keyword in possibly synchronous scope.

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    ///     A wrapper around the Outlook or Outlook Hx database.
    /// </summary>
    internal sealed class OutlookDatabase : IOutlookDatabase
    {
        /// <summary>
        /// Built from the path given to the constructor.
        /// </summary>
        private readonly string _connectionString;
        /// <summary>
        /// Supplies the provider-specific connection and command objects.
        /// </summary>
        private readonly DbProviderFactory _dbProviderFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// The same wrapper serves both the Outlook and the Outlook Hx database; the path selects
        /// which.
        /// </summary>
        public OutlookDatabase(string path, ILogger<OutlookDatabase> logger, DbProviderFactory dbProviderFactory)
        {
            _logger = logger;
            _dbProviderFactory = dbProviderFactory;
            // GetFullPath comes first so that a bare file name still yields a folder; the database
            // file's own folder then serves as the base for resolving PathToDataFile values.
            _dataPath = Path.GetDirectoryName(Path.GetFullPath(path));
            // The builder quotes and escapes the value as the provider requires, and the path is
            // passed in as given rather than made absolute.
            var builder = dbProviderFactory.CreateConnectionStringBuilder();
            builder["Data Source"] = path;
            _connectionString = builder.ConnectionString;
        }

        /// <summary>
        /// The profile's data folder, which the database's PathToDataFile values are relative to.
        /// </summary>
        private readonly string _dataPath;

        /// <summary>
        /// The caller owns both returned objects and must dispose them, the transaction before the
        /// connection, and nothing is saved unless the caller commits.
        /// </summary>
        public async Task<(DbConnection, DbTransaction)> BeginTransactionAsync(CancellationToken cancel)
        {
            var connection = await OpenAsync(cancel).ConfigureAwait(false);
            return (connection, await connection.BeginTransactionAsync(cancel).ConfigureAwait(false));
        }

        public async Task<IReadOnlyCollection<string>> GetAssociatedAttachmentFilesAsync(string signaturePath, CancellationToken cancellationToken)
        {
            await using var connection = await OpenAsync(cancellationToken).ConfigureAwait(false);
            // Follows the signature row to its owned-block links and from those to the block rows,
            // so a signature with no blocks, or a path with no matching row, yields an empty list.
            await using var command = connection.CreateCommand(null,
                "SELECT b.PathToDataFile FROM Signatures s "
                + "JOIN Signatures_OwnedBlocks o ON o.Record_RecordID = s.Record_RecordID "
                + "JOIN Blocks b ON b.BlockID = o.BlockID WHERE s.PathToDataFile = @path",
                ("@path", Encode(signaturePath)));
            await using var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
            var paths = new List<string>();

            while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                // Stored paths are percent-encoded and relative, so each is decoded and joined to
                // the data folder; for example, Signature%20Attachments/0/X.olk15SigAttachment
                // becomes the data folder plus Signature Attachments/0/X.olk15SigAttachment.
                paths.Add(Path.Combine(_dataPath, Uri.UnescapeDataString(reader.GetString(0))));
            }

            return paths;
        }

        /// <summary>
        /// The mail and Exchange accounts of the profile.
        /// </summary>
        public async Task<IReadOnlyCollection<OutlookMailAccount>> GetUserAccountsAsync(CancellationToken cancellation)
        {
            await using var connection = await OpenAsync(cancellation).ConfigureAwait(false);
            // UNION ALL keeps every row, so an address present in both tables is returned twice,
            // and both halves must list columns in the same order because the reader reads by
            // position.
            await using var command = connection.CreateCommand(null,
                "SELECT Record_RecordID, PathToDataFile, Account_EmailAddress FROM AccountsMail "
                + "UNION ALL SELECT Record_RecordID, PathToDataFile, Account_EmailAddress FROM AccountsExchange");
            await using var reader = await command.ExecuteReaderAsync(cancellation).ConfigureAwait(false);
            var accounts = new List<OutlookMailAccount>();

            while (await reader.ReadAsync(cancellation).ConfigureAwait(false))
            {
                accounts.Add(new OutlookMailAccount
                {
                    RecordId = reader.GetInt32(0),
                    RelativePath = Uri.UnescapeDataString(reader.GetString(1)),
                    Address = new MailAddress(reader.GetString(2)),
                });
            }

            return accounts;
        }

        /// <summary>
        /// Removes the signature's row, its picture blocks and their links.
        /// </summary>
        public async Task RemoveSignatureAsync(string path, CancellationToken cancellation)
        {
            var (connection, transaction) = await BeginTransactionAsync(cancellation).ConfigureAwait(false);
            await using (connection)
            await using (transaction)
            {
                const string owned = "SELECT o.BlockID FROM Signatures_OwnedBlocks o JOIN Signatures s "
                                     + "ON s.Record_RecordID = o.Record_RecordID WHERE s.PathToDataFile = @path";

                // Order matters: blocks are found through the Signatures_OwnedBlocks links, and
                // those links through the Signatures row, so deleting in any other order would
                // leave block rows that the later statements can no longer reach.
                foreach (var sql in new[]
                         {
                             $"DELETE FROM Blocks WHERE BlockID IN ({owned})",
                             "DELETE FROM Signatures_OwnedBlocks WHERE Record_RecordID IN "
                             + "(SELECT Record_RecordID FROM Signatures WHERE PathToDataFile = @path)",
                             "DELETE FROM Signatures WHERE PathToDataFile = @path",
                         })
                {
                    // Every statement binds the same encoded @path and runs in the shared
                    // transaction, so a failure before the commit rolls back all three tables
                    // together when the transaction is disposed.
                    await using var command = connection.CreateCommand(transaction, sql, ("@path", Encode(path)));
                    await command.ExecuteNonQueryAsync(cancellation).ConfigureAwait(false);
                }

                await transaction.CommitAsync(cancellation).ConfigureAwait(false);
            }

            // Reached only after the commit has succeeded.
            _logger.LogInformation(Resources.SignatureRemovedFromOutlookDatabase, path);
        }

        /// <summary>
        /// The picture's block row, and the link that makes the signature own it.
        /// </summary>
        public async Task WriteAttachmentAsync(DbConnection connection, DbTransaction transaction, int signatureRecordId,
            OutlookAttachment attachment, CancellationToken cancel)
        {
            // The same converted id goes into both rows, which is how the link row points at the
            // block row.
            var blockId = FileUtils.ToBlockId(attachment.BlockId);

            await using (var command = connection.CreateCommand(transaction,
                             "INSERT INTO Blocks (BlockID, BlockTag, PathToDataFile) VALUES (@blockId, @blockTag, @path)",
                             ("@blockId", blockId), ("@blockTag", OutlookSignatureAttachmentWriter.BlockTag), ("@path", Encode(attachment.RelativePath))))
            {
                await command.ExecuteNonQueryAsync(cancel).ConfigureAwait(false);
            }

            // Runs in the caller's transaction, so a rollback removes this link together with the
            // block row inserted above.
            await using (var command = connection.CreateCommand(transaction,
                             "INSERT INTO Signatures_OwnedBlocks (Record_RecordID, BlockID, BlockTag) VALUES (@recordId, @blockId, @blockTag)",
                             ("@recordId", signatureRecordId), ("@blockId", blockId), ("@blockTag", OutlookSignatureAttachmentWriter.BlockTag)))
            {
                await command.ExecuteNonQueryAsync(cancel).ConfigureAwait(false);
            }

            _logger.LogInformation(Resources.BlockWrittenToOutlookDatabase, attachment.BlockId);
        }

        /// <summary>
        /// The path is relative to the data folder; the new row's record id is returned.
        /// </summary>
        public async Task<long> WriteSignatureAsync(DbConnection connection, DbTransaction transaction, string path,
            CancellationToken cancellation)
        {
            // last_insert_rowid() is SQLite's id of the row most recently inserted on this
            // connection, so the SELECT must run on the same connection right after the INSERT.
            await using var command = connection.CreateCommand(transaction,
                "INSERT INTO Signatures (PathToDataFile) VALUES (@path); SELECT last_insert_rowid();", ("@path", Encode(path)));
            // ExecuteScalar yields the first column of the first row produced, which here is the
            // SELECT's id, converted to long.
            var recordId = Convert.ToInt64(await command.ExecuteScalarAsync(cancellation).ConfigureAwait(false));
            _logger.LogInformation(Resources.SignatureWrittenToOutlookDatabase, path);
            return recordId;
        }

        private async Task<DbConnection> OpenAsync(CancellationToken cancel)
        {
            // Every call creates a new connection, and whoever receives it must dispose it.
            var connection = _dbProviderFactory.CreateConnection();
            connection.ConnectionString = _connectionString;
            await connection.OpenAsync(cancel).ConfigureAwait(false);
            return connection;
        }

        /// <summary>
        /// The database keeps paths percent-encoded, a space as %20.
        /// </summary>
        private static string Encode(string path) => string.Join("/", path.Split('/').Select(Uri.EscapeDataString));
    }
}
