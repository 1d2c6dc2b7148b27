// The tests share the program's process-wide container and the current folder, so they run one
// at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
