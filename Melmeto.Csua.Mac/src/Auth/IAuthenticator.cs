/*
 * Declares one asynchronous, cancellable login for a mail address that yields an MSAL
 * authentication result.
 */
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace Melmeto.Csua.Mac.Auth
{
    internal interface IAuthenticator
    {
        Task<AuthenticationResult> LoginAsync(MailAddress address, CancellationToken cancel);
    }
}
