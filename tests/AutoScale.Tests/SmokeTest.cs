using Xunit;

// Tests open loopback peers, pseudo-terminals and files beside the test assembly: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
