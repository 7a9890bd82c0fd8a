using Xunit;

// The app's IoC container (Mvx) is static and the speaker side binds fixed ports: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
