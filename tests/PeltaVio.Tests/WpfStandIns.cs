// The only WPF types that the linked program files name. WPF can't load here, so these record
// what the user would be shown instead.
using System.Collections.Generic;

namespace System.Windows
{
    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static void Show(string text)
        {
            Shown.Add(text);
        }
    }
}

namespace System.Windows.Controls
{
    public class Image
    {
    }
}
