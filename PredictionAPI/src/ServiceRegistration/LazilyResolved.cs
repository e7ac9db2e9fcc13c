namespace PredictionAPI.ServiceRegistration
{
    /// <summary>
    /// Lazy&lt;T&gt; whose value is resolved from the DI container on first use.
    /// </summary>
    internal class LazilyResolved<T> : Lazy<T>
    {
        public LazilyResolved(IServiceProvider serviceProvider)
            : base(serviceProvider.GetRequiredService<T>)
        {
        }
    }
}
