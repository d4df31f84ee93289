/*
 * DES helper using ECB mode and PKCS7 padding. The key is the UTF-8 bytes of a string, and
 * ciphertext is carried as Base64. The key must encode to exactly 8 bytes, the DES key size. The
 * two methods report failures differently: Encrypt shows a message box and returns an empty
 * string, while Decrypt returns the text "error".
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace PeltaVio.Utils
{

    public class DesUtil
    {
        //DES加密算法 
        public static string Encrypt(string text, string Key)
        {
            try
            {
                string sKey = Key;
                SymmetricAlgorithm des = new DESCryptoServiceProvider();
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                // Throws for a key that is not 8 bytes: "abcdefgh" works but "abc" does not. Here
                // that exception lands in the catch.
                des.Key = Encoding.UTF8.GetBytes(sKey);


                ICryptoTransform desencrypt = des.CreateEncryptor();
                byte[] buffer = Encoding.UTF8.GetBytes(text);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, desencrypt, CryptoStreamMode.Write);
                cs.Write(buffer, 0, buffer.Length);
                cs.FlushFinalBlock();
                cs.Close();
                return Convert.ToBase64String(ms.ToArray());

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return "";
            }

        }

        //DES解密算法 
        public static string Decrypt(string ciphertext, string Key)
        {


            string sKey = Key;
            SymmetricAlgorithm des = new DESCryptoServiceProvider();
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            // Unlike in Encrypt, this assignment is outside the try, so a wrong-length key throws
            // to the caller.
            des.Key = Encoding.UTF8.GetBytes(sKey);

            // The IV is the provider's generated default, which ECB ignores.
            ICryptoTransform desdecrypt = des.CreateDecryptor(des.Key, des.IV);

            MemoryStream ms;
            CryptoStream cs;
            try
            {
                // Malformed Base64 and a padding failure in FlushFinalBlock both end in the catch
                // and return "error".
                byte[] buffer = Convert.FromBase64String(ciphertext);
                ms = new MemoryStream();
                cs = new CryptoStream(ms, desdecrypt, CryptoStreamMode.Write);
                cs.Write(buffer, 0, buffer.Length);
                cs.FlushFinalBlock();
            }
            catch (Exception)
            {
                  return "error";

            }
            cs.Close();
            return Encoding.UTF8.GetString(ms.ToArray());

        }
    }

}
