namespace Melmeto.Csua.Mac.Configuration
{
    /// <summary>
    /// Values bound from configuration; all stay null until bound.
    /// </summary>
    internal sealed class AuthenticationOptions
    {
        public string Authority { get; set; } = default!;

        public string ClientId { get; set; } = default!;

        public string RedirectUri { get; set; } = default!;
    }
}
