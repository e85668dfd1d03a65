using Xunit;

// The libraries keep static state (e.g. TransformationParameters's DatumChecker) as the single-threaded program does: run tests one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
