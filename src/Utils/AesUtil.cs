/*
 * Symmetric AES helper. The byte-level Encrypt and Decrypt take an AesModel carrying data, key,
 * IV, mode and padding. The string overloads wrap them with ECB mode, PKCS7 padding, UTF-8 text
 * and Base64 ciphertext. Both byte methods derive a 16-byte key and IV from the strings in the
 * same way, so a value encrypted here decrypts only with the same key string and settings.
 * Failures inside the crypto streams are swallowed and show up as a null result, which the string
 * overloads turn into an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PeltaVio.Utils
{
    public class AesUtil
    {
        /// <summary>
        /// Settings for one call. Key and IV are plain strings that are padded or cut to 16 bytes,
        /// and Data is the plaintext for Encrypt or the ciphertext for Decrypt.
        /// </summary>
        public class AesModel
        {
            public byte[] Data { get; set; }
            public string Key { get; set; }
            public string IV { get; set; }
            public CipherMode Mode { get; set; }
            public PaddingMode Padding { get; set; }
        }
        //指定加密算法为AES  
        //指定加密模式为  ECB 

        public static byte[] Encrypt(AesModel aesModel)
        {
            //先进行Key的填充
            byte[] keyArray = new byte[16];//初始化长度16byte的字节数组
            // Pads with spaces to 16 characters before encoding, then keeps the first 16 bytes.
            // Key "abc" becomes "abc" plus 13 spaces, and a longer key is cut after its 16th byte.
            // A null Key throws here, outside the try.
            byte[] sourceKeyArray = Encoding.UTF8.GetBytes(aesModel.Key.PadRight(keyArray.Length));//将原来的秘钥转为字节数组并且赋值到keyArray
            Array.Copy(sourceKeyArray, keyArray, keyArray.Length); //将sourceKeyArray拷贝到keyArray对应位置个数的数据

            //再对IV进行填充
            byte[] ivArray = new byte[16];
            // The IV is derived the same way, so the default empty IV becomes 16 spaces. ECB mode
            // does not use the IV, so it only matters for chained modes such as CBC.
            byte[] sourceIVArray = Encoding.UTF8.GetBytes(aesModel.IV.PadRight(ivArray.Length));
            Array.Copy(sourceIVArray, ivArray, ivArray.Length);

            //执行加密
            var rDel = new RijndaelManaged
            {
                //秘钥 参考  key  
                Key = keyArray,
                //偏移量  参考  iv  
                IV = ivArray,
                //加密的一个模式   ECB  CBC
                Mode = aesModel.Mode,
                Padding = aesModel.Padding
            };
            byte[] result = null;

            // Any exception from the transform, such as one caused by an unsuitable padding
            // setting, is caught below and leaves result null.
            try
            {
                using (MemoryStream ms = new MemoryStream())//作为内存缓存的流
                {
                    using (CryptoStream cs = new CryptoStream(ms, rDel.CreateEncryptor(), CryptoStreamMode.Write))//加密流   目标流 加密转换  往内存写入
                    {
                        cs.Write(aesModel.Data, 0, aesModel.Data.Length);//开始加密 写
                        // FlushFinalBlock writes the padded last block; reading ms before it would
                        // miss the tail of the ciphertext.
                        cs.FlushFinalBlock();//写完后要强制释放 
                        result = ms.ToArray();//读取内存流内容到字节数组
                    }
                }
            }
            catch
            { }

            return result;
        }
        /// <summary>
        /// Mirrors Encrypt with the same key and IV derivation, but the CryptoStream reads from the
        /// ciphertext and the plaintext is copied out in 1 MiB chunks until Read returns 0. A
        /// failure such as a padding error during decryption leaves result null.
        /// </summary>
        public static byte[] Decrypt(AesModel aesModel)
        {
            //解密步骤与加密相反

            byte[] keyArray = new byte[16];
            byte[] sourceKeyArray = Encoding.UTF8.GetBytes(aesModel.Key.PadRight(keyArray.Length));
            Array.Copy(sourceKeyArray, keyArray, keyArray.Length);

            byte[] ivArray = new byte[16];
            byte[] sourceIVArray = Encoding.UTF8.GetBytes(aesModel.IV.PadRight(ivArray.Length));
            Array.Copy(sourceIVArray, ivArray, ivArray.Length);


            var rDel = new RijndaelManaged
            {
                Key = keyArray,
                IV = ivArray,
                Mode = aesModel.Mode,
                Padding = aesModel.Padding
            };
            byte[] result = null;

            try
            {
                using (MemoryStream ms = new MemoryStream(aesModel.Data))
                {
                    using (CryptoStream cs = new CryptoStream(ms, rDel.CreateDecryptor(), CryptoStreamMode.Read))//解密流   源流 解密转换  读取
                    {
                        using (MemoryStream destMs = new MemoryStream())
                        {
                            byte[] destBuffer = new byte[1048576];
                            int readLen = 0;
                            while ((readLen = cs.Read(destBuffer, 0, destBuffer.Length)) > 0)
                            {
                                destMs.Write(destBuffer, 0, readLen);
                            }
                            result = destMs.ToArray();
                        }
                    }
                }
            }
            catch
            { }

            return result;
        }

        /// <summary>
        /// Applies ECB and PKCS7 to the UTF-8 bytes of data and returns Base64, or an empty string
        /// when encryption failed.
        /// </summary>
        public static string Encrypt(string data,string key,string iv="")
        {
            var dataArray = Encoding.UTF8.GetBytes(data);
            var result=  Encrypt(new AesModel
            {
                Data = dataArray,
                Key = key,  
                IV= iv,
                Mode = CipherMode.ECB,  
                Padding= PaddingMode.PKCS7
            });
            if (result == null)
                return "";
            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// Inverse of the string Encrypt. Base64 decoding runs before any try, so malformed input
        /// throws FormatException to the caller, while a failed decryption returns an empty string.
        /// </summary>
        public static string Decrypt(string data, string key, string iv = "")
        {
            byte[] dataArray = Convert.FromBase64String(data);
            var result = Decrypt(new AesModel
            {
                Data = dataArray,
                Key = key,
                IV = iv,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            });
            if (result == null)
                return "";
            return Encoding.UTF8.GetString(result);
        }
    }
}
