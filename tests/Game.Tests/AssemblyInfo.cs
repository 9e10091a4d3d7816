using Xunit;

// The engine stand-in keeps one scene in static state, as Unity has one running player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
