/*
 * Hands out OutlookDatabase wrappers for any database path, passing along the logger and provider
 * factory it was built with, so every wrapper opens connections the same way.
 */
using Melmeto.Csua.Mac.Download;
using Microsoft.Extensions.Logging;
using System.Data.Common;

namespace Melmeto.Csua.Mac.Outlook
{
	/// <summary>
	/// Creates OutlookDatabase instances sharing one logger and provider factory.
	/// </summary>
	internal sealed class OutlookDatabaseFactory : IOutlookDatabaseFactory
	{
		private readonly DbProviderFactory _dbProviderFactory;
		private readonly ILogger<OutlookDatabase> _logger;

		public OutlookDatabaseFactory(ILogger<OutlookDatabase> logger, DbProviderFactory dbProviderFactory)
		{
			_logger = logger;
			_dbProviderFactory = dbProviderFactory;
		}

		/// <summary>
		/// Each call builds a new wrapper, and nothing is cached per path.
		/// </summary>
		public IOutlookDatabase CreateDatabase(string path) => new OutlookDatabase(path, _logger, _dbProviderFactory);
	}
}
