/*
 * Declares clearing, loading and saving a token cache as raw bytes, keyed by an account string.
 */
namespace Melmeto.Csua.Mac.Auth
{
    public interface IKeyChain
    {
        void ClearTokenCache(string account);
        byte[] LoadTokenCache(string account);
        void SaveTokenCache(string account, byte[] value);
    }
}
