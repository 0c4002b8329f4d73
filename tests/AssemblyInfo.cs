// The engine stand-in keeps static state (time, input, the scene), so test classes never run in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
