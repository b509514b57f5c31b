/*
 * Reads, writes and deletes token-cache bytes in the macOS keychain through native calls, using
 * the fixed service name and a caller-chosen account. Loading a missing item returns an empty
 * array, saving replaces an existing item, and clearing succeeds when nothing is stored. Any other
 * failing status is logged and thrown as a KeyChainException.
 */
namespace Melmeto.Csua.Mac.Auth
{
    using System;
    using System.Security;
    using System.Text;
    using Properties;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Stores token caches in the login keychain under one service name, keyed by account.
    /// </summary>
    public sealed class KeyChain : IKeyChain
    {
        /// <summary>
        /// Changing this value orphans caches saved under the old name.
        /// </summary>
        public const string Service = "com.melmeto.csua";
        private readonly ILogger<KeyChain> _logger;

        public KeyChain(ILogger<KeyChain> logger)
        {
            _logger = logger;
        }

        public void ClearTokenCache(string account)
            => DeleteKeyChainValue(Service, account);

        /// <summary>
        /// When no item exists, the null from the read becomes an empty array, so callers never
        /// receive null.
        /// </summary>
        public byte[] LoadTokenCache(string account)
            => GetKeyChainValue(Service, account) ?? Array.Empty<byte>();

        public void SaveTokenCache(string account, byte[] value)
            => SetKeyChainValue(Service, account, value);

        /// <summary>
        /// Null when the keychain holds no item for the service and account.
        /// </summary>
        private byte[] GetKeyChainValue(string service, string account)
        {
            // The native calls take byte buffers with explicit lengths rather than strings, so a
            // non-ASCII account name yields more bytes than characters.
            var serviceBytes = Encoding.UTF8.GetBytes(service);
            var accountBytes = Encoding.UTF8.GetBytes(account);
            var status = Native.GetGenericPassword(serviceBytes, serviceBytes.Length, accountBytes, accountBytes.Length,
                out var cfData, out var dataLength);

            if (status == SecStatusCode.ItemNotFound)
            {
                return null;
            }

            if (status != SecStatusCode.Success)
            {
                var exception = new KeyChainException(status);
                _logger.LogError(exception, Resources.KeyChainReadFailed);
                throw exception;
            }

            // The native read returns a data reference and its length; the bytes are copied into a
            // managed array before the reference is released.
            try
            {
                var value = new byte[dataLength];
                Native.GetCFDataBytes(cfData, value, dataLength);
                return value;
            }
            finally
            {
                // The release runs in finally, so the native reference is freed even when the copy
                // throws.
                Native.CFRelease(cfData);
            }
        }

        /// <summary>
        /// The native call does not overwrite an existing item, so a duplicate is deleted and the
        /// value set again.
        /// </summary>
        private void SetKeyChainValue(string service, string account, byte[] value)
        {
            var serviceBytes = Encoding.UTF8.GetBytes(service);
            var accountBytes = Encoding.UTF8.GetBytes(account);
            var status = Native.SetGenericPassword(serviceBytes, serviceBytes.Length, accountBytes, accountBytes.Length,
                value, value.Length, false);

            // If the retry after the delete also fails, its status falls through to the check
            // below and is thrown.
            if (status == SecStatusCode.DuplicateItem)
            {
                DeleteKeyChainValue(service, account);
                status = Native.SetGenericPassword(serviceBytes, serviceBytes.Length, accountBytes, accountBytes.Length,
                    value, value.Length, false);
            }

            if (status != SecStatusCode.Success)
            {
                var exception = new KeyChainException(status);
                _logger.LogError(exception, Resources.KeyChainWriteFailed);
                throw exception;
            }
        }

        private void DeleteKeyChainValue(string service, string account)
        {
            var serviceBytes = Encoding.UTF8.GetBytes(service);
            var accountBytes = Encoding.UTF8.GetBytes(account);
            var status = Native.DeleteGenericPassword(serviceBytes, serviceBytes.Length, accountBytes, accountBytes.Length);

            // An absent item counts as success, so clearing a cache that was never saved does not
            // throw.
            if (status != SecStatusCode.Success && status != SecStatusCode.ItemNotFound)
            {
                var exception = new KeyChainException(status);
                _logger.LogError(exception, Resources.KeyChainDeleteFailed);
                throw exception;
            }
        }
    }
}
