using Xunit;

// The timer tests wait for whole seconds on pool threads; run the classes one after the other so
// the peers and pollers of the other classes do not starve them under Mono.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
