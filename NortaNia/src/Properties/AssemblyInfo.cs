using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("NortaNia.Tests")]
