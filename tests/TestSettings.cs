using Xunit;

// The Revit stand-in keeps documents' results accesses and the results events in static state that every test touches
// (SdxModel adds its package through them); tests run one at a time so that none sees another's changes half made.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
