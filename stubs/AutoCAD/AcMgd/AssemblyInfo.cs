// Stand-in for the CAD host's managed API: assembly attributes. The host window (acad.exe) reaches the
// stand-in's internals (documents, drawings, menus) to show them.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("acad")]
