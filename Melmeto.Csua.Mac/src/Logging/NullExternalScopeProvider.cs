/*
 * Supplies one shared logging scope provider that records nothing: pushing a scope returns
 * NullScope.Instance, and ForEachScope never calls its callback, so no scope state is ever
 * reported.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.Logging
{
    internal sealed class NullExternalScopeProvider : IExternalScopeProvider
    {
        private static readonly IExternalScopeProvider NullInstance = new NullExternalScopeProvider();

        private NullExternalScopeProvider()
        {
        }

        public static IExternalScopeProvider Instance => NullInstance;

        IDisposable IExternalScopeProvider.Push(object state) => NullScope.Instance;

        void IExternalScopeProvider.ForEachScope<TState>(Action<object, TState> callback, TState state)
        {
        }
    }
}
