/*
 * Static file helpers for saving, appending, reading, listing, deleting and measuring files and
 * folders, plus encryption routines. The byte and JSON routines use Rijndael in ECB mode with
 * PKCS7 padding and a key made from a string (Global.fileKey for the JSON pair). The stream
 * overloads do the same from one file to another, and the DES pair converts strings to and from
 * Base64. The other classes in this document read encrypted assets with ReadFileOfByte followed by
 * Decrypt.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
namespace AssemblyCSharp.Assets.Tool.DownLoad
{
    public class SystemIO
    {
        /// <summary>
        /// Shared by every GetFileName call; it holds only the split from the latest call.
        /// </summary>
        private static string[] fileName;
        /// <summary>
        /// 保存字节数组到文件
        /// </summary>
        /// <param name="_bytes"></param>
        /// <param name="_dirctoryUrl"></param>
        /// <param name="_fileName"></param>
        public static void SaveFile(byte[] _bytes, string _dirctoryUrl, string _fileName)
        {
            //执行创建目录及检查文件是否存在
            SaveFile(_dirctoryUrl, _fileName);
            // FileInfo.Create creates or truncates the file, but the folder must already exist,
            // since SaveFile(dir, name) creates nothing; SaveDirectory does that.
            FileStream _fl = new FileInfo(_dirctoryUrl + "/" + _fileName).Create();
            _fl.Write(_bytes, 0, _bytes.Length);
            _fl.Close();
            _fl.Dispose();
        }
        public static void SaveFile(string _string, string _dirctoryUrl, string _fileName)
        {
            //执行创建目录及检查文件是否存在
            SaveFile(_dirctoryUrl, _fileName);
            StreamWriter _sw = new FileInfo(_dirctoryUrl + "/" + _fileName).CreateText();
            // WriteLine adds a line break after the text, and ReadFileOfString reads back only up
            // to the first line break.
            _sw.WriteLine(_string);
            _sw.Close();
            _sw.Dispose();
        }
        /// <summary>
        /// 判断文件路径和文件夹是否存在,存在删除该文件
        /// </summary>
        /// <param name="_dirctoryUrl"></param>
        /// <param name="_fileName"></param>
        public static void SaveFile(string _dirctoryUrl, string _fileName)
        {
            // Deletes dir/name only when both the folder and the file exist.
            if (IsExistsDirectory(_dirctoryUrl) && IsExistsFile(_dirctoryUrl + "/" + _fileName))
            {
                RemoveFile(_dirctoryUrl + "/" + _fileName);
            }
        }
        /// <summary>
        /// 判断文件夹路径是否存在
        /// </summary>
        /// <param name="_dirctoryUrl"></param>
        public static void SaveDirectory(string _dirctoryUrl)
        {
            if (!IsExistsDirectory(_dirctoryUrl))
            {
                Directory.CreateDirectory(_dirctoryUrl);
            }
        }
        public static void FileCoppy(String OrignFile, String NewFile)
        {
            // With overwrite set, an existing target is replaced; File.Move below throws instead
            // when the target exists.
            File.Copy(OrignFile, NewFile, true);
        }
        public static void MoveFile(String OrignFile, String NewFile)
        {
            File.Move(OrignFile, NewFile);
        }

        /// <summary>
        /// 续传断点写入文件
        /// </summary>
        /// <param name="Path_Name"></param>
        /// <param name="dates"></param>
        /// <param name="length"></param>
        public static void WriteFile(String Path_Name, Byte[] dates, Int32 length)
        {
            FileStream fs;
            if (!File.Exists(Path_Name))
            {
                fs = File.Create(Path_Name);
            }
            else
            {
                fs = File.OpenWrite(Path_Name);
            }
            // A stream opened this way starts at position 0, so seeking by the length from Current
            // lands at the end: a 1000-byte file plus a 512-byte chunk becomes 1512 bytes.
            Int64 offset = fs.Length; fs.Seek(offset, SeekOrigin.Current);
            fs.Write(dates, 0, length);
            fs.Flush(); fs.Close(); fs.Dispose();
        }
        /// <summary>
        /// 续传断点读取文件
        /// </summary>
        /// <param name="Path_Name"></param>
        /// <returns></returns>
        public static Int64 GetFileLength(String Path_Name)
        {
            // A missing file reports 0 bytes; otherwise the length is read from a write stream and
            // the file is left unchanged.
            if (!File.Exists(Path_Name)) { return 0; }

            FileStream fs = File.OpenWrite(Path_Name);
            Int64 offset = fs.Length;
            fs.Close(); fs.Dispose();
            return offset;
        }
        /// <summary>
        /// 读取文件返回字符串
        /// </summary>
        /// <param name="_url"></param>
        /// <returns></returns>
        public static string ReadFileOfString(string _url)
        {
            if (IsExistsFile(_url))
            {
                StreamReader sr = File.OpenText(_url);
                // Returns only the first line; a missing file gives null.
                string _data = sr.ReadLine();
                sr.Close();
                sr.Dispose();
                return _data;
            }
            return null;
        }
        /// <summary>
        /// 读取文件返回字节数组
        /// </summary>
        public static byte[] ReadFileOfByte(string imagePath)
        {
            // FileMode.Open throws when the file does not exist; there is no existence check here.
            FileStream fs = new FileStream(imagePath, FileMode.Open);
            //创建文件长度的buffer
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            fs.Dispose();
            return bytes;
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="_url"></param>
        public static void RemoveDirectory(string _url)
        {
            if (IsExistsDirectory(_url))
            {
                string[] _url1 = Regex.Split(_url, "/", RegexOptions.IgnoreCase);
                // A trailing '/' leaves an empty last segment, so one character is trimmed before
                // adding "Temp": "a/b/" and "a/b" are both moved to "a/bTemp" and deleted.
                if (string.IsNullOrEmpty(_url1[_url1.Length - 1]))
                {
                    Directory.Move(_url, _url.Substring(0, _url.Length - 1) + "Temp");
                    Directory.Delete(_url.Substring(0, _url.Length - 1) + "Temp", true);
                }
                else
                {
                    // The folder is renamed first, then the renamed folder is deleted with all its
                    // contents.
                    Directory.Move(_url, _url + "Temp");
                    Directory.Delete(_url + "Temp", true);
                }
            }
        }
        /// <summary>
        ///  删除单个文件
        /// </summary>
        /// <param name="_url"></param>
        public static void RemoveFile(string _url)
        {
            if (IsExistsFile(_url))
            {
                File.Delete(_url);
            }
        }
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="_url"></param>
        /// <returns></returns>
        public static bool IsExistsFile(string _url)
        {
            return File.Exists(_url);
        }
        /// <summary>
        /// 判断文件夹是否存在
        /// </summary>
        /// <param name="_url"></param>
        /// <returns></returns>
        public static bool IsExistsDirectory(string _url)
        {
            return Directory.Exists(_url);
        }
        /// <summary>
        /// /传入地址,截取文件名字
        /// </summary>
        /// <param name="_url"></param>
        /// <returns></returns>
        public static string GetFileName(string _url)
        {
            if (string.IsNullOrEmpty(_url))
            {
                return "";
            }
            fileName = Regex.Split(_url, "/", RegexOptions.IgnoreCase);
            // Splits on '/' only: "a/b/c.png" gives "c.png", "a/b/" gives "", and a path using '\'
            // comes back whole.
            return fileName[fileName.Length - 1];
        }

        #region  读取文件
        /// <summary>
        /// 传入文件夹路径,读取里面所有子文件路径
        /// </summary>
        /// <param name="_url"></param>
        /// <returns></returns>
        public static List<string> GetFiles(string _url)
        {
            List<string> _writeTxt = new List<string>();
            string[] _files = Directory.GetFiles(_url);
            foreach (string _file in _files)
            {
                _writeTxt.Add(_file);
            }
            return _writeTxt;
        }

        public static void FileClear(string _fileUrl, string _name = "")
        {
            // With a name, a first-level file stays only if it is named exactly that or the name
            // without extension plus ".temp": for "scene.ab" both "scene.ab" and "scene.temp"
            // stay. Without a name every file is deleted.
            foreach (string _file in Directory.GetFiles(_fileUrl))//处理一级子文件夹的子文件
            {
                if (!string.IsNullOrEmpty(_name))
                {
                    string _fileName = SystemIO.GetFileName(_file);
                    if (_fileName != _name && _fileName != ErasePostfix(_name) + ".temp")//删除不是该场景包含的资源或未下载完的资源
                    {
                        RemoveFile(_file);
                    }
                }
                else { RemoveFile(_file); }

            }
            // Subfolders stay only when named exactly _name; with no name all of them are removed
            // whole through RemoveDirectory.
            foreach (string _floder in Directory.GetDirectories(_fileUrl))//处理一级子文件夹
            {
                if (!string.IsNullOrEmpty(_name))
                {
                    string _fileName = SystemIO.GetFileName(_floder);
                    if (_fileName != _name)//删除不是该场景包含的资源
                    {
                        RemoveDirectory(_floder);
                    }
                }
                else { RemoveDirectory(_floder); }

            }
        }

        /// <summary>
        /// 去除后缀返回文件名
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string ErasePostfix(string filePath)
        {
            // Cuts at the last '.' anywhere in the string: "a/b.c.png" gives "a/b.c", and a string
            // without a dot comes back unchanged.
            return filePath.LastIndexOf('.') < 0 ? filePath : filePath.Substring(0, filePath.LastIndexOf('.'));
        }
        /// <summary>
        /// 获取后缀
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetPostFix(string filePath)
        {
            // Keeps the dot: "a/b.png" gives ".png", and no dot gives "".
            return filePath.LastIndexOf('.') < 0 ? "" : filePath.Substring(filePath.LastIndexOf('.'), filePath.Length - filePath.LastIndexOf('.'));
        }
        #endregion
        public static byte[] GetFileBytes(string _path)
        {
            // The file is read as text and encoded again as UTF-8, so the result follows the
            // decoded text rather than the raw file bytes.
            string _text = File.ReadAllText(_path);
            return System.Text.Encoding.UTF8.GetBytes(_text);
        }
        #region  文件加密

        /// <summary>
        /// 配置json解密
        /// </summary>
        /// <param name="_url"></param>
        /// <returns></returns>
        public static string DecryptJson(string _url)
        {

            // Reads the whole file, decrypts it with Global.fileKey and decodes UTF-8; if
            // decryption fails, the raw bytes are decoded instead.
            return System.Text.Encoding.UTF8.GetString(Decrypt(ReadFileOfByte(_url), Global.fileKey));
        }
        public static byte[] EncryptJson(string _data)
        {
            UnityEngine.Debug.Log(_data);
            // The text is logged before its UTF-8 bytes are encrypted with Global.fileKey.
            return Encrypt(System.Text.Encoding.UTF8.GetBytes(_data), Global.fileKey);
        }
        //加密
        public static byte[] Encrypt(byte[] array, string key)
        {
            // Encoding.Default turns the key string into bytes; Rijndael accepts only 16, 24 or 32
            // key bytes, and any other length throws when Key is set.
            byte[] keyArray = System.Text.Encoding.Default.GetBytes(key);
            System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
            rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateEncryptor();
          
            // With 16-byte blocks PKCS7 always pads: 20 input bytes give 32, and 16 give 32.
            return cTransform.TransformFinalBlock(array, 0, array.Length);
        }
        /// <summary>
        /// 解密数组
        /// </summary>
        /// <param name="array">要解密的byte[]数组</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] array, string key)
        {
            byte[] byteArray = null;
            try
            {
                byte[] keyArray = System.Text.Encoding.Default.GetBytes(key);
                System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
                rDel.Key = keyArray;
                rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
                rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();

                byteArray = cTransform.TransformFinalBlock(array,0, array.Length);
            }
            catch(Exception)
            {
                // Any failure, such as a wrong key or input whose length is not a multiple of 16,
                // returns the input array itself instead of throwing.
                byteArray = array;
            }
           return byteArray;
        }
        /// <summary>
        /// 简单加密
        /// </summary>
        /// <param name="key"></param>
        /// <param name="readfile"></param>
        /// <param name="writefile"></param>
        public static void Encrypt(string key, string readfile, string writefile)
        {
            try
            {
                byte[] keyArray = System.Text.Encoding.Default.GetBytes(key);
                System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
                rDel.Key = keyArray;
                rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
                rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateEncryptor();
                // Output goes to writefile + "temp" and replaces writefile only after all streams
                // close, so a failed run leaves writefile untouched and the catch deletes the temp
                // file.
                FileStream fsout = new FileStream(writefile + "temp", FileMode.Create);
                CryptoStream csout = new CryptoStream(fsout, cTransform, CryptoStreamMode.Write);
                FileStream fsin = new FileStream(readfile, FileMode.Open);
                int data;
                while ((data = fsin.ReadByte()) != -1)
                {
                    // Bytes pass one at a time through the CryptoStream; closing csout writes the
                    // last padded block.
                    csout.WriteByte((byte)data);
                }
                fsin.Close();
                csout.Close();
                fsout.Close();
                if (IsExistsFile(writefile + "temp"))
                {
                    RemoveFile(writefile);
                    File.Move(writefile + "temp", writefile);
                    RemoveFile(writefile + "temp");
                }

            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("加密失败:" + e);
                if (IsExistsFile(writefile + "temp"))
                {
                    RemoveFile(writefile + "temp");
                }
            }
        }
        /// <summary>
        /// 简单解密
        /// </summary>
        /// <param name="key"></param>
        /// <param name="readfile"></param>
        /// <param name="writefile"></param>
        public static bool Decrypt(string key, string readfile, string writefile)
        {
            byte[] keyArray = System.Text.Encoding.Default.GetBytes(key);
            System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
            rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();
            // writefile is created or truncated before anything is read, and these streams are
            // opened outside the try, so failures here throw instead of returning false.
            FileStream fsout = new FileStream(writefile, FileMode.Create);
            CryptoStream csout = new CryptoStream(fsout, cTransform, CryptoStreamMode.Write);
            FileStream fsin = new FileStream(readfile, FileMode.Open);
            try
            {
                int data;
                while ((data = fsin.ReadByte()) != -1)
                {
                    csout.WriteByte((byte)data);
                }
                fsin.Close();
                csout.Close();
                fsout.Close();
                // True once every byte went through and the last block was written; an exception
                // during the copy gives false.
                return true;
            }
            catch (Exception)
            {
                fsin.Close();
                csout.Close();
                fsout.Close();
                return false;
            }
        }

        public string EncryptDES(string str)
        {
            try
            {
                byte[] key = System.Text.Encoding.UTF8.GetBytes("YOUR_KEY");
                byte[] initFV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

                var hex_data = System.Text.Encoding.UTF8.GetBytes(str);

                System.Security.Cryptography.DESCryptoServiceProvider desc = new System.Security.Cryptography.DESCryptoServiceProvider();
                MemoryStream m = new MemoryStream();
                // DES with the fixed key and vector above, in the provider's default CBC mode; the
                // result is Base64, and any exception returns the input string unchanged.
                CryptoStream cstream = new CryptoStream(m, desc.CreateEncryptor(key, initFV), CryptoStreamMode.Write);
                cstream.Write(hex_data, 0, hex_data.Length);
                cstream.FlushFinalBlock();
                return Convert.ToBase64String(m.ToArray());
            }
            catch
            {
                return str;
            }
        }


        public static string DecryptDES(string str)
        {
            try
            {
                byte[] key = System.Text.Encoding.UTF8.GetBytes("YOUR_KEY");
                byte[] initFV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
                // The input must be Base64 made with the same key and vector; bad text or a
                // padding error lands in the catch and returns the input as it was.
                byte[] hex_data = Convert.FromBase64String(str);

                System.Security.Cryptography.DESCryptoServiceProvider desc = new System.Security.Cryptography.DESCryptoServiceProvider();
                MemoryStream m = new MemoryStream();
                CryptoStream cstream = new CryptoStream(m, desc.CreateDecryptor(key, initFV), CryptoStreamMode.Write);
                cstream.Write(hex_data, 0, hex_data.Length);
                cstream.FlushFinalBlock();
                return System.Text.Encoding.UTF8.GetString(m.ToArray());
            }
            catch
            {
                return str;
            }
        }
        #endregion
        /// <summary>
        /// 获得文件夹大小
        /// </summary>
        /// <param name="dirPath">文件夹路径</param>
        /// <returns></returns>
        public static long GetDirectorySize(string dirPath)
        {
            // A missing folder counts as 0; otherwise file sizes here are summed and each
            // subfolder is added by recursion.
            if (!Directory.Exists(dirPath)) return 0L;
            long len = 0;

            DirectoryInfo di = new DirectoryInfo(dirPath);

            foreach (FileInfo fi in di.GetFiles())
            {
                len += fi.Length;
            }
            DirectoryInfo[] dis = di.GetDirectories();
            if (dis.Length > 0)
            {
                for (int i = 0; i < dis.Length; i++)
                {
                     len += GetDirectorySize(dis[i].FullName);
                }
            }
            return len;
        }
        /// <summary>
        /// 年龄例子
        /// </summary>
        /// <param name="birthdate"></param>
        /// <returns></returns>
        public static int GetAgeByBirthdate(DateTime birthdate)
        {
            DateTime now = DateTime.Now;
            int age = now.Year - birthdate.Year;
            // One is taken off while this year's birthday is still ahead: a year difference of 30
            // with the birthday next month gives 29.
            if (now.Month < birthdate.Month || (now.Month == birthdate.Month && now.Day < birthdate.Day))
            {
                age--; // 如果当前月份早于生日月份或者当前月份等于生日月份但当前日期早于生日，则年龄减一
            }
            // A birthdate in the future gives a negative value, which is returned as 0.
            if (age < 0)
                return 0;
            else
                return age;
        }
    }
}
