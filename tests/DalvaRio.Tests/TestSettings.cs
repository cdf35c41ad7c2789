using Xunit;

// The utilities share one static XmlDocument and the tests start and end real processes and
// services, so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
