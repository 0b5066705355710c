using Xunit;

// Config, DataProviderContainer and the commands are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
