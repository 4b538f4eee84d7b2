// The forms pump their own messages on the test's thread, one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
