namespace Melmeto.Csua.Mac.Auth
{
    using System.Security;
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

        public void SaveTokenCache(string account, byte[] value)
            => SetKeyChainValue(Service, account, value);
    }
}
