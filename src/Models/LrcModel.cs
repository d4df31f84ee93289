/*
 * Pairs a lyric line's text and Time with the TextBlock showing it.
 */
using System.Windows.Controls;

namespace PeltaVio.Models
{
    public class LrcModel
    {
        public TextBlock c_LrcTb { set; get; }
        public string LrcText { set; get; }
        public double Time { set; get; }
    }
}
