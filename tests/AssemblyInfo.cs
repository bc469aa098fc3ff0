using Xunit;

// The engine stand-in is one world per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
