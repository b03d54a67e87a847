using System.Runtime.CompilerServices;

// The tests drive the app's view models, most of which are internal.
[assembly: InternalsVisibleTo("LorroTix.Tests")]
