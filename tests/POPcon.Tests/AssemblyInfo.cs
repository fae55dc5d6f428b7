using Xunit;

// The jobs under test use the current directory, files beside the assemblies and servers on fixed
// local ports, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
