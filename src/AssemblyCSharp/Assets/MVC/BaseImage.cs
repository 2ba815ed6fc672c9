/*
 * Builds Sprites from image files and byte arrays and caches the file-based ones by path in
 * images. The two path overloads and AndroidGetUserHeadImage check the cache first. Otherwise they
 * read the file, decrypting it with Global.fileKey except for the head image, decode it through
 * ByteToTex2d and store the new Sprite. The byte overload builds an uncached sprite. WebImage
 * downloads a file and passes its path on, while ClearImage and Clear drop cache entries.
 */
using UnityEngine;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System.Collections;
using AssemblyCSharp.Assets.Tool;
using System.Collections.Generic;

namespace AssemblyCSharp.Assets.MVC
{
    public class BaseImage : Singleton<BaseImage>
    {
        private Stack downloadArray = new Stack();
        Dictionary<string, Sprite> images = new Dictionary<string, Sprite>();

        #region WebImage
         public void WebImage(string _url, string id, int width, int height, System.Action<int, float> onProgress, System.Action<string, string> onComplete) {
            Debug.Log(_url);
            DownLoadFile web = new DownLoadFile();
            // A picture that failed to download leaves the image as it is.
            web.DownLoadRes(_url, id, onProgress, (_file, error) => { if (error == "") onComplete(_file, error); });
        }


        #endregion
        #region LocalOrWebImage
        /// <summary>
        /// 加载图集
        /// </summary>
        /// <param name="_file"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public Sprite Image(string _file, int width = 100, int height = 100)
        {
            // A cached Sprite is returned as is, so width and height passed on later calls for the
            // same path have no effect.
            if (images.ContainsKey(_file))
            {
                return images[_file];
            }
            if (SystemIO.IsExistsFile(_file))
            {
                Texture2D texture = BaseImage.ByteToTex2d(SystemIO.Decrypt(SystemIO.ReadFileOfByte(_file), Global.fileKey), width, height);
                BaseImage.SetTexture(texture);
                // Vector2.zero puts the pivot at the bottom-left corner, unlike the byte overload,
                // which centres it.
                Sprite _sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                _sprite.name = _file;
                images.Add(_file, _sprite);
                return _sprite;
            }
            Debug.Log(_file + "--文件不存在");
            return null;
        }
        /// <summary>
        /// 加载图集
        /// </summary>
        /// <param name="_file"></param>
        /// <returns></returns>
        public Sprite Image(string _url,string id,int width,int height)
        {
            // The cache key is the download folder for id plus the last '/' segment of the URL, so
            // a URL ending in "/a/head.png" maps to that folder plus "head.png".
            string _file = ResourcePool.GetDownLoadFileDirectory(id) + SystemIO.GetFileName(_url);
            if (images.ContainsKey(_file))
            {
                return images[_file];
            }
            if (SystemIO.IsExistsFile(_file))
            {
                Texture2D texture = BaseImage.ByteToTex2d(SystemIO.Decrypt(SystemIO.ReadFileOfByte(_file), Global.fileKey), width, height);
                BaseImage.SetTexture(texture);
                Sprite _sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                images.Add(_file, _sprite);
                return _sprite;
            }
            Debug.Log("文件不存在:" + _url);
            return null;
        }
        #endregion
        /// <summary>
        ///字节转图片
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public Sprite Image(byte[] bytes,int width,int height)
        {
            Texture2D texture = BaseImage.ByteToTex2d(bytes, width, height);
            BaseImage.SetTexture(texture);
            Sprite _sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            return _sprite;
        }
        /// <summary>
        /// 加载图像
        /// </summary>
        /// <param name="_file"></param>
        /// <returns></returns>
        public Sprite AndroidGetUserHeadImage(string _file)
        {
            if (images.ContainsKey(_file))
            {
                return images[_file];
            }
            if (SystemIO.IsExistsFile(_file))
            {
                // No decryption on this path: the file is decoded as a plain image.
                Texture2D texture = BaseImage.ByteToTex2d(SystemIO.ReadFileOfByte(_file));
                BaseImage.SetTexture(texture);
                Sprite _sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                images.Add(_file, _sprite);
                Debug.Log("文件加载成功");
                return _sprite;
            }
            Debug.Log("文件不存在");
            return null;
        }
        /// <summary>
        /// 删除图片
        /// </summary>
        /// <param name="_file"></param>
        public void ClearImage(string _file)
        {
            if (images.ContainsKey(_file))
            {
                // Only the cache entry is dropped; the Sprite and its texture are not destroyed
                // here.
                images.Remove(_file);
            }
        }
        #region UI图片处理
        private static void SetTexture(Texture2D tex2d)
        {
            // Every texture made in this class gets repeat wrapping and bilinear filtering.
            tex2d.wrapMode = TextureWrapMode.Repeat;
            tex2d.filterMode = FilterMode.Bilinear;
        }
        public static Texture2D ByteToTex2d(byte[] bytes,int w =100,int h=100)
        {
            // w and h only size the starting texture; LoadImage resizes it and changes its format
            // to match the decoded image data, so the final size comes from the bytes.
            Texture2D tex2d = new Texture2D(w,h,TextureFormat.ETC2_RGBA8,false,false);
            BaseImage.SetTexture(tex2d);
            tex2d.LoadImage(bytes);
            return tex2d;
        }
        #endregion
        public void Clear()
        {
            // Empties the whole cache; later calls read and decode their files again.
            images.Clear();        
        }
    }
}
