/*
 * Reads Apple Mail's accounts from the Accounts SQLite database and turns each IMAP, POP or
 * Exchange account into a MacMailAccount with a checked sending address. GetAccounts opens one
 * connection and collects the matching account rows. Over the same connection it then looks up
 * each account's archived IdentityEmailAddress property, and AccountRecord picks the address. Rows
 * without a usable address are logged and dropped, and a missing database gives an empty
 * collection instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Mail;
using Melmeto.Csua.Mac.Properties;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

    internal sealed class MacMailAccountLoader : IMacMailAccountLoader
    {
        private readonly DbProviderFactory _dbProviderFactory;
        private readonly ILogger _logger;
        private readonly IMacMailPaths _paths;
        private readonly IPListEditor _pListEditor;
        private readonly IArchiveAccessor _archiveAccessor;

        public MacMailAccountLoader
        (
            ILogger<MacMailAccountLoader> logger,
            IMacMailPaths paths,
            IPListEditor pListEditor,
            DbProviderFactory dbProviderFactory,
            IArchiveAccessor archiveAccessor
        )
        {
            _logger = logger;
            _paths = paths;
            _pListEditor = pListEditor;
            _dbProviderFactory = dbProviderFactory;
            _archiveAccessor = archiveAccessor;
        }

        /// <summary>
        /// Types of the accounts that send mail; SMTP and other accounts are left out.
        /// </summary>
        private static readonly string[] MailAccountTypes =
            { "com.apple.account.IMAP", "com.apple.account.POP", "com.apple.account.Exchange" };

        /// <summary>
        /// The mail accounts of the accounts database, each with the address it sends from.
        /// </summary>
        public IReadOnlyCollection<MacMailAccount> GetAccounts()
        {
            var databasePath = _paths.GetAccountsDatabasePath();

            // A missing database is not an error: the warning names the path and the caller gets
            // an empty collection.
            if (!File.Exists(databasePath))
            {
                _logger.LogWarning(Resources.AccountsDatabaseNotFound, databasePath);
                return Array.Empty<MacMailAccount>();
            }

            using var connection = _dbProviderFactory.CreateConnection();
            var builder = _dbProviderFactory.CreateConnectionStringBuilder();
            // The path goes through the connection string builder, so characters in it are quoted
            // rather than read as connection string syntax.
            builder["Data Source"] = databasePath;
            connection.ConnectionString = builder.ConnectionString;
            connection.Open();

            // All rows are read into this list, and the reader is disposed before the per-account
            // property queries run on the same connection.
            var records = new List<AccountRecord>();
            using (var command = connection.CreateCommand(null,
                       "SELECT a.Z_PK, a.ZIDENTIFIER, a.ZUSERNAME FROM ZACCOUNT a JOIN ZACCOUNTTYPE t ON t.Z_PK = a.ZACCOUNTTYPE "
                       + "WHERE t.ZIDENTIFIER IN (@imap, @pop, @exchange) ORDER BY a.Z_PK",
                       ("@imap", MailAccountTypes[0]), ("@pop", MailAccountTypes[1]), ("@exchange", MailAccountTypes[2])))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    records.Add(new AccountRecord
                    {
                        Z_PK = reader.GetInt64(0),
                        ZIDENTIFIER = reader.GetString(1),
                        ZUSERNAME = reader.IsDBNull(2) ? null : reader.GetString(2),
                    });
                }
            }

            // ToList runs the whole query, including every identity lookup, while the connection
            // is still open; the connection is disposed when the method returns. Accounts for
            // which ToAccount returned null are filtered out.
            return records
                .Select(record => record.ToAccount(owner => ReadIdentityEmailAddress(connection, owner),
                    address => _logger.LogWarning(Resources.IdentityEmailAddressNotValid, address)))
                .Where(account => account is not null)
                .ToList();
        }

        /// <summary>
        /// The account's archived IdentityEmailAddress property, or null.
        /// </summary>
        private string ReadIdentityEmailAddress(DbConnection connection, long owner)
        {
            using var command = connection.CreateCommand(null, "SELECT ZVALUE FROM ZACCOUNTPROPERTY WHERE ZOWNER = @owner AND ZKEY = @key",
                ("@owner", owner), ("@key", "IdentityEmailAddress"));
            // ExecuteScalar gives null when no property row exists and DBNull when the value is
            // NULL. Neither is a byte array, so the result is null and the caller falls back to
            // the user name.
            return command.ExecuteScalar() is byte[] value ? _archiveAccessor.UnarchiveFromZValue(value) : null;
        }

        /// <summary>
        /// Column names match the account table that the loader reads.
        /// </summary>
        private sealed class AccountRecord
        {
            public long Z_PK { set; private get; }
            public string ZIDENTIFIER { set; private get; }
            public string ZUSERNAME { set; private get; }

            /// <summary>
            /// The account with its identity address, else its user name; null (reported) when
            /// that is no valid address.
            /// </summary>
            public MacMailAccount ToAccount(Func<long, string> readIdentityEmailAddress, Action<string> reportInvalid)
            {
                var address = readIdentityEmailAddress(Z_PK) ?? ZUSERNAME;

                // A null or malformed address fails here and goes to the reporter, which logs it;
                // the null return drops the account in GetAccounts.
                if (!MailAddress.TryCreate(address, out var mailAddress))
                {
                    reportInvalid(address);
                    return null;
                }

                // Id is the account's ZIDENTIFIER text, which the settings writer uses as the key
                // for the account's selected signature.
                return new MacMailAccount { Id = ZIDENTIFIER, EmailAddress = new MacMailAddress(mailAddress) };
            }
        }
    }
}
