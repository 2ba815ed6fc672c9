// Stand-in for the app's HTTP backend (not the real one): PNG/WAV/captcha/certificate makers.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

static class Media
{
    static readonly uint[] Crc = Enumerable.Range(0, 256).Select(n =>
    {
        uint c = (uint)n;
        for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    static uint Crc32(byte[] b, int off, int len)
    {
        uint c = 0xFFFFFFFFu;
        for (int i = off; i < off + len; i++) c = Crc[(c ^ b[i]) & 0xFF] ^ (c >> 8);
        return c ^ 0xFFFFFFFFu;
    }

    static void Be(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var b = new byte[4 + data.Length];
        Encoding.ASCII.GetBytes(type).CopyTo(b, 0);
        data.CopyTo(b, 4);
        Be(s, (uint)data.Length);
        s.Write(b);
        Be(s, Crc32(b, 0, b.Length));
    }

    // pixels: RGB, row-major
    public static byte[] Png(int w, int h, Func<int, int, int> rgb)
    {
        var raw = new MemoryStream();
        using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            for (int y = 0; y < h; y++)
            {
                var row = new byte[1 + w * 3];
                for (int x = 0; x < w; x++) { int c = rgb(x, y); row[1 + x * 3] = (byte)(c >> 16); row[2 + x * 3] = (byte)(c >> 8); row[3 + x * 3] = (byte)c; }
                z.Write(row);
            }
        var ms = new MemoryStream();
        ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var hdr = new MemoryStream();
        Be(hdr, (uint)w); Be(hdr, (uint)h);
        hdr.Write(new byte[] { 8, 2, 0, 0, 0 });
        Chunk(ms, "IHDR", hdr.ToArray());
        Chunk(ms, "IDAT", raw.ToArray());
        Chunk(ms, "IEND", Array.Empty<byte>());
        return ms.ToArray();
    }

    public static int Color(string key)
    {
        int h = 17;
        foreach (char ch in key) h = h * 31 + ch;
        var r = new Random(h);
        return (r.Next(60, 230) << 16) | (r.Next(60, 230) << 8) | r.Next(60, 230);
    }

    // a coloured square with a lighter inner square
    public static byte[] Square(string key, int size = 96)
    {
        int c = Color(key), light = ((((c >> 16) & 255) + 255) / 2 << 16) | ((((c >> 8) & 255) + 255) / 2 << 8) | (((c & 255) + 255) / 2);
        int m = size / 4;
        return Png(size, size, (x, y) => x >= m && x < size - m && y >= m && y < size - m ? light : c);
    }

    // 5x7 digits, one row per string, bit 4 = left column
    static readonly int[][] Font =
    {
        new[]{14,17,19,21,25,17,14}, new[]{4,12,4,4,4,4,14}, new[]{14,17,1,2,4,8,31}, new[]{31,2,4,2,1,17,14},
        new[]{2,6,10,18,31,2,2}, new[]{31,16,30,1,1,17,14}, new[]{6,8,16,30,17,17,14}, new[]{31,1,2,4,8,8,8},
        new[]{14,17,17,14,17,17,14}, new[]{14,17,17,15,1,2,12},
    };

    public static byte[] Captcha(string code)
    {
        const int W = 276, H = 83, S = 8;
        var rnd = new Random();
        var px = new int[W * H];
        for (int i = 0; i < px.Length; i++) px[i] = 0xF0F0F0 ^ (rnd.Next(24) * 0x010101);
        for (int n = 0; n < code.Length; n++)
        {
            int col = (rnd.Next(0, 140) << 16) | (rnd.Next(0, 140) << 8) | rnd.Next(0, 140);
            int ox = 28 + n * 58 + rnd.Next(-4, 5), oy = 14 + rnd.Next(-6, 7);
            var g = Font[code[n] - '0'];
            for (int r = 0; r < 7; r++)
                for (int c = 0; c < 5; c++)
                    if ((g[r] >> (4 - c) & 1) != 0)
                        for (int dy = 0; dy < S; dy++)
                            for (int dx = 0; dx < S; dx++)
                            {
                                int x = ox + c * S + dx + (r * S + dy) / 10, y = oy + r * S + dy;
                                if (x >= 0 && x < W && y >= 0 && y < H) px[y * W + x] = col;
                            }
        }
        for (int l = 0; l < 4; l++)
        {
            int y0 = rnd.Next(H), y1 = rnd.Next(H), col = rnd.Next(0x808080);
            for (int x = 0; x < W; x++) px[(y0 + (y1 - y0) * x / W) * W + x] = col;
        }
        return Png(W, H, (x, y) => px[y * W + x]);
    }

    public static byte[] Wav(double seconds, double freq)
    {
        const int Rate = 16000;
        int n = (int)(Rate * seconds);
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
        for (int i = 0; i < n; i++)
        {
            double env = Math.Min(1, Math.Min(i, n - i) / 800.0);
            w.Write((short)(Math.Sin(2 * Math.PI * freq * i / Rate) * 8000 * env));
        }
        w.Flush();
        return ms.ToArray();
    }

    public static X509Certificate2 Cert()
    {
        using var rsa = RSA.Create(2048);
        var req = new CertificateRequest("CN=files.example", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("files.example");
        req.CertificateExtensions.Add(san.Build());
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        using var c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pfx), null);
    }
}
