// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.GraphicsInterface): the font description of a text style.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public struct FontDescriptor
    {
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            TypeFace = typeFace;
            Bold = bold;
            Italic = italic;
            CharacterSet = characterSet;
            PitchAndFamily = pitchAndFamily;
        }

        public string TypeFace { get; private set; }
        public bool Bold { get; private set; }
        public bool Italic { get; private set; }
        public int CharacterSet { get; private set; }
        public int PitchAndFamily { get; private set; }
    }
}
