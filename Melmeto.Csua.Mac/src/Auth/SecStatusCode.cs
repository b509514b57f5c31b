/*
 * Mirrors Security framework OSStatus result codes, which the keychain calls in Native return
 * typed as this enum.
 */
namespace Melmeto.Csua.Mac.Auth
{
    public enum SecStatusCode
    {
        Success = 0,
        NoSuchKeyChain = -25294,
        DuplicateItem = -25299,
        ItemNotFound = -25300,
        BufferTooSmall = -25301,
        MissingEntitlement = -34018,
    }
}
