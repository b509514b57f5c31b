/*
 * Declares finding one signature for an Outlook profile, mail address and template GUID, with a
 * nullable result when nothing matches, and synchronously listing a profile's signature paths.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookSignatureFileReader
    {
        Task<OutlookSignature?> FindSignatureAsync(OutlookProfile profile, MailAddress address,
            Guid templateId, CancellationToken cancel);

        /// <summary>
        /// With melmetoOnly set, lists only this agent's signatures.
        /// </summary>
        IReadOnlyCollection<string> ListSignaturePaths(OutlookProfile profile, bool melmetoOnly);
    }
}
