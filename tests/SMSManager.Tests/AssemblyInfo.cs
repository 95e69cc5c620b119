using Xunit;

// User, proxy and Provider hold static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
