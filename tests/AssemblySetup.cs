using Xunit;

// The engine stand-in is static: tests never run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
