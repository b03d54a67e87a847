using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("LorroTix.Tests")]
