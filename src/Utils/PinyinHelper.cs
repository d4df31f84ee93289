/*
 * Lists the pinyin readings of the first character of text, for choosing a reading of a polyphonic
 * character.
 */
using Microsoft.International.Converters.PinYinConverter;
using System;
using System.Collections;
using System.Windows;

namespace PeltaVio.Utils
{
    class PinyinHelper
    {
        public static ArrayList GetPinYinArray(string text)
        {
            ChineseChar cc = null;
            try
            {
                // An empty string or a character the converter does not know lands in the catch,
                // which shows a message and returns null.
                cc = new ChineseChar(text[0]);
            }
            catch
            {
                MessageBox.Show("请选择汉字");
                return null;
            }
            
            ArrayList list = new ArrayList();
            var pinyins = cc.Pinyins;

            // An empty second slot means the character has one reading: a message is shown and an
            // empty list is returned. Otherwise each non-null reading is lowercased and wrapped in
            // a KeyValue<string>.
            if (pinyins[1] == null)
            {
                MessageBox.Show("当前文字不是多音字", "");
            }
            else
            {
                foreach (string _pinyin in pinyins)
                {

                    if (_pinyin != null)
                    {
                        string pinyin = _pinyin.ToLower();
                        list.Add(new KeyValue<string>(pinyin));
                    }
                }
            }
            return list;
        }
    }
}
