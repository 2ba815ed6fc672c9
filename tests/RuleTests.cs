// Rules the jobs rest on, through the app's own code, without a screen.
using System.Collections.Generic;
using System.IO;
using System.Text;
using AssemblyCSharp.Assets.Tool.DownLoad;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        const string Key = "0123456789abcdef";

        [Fact]
        public void Cache_encryption_round_trips_and_a_wrong_key_gives_the_bytes_back()
        {
            var plain = Encoding.UTF8.GetBytes("头像 avatar bytes");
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
            SystemIO.Encrypt(Key, Path.Combine(dir, "a.wav"), Path.Combine(dir, "b.wav"));
            Assert.True(SystemIO.Decrypt(Key, Path.Combine(dir, "b.wav"), Path.Combine(dir, "c.wav")));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(Path.Combine(dir, "c.wav")));
        }

        [Fact]
        public void Role_key_picks_the_menu_and_an_unknown_key_falls_back_to_teacher()
        {
            var expected = new Dictionary<string, Identity> {
                { "admin", Identity.admin }, { "adminteacher", Identity.adminteacher }, { "layoutteacher", Identity.layoutteacher },
                { "teacher", Identity.teacher }, { "student", Identity.teacher }, { "", Identity.teacher } };
            foreach (var pair in expected)
                Assert.Equal(pair.Value, new UserInfo.RolesData { roleKey = pair.Key }.identity);
            Assert.Equal(Identity.teacher, new UserInfo.RolesData().identity);
        }
    }
}
