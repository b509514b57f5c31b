/*
 * Seven states, with Unknown first, so Unknown is the default value zero.
 */
namespace Melmeto.Csua.Mac
{
    enum UpdateStatus
    {
        Unknown,
        Error,
        Pending,
        Skipped,
        Postponed,
        Downloaded,
        Saved
    }
}
