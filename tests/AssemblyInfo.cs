using Xunit;

// The program's loggers, configuration and module list are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
