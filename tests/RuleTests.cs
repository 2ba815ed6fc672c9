// Rules the jobs rest on, through the app's own code, without a screen.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The helper classes run directly; only the tests that need the engine, its files or its
    /// frames go through App.Run.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// One 16-character key serves every encryption case.
        /// </summary>
        const string Key = "0123456789abcdef";

        [Fact]
        public void Cache_encryption_round_trips_and_a_wrong_key_gives_the_bytes_back()
        {
            var plain = Encoding.UTF8.GetBytes("头像 avatar bytes");
            // Encryption changes the bytes and the same key restores them. Decrypt with a
            // different 16-character key returns its input unchanged rather than garbage or an
            // exception.
            var stored = SystemIO.Encrypt(plain, Key);
            Assert.NotEqual(plain, stored);
            Assert.Equal(plain, SystemIO.Decrypt(stored, Key));
            Assert.Equal(stored, SystemIO.Decrypt(stored, "fedcba9876543210"));
        }

        [Fact]
        public void File_encryption_round_trips_through_a_decrypted_copy()
        {
            string dir = App.NewDataFolder();
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "a.wav"), new byte[] { 1, 2, 3, 4, 5 });
            // The file form writes an encrypted copy, and Decrypt reports true while writing the
            // restored copy. Encrypting a file onto itself gives the same bytes as encrypting to a
            // separate target.
            SystemIO.Encrypt(Key, Path.Combine(dir, "a.wav"), Path.Combine(dir, "b.wav"));
            Assert.True(SystemIO.Decrypt(Key, Path.Combine(dir, "b.wav"), Path.Combine(dir, "c.wav")));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(Path.Combine(dir, "c.wav")));
            SystemIO.Encrypt(Key, Path.Combine(dir, "a.wav"), Path.Combine(dir, "a.wav"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "b.wav")), File.ReadAllBytes(Path.Combine(dir, "a.wav")));
            File.WriteAllBytes(Path.Combine(dir, "config"), new byte[0]);
            // FileClear with "config" leaves only that file, so a.wav, b.wav and c.wav are
            // removed.
            SystemIO.FileClear(dir, "config");
            Assert.Equal(new[] { "config" }, Directory.GetFiles(dir).Select(Path.GetFileName));
        }

        [Fact]
        public void Preloading_skips_a_recording_that_does_not_decode_and_still_calls_back()
        {
            App.Run(() =>
            {
                string bad = Path.Combine(Application.persistentDataPath, "bad.wav"), good = Path.Combine(Application.persistentDataPath, "good.wav");
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllBytes(bad, new byte[] { 1, 2, 3, 4 });
                // 1600 samples at 16000 Hz make a 0.1-second clip. The 4-byte file does not
                // decode, yet the callback still fires and the good clip loads, checked to 3
                // decimals.
                File.WriteAllBytes(good, WavUtility.FromAudioClip(AudioClip.Create("a", 1600, 1, 16000, false), out _, false));
                bool done = false;
                Singleton<BaseMusic>.Instance.PreloadAudioClips(new List<string> { bad, good }, () => done = true);
                Assert.True(EngineHost.WaitUntil(() => done, 5));
                Assert.Equal(0.1f, Singleton<BaseMusic>.Instance.GetAudioClip(good).length, 3);
            });
        }

        [Fact]
        public void Downloads_tell_every_waiter_once_its_file_is_done_and_a_failed_batch_still_completes()
        {
            App.Run(() =>
            {
                var calls = new List<string>();
                string web = ResourcePool.GetWebUserHeadImg(), id = ResourcePool.GetBDUserImg();
                // The batch reports the missing none.png, and so does the single waiter for it.
                // t2's waiter sees its file on disk. Both t3 waiters are told once each. The
                // stopped t4 request never calls back.
                new DownLoadFile().DownLoadRes(new List<FileInfoData> { new FileInfoData(web + "t1.png", id), new FileInfoData(web + "none.png", id), new FileInfoData(web + "t2.png", id) },
                    null, (path, error) => calls.Add("batch " + error));
                // t2.png is fetched first, so it is not the batch's last file
                new DownLoadFile().DownLoadRes(web + "t2.png", id, null, (path, error) => calls.Add("t2 " + File.Exists(ResourcePool.GetDownLoadFileDirectory(id) + "t2.png")));
                new DownLoadFile().DownLoadRes(web + "none.png", id, null, (path, error) => calls.Add("none " + error));
                new DownLoadFile().DownLoadRes(web + "t3.png", id, null, (path, error) => calls.Add("t3"));
                var stopped = new DownLoadFile();
                stopped.DownLoadRes(web + "t4.png", id, null, (path, error) => calls.Add("t4"));
                new DownLoadFile().DownLoadRes(web + "t3.png", id, null, (path, error) => calls.Add("t3 waiter"));
                stopped.StopDownLoad();
                // No callback has run yet, so callbacks do not fire synchronously within
                // DownLoadRes.
                Assert.Empty(calls);
                EngineHost.WaitUntil(() => calls.Count == 5, 15);
                // The extra second gives any duplicate or late callback time to appear; ordinal
                // sorting then makes the comparison independent of completion order.
                EngineHost.Run(1);
                calls.Sort(System.StringComparer.Ordinal);
                Assert.Equal(new[] { "batch 下载失败:image/userHeadImg/none.png", "none 下载失败:image/userHeadImg/none.png", "t2 True", "t3", "t3 waiter" }, calls);
            });
        }

        [Fact]
        public void Role_key_picks_the_menu_and_an_unknown_key_falls_back_to_teacher()
        {
            // Known role keys pick their menu; "student", the empty key and a default RolesData
            // all fall back to teacher.
            var expected = new Dictionary<string, Identity> {
                { "admin", Identity.admin }, { "adminteacher", Identity.adminteacher }, { "layoutteacher", Identity.layoutteacher },
                { "teacher", Identity.teacher }, { "student", Identity.teacher }, { "", Identity.teacher } };
            foreach (var pair in expected)
                Assert.Equal(pair.Value, new UserInfo.RolesData { roleKey = pair.Key }.identity);
            Assert.Equal(Identity.teacher, new UserInfo.RolesData().identity);
        }
    }
}
