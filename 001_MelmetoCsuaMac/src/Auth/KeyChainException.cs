namespace Melmeto.Csua.Mac.Auth
{
    using System;

    /// <summary>
    /// Carries the keychain status code from a failed call.
    /// </summary>
    [Serializable]
    public sealed class KeyChainException : Exception
    {
        private readonly SecStatusCode _status;

        public SecStatusCode Status => _status;
    }
}
