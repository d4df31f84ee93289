// Stand-in for Microsoft.International.Converters.PinYinConverter (ChnCharInfo). It carries no
// pronunciation dictionary: it refuses a character that is not a Chinese ideograph, and gives an
// ideograph no known pinyin.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        public ChineseChar(char ch)
        {
            if (ch < '\u4E00' || ch > '\u9FFF')
            {
                throw new NotSupportedException("Not a Chinese ideograph: " + ch);
            }
        }

        public ReadOnlyCollection<string> Pinyins { get; } = new ReadOnlyCollection<string>(new string[8]);
    }
}
