using System.Runtime.CompilerServices;

// The tests (tests/ThermaPalm.Tests.csproj) drive the handheld's internal pages (SaveAReading,
// SaveAReadingTwo, SavedReadingsPage) through their controls.
[assembly: InternalsVisibleTo("ThermaPalm.Tests")]
