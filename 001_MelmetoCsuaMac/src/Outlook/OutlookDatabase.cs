using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

#pragma warning disable AZC0012 // Avoid single word API names.
#pragma warning disable AZC0007 // DO provide a Task or Task<T> return value when marking method with the async keyword.
#pragma warning disable AZC0110 // DO NOT use await keyword in possibly synchronous scope.

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    ///     A wrapper around the Outlook or Outlook Hx database.
    /// </summary>
    internal sealed class OutlookDatabase : IOutlookDatabase
    {
        /// <summary>
        /// Built from the path given to the constructor.
        /// </summary>
        private readonly string _connectionString;
        /// <summary>
        /// Supplies the provider-specific connection and command objects.
        /// </summary>
        private readonly DbProviderFactory _dbProviderFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// The same wrapper serves both the Outlook and the Outlook Hx database; the path selects
        /// which.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookDatabase(string path, ILogger<OutlookDatabase> logger, DbProviderFactory dbProviderFactory)
        {
        }
    }
}
