using System.Runtime.CompilerServices;

// The lead's test project (tests/FenraDex.Tests) calls the internal sign-in, token refresh and ParameterCollection.
[assembly: InternalsVisibleTo("FenraDex.Tests")]
