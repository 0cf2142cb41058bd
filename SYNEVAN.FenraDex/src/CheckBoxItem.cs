/*
 * Pairs a display name with any tag object; ToString returns the name, so list controls show it.
 */
namespace SYNEVAN.FenraDex
{
    public class CheckBoxItem
    {
        public string Name;
        public object Tag;
        public CheckBoxItem(string name, object tag)
        {
            Name = name;
            Tag = tag;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
