// Stand-in for the app's HTTP backend (not the real one): hosts the API (http 127.0.0.1:8091) and the file host (https 127.0.0.1:443).
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
var root = Path.Combine(Path.GetTempPath(), "apiserver-files-" + Guid.NewGuid().ToString("N")[..8]);
Api.Init(store, root);
AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(root, true); } catch { } };
var cert = Media.Cert();
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(IPAddress.Loopback, 8091);
    k.Listen(IPAddress.Loopback, 443, o => o.UseHttps(cert));
});
var app = builder.Build();
app.Map("/prod-api/{**path}", async (HttpContext h, string path) =>
{
    var r = new Req { H = h };
    await r.Read();
    return Results.Text(Api.Handle(r, path ?? ""), "application/json; charset=utf-8", Encoding.UTF8, 200);
});
app.MapGet("/server/{**path}", (string path) =>
{
    var full = Path.GetFullPath(Path.Combine(root, path ?? ""));
    if (!full.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(full)) return Results.NotFound();
    var ext = Path.GetExtension(full).ToLowerInvariant();
    var type = ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : ext == ".wav" ? "audio/wav" : ext == ".mp3" ? "audio/mpeg" : "application/octet-stream";
    return Results.Bytes(File.ReadAllBytes(full), type);
});
await app.StartAsync();
Console.WriteLine("ApiServer ready");
Console.Out.Flush();
await app.WaitForShutdownAsync();

class Refuse(string msg, int code = 501) : Exception(msg) { public int Code = code; }

class Req
{
    public HttpContext H;
    public Dictionary<string, string> Q = new(), F = new();
    public JsonElement J;
    public List<(string name, string file, byte[] data)> Files = new();
    public Staff Me;

    public async Task Read()
    {
        foreach (var kv in Pairs(H.Request.QueryString.Value?.TrimStart('?'), false)) Q.TryAdd(kv.Key, kv.Value);
        if (!HttpMethods.IsPost(H.Request.Method)) return;
        var ms = new MemoryStream();
        await H.Request.Body.CopyToAsync(ms);
        var body = ms.ToArray();
        var ct = H.Request.ContentType ?? "";
        var bm = Regex.Match(ct, @"boundary=""?([^"";]+)""?", RegexOptions.IgnoreCase);
        if (ct.Contains("multipart", StringComparison.OrdinalIgnoreCase) && bm.Success) Multipart(body, bm.Groups[1].Value.Trim());
        else if (ct.Contains("urlencoded", StringComparison.OrdinalIgnoreCase))
            foreach (var kv in Pairs(Encoding.UTF8.GetString(body), true)) F.TryAdd(kv.Key, kv.Value);
        else try { J = JsonDocument.Parse(body).RootElement; }
            catch { foreach (var kv in Pairs(Encoding.UTF8.GetString(body), true)) F.TryAdd(kv.Key, kv.Value); }
    }

    static IEnumerable<KeyValuePair<string, string>> Pairs(string s, bool plus)
    {
        if (string.IsNullOrEmpty(s)) yield break;
        foreach (var part in s.Split('&'))
        {
            if (part.Length == 0) continue;
            int i = part.IndexOf('=');
            string k = i < 0 ? part : part[..i], v = i < 0 ? "" : part[(i + 1)..];
            if (plus) { k = k.Replace('+', ' '); v = v.Replace('+', ' '); }
            yield return new(Uri.UnescapeDataString(k), Uri.UnescapeDataString(v));
        }
    }

    static int Find(byte[] b, byte[] pat, int from)
    {
        for (int i = Math.Max(from, 0); i <= b.Length - pat.Length; i++)
        {
            int j = 0;
            while (j < pat.Length && b[i + j] == pat[j]) j++;
            if (j == pat.Length) return i;
        }
        return -1;
    }

    void Multipart(byte[] body, string boundary)
    {
        var sep = Encoding.ASCII.GetBytes("--" + boundary);
        var crlf2 = "\r\n\r\n"u8.ToArray();
        int pos = Find(body, sep, 0);
        while (pos >= 0)
        {
            int start = pos + sep.Length;
            if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
            int next = Find(body, sep, start);
            if (next < 0) break;
            int end = next >= 2 && body[next - 2] == '\r' && body[next - 1] == '\n' ? next - 2 : next;
            int hdr = Find(body, crlf2, start);
            if (hdr >= 0 && hdr <= end)
            {
                var head = Encoding.UTF8.GetString(body, start, hdr - start);
                var data = body[(hdr + 4)..Math.Max(end, hdr + 4)];
                var name = Regex.Match(head, @"(?<![a-z])name=""([^""]*)""", RegexOptions.IgnoreCase).Groups[1].Value;
                var file = Regex.Match(head, @"filename=""([^""]*)""", RegexOptions.IgnoreCase);
                if (file.Success) Files.Add((name, file.Groups[1].Value, data));
                else F.TryAdd(name, Encoding.UTF8.GetString(data));
            }
            pos = next;
        }
    }

    public string P(string k)
    {
        if (F.TryGetValue(k, out var v)) return v;
        if (J.ValueKind == JsonValueKind.Object && J.TryGetProperty(k, out var e))
            return e.ValueKind switch
            {
                JsonValueKind.String => e.GetString(),
                JsonValueKind.Null or JsonValueKind.Undefined => null,
                JsonValueKind.True => "True",
                JsonValueKind.False => "False",
                _ => e.GetRawText()
            };
        return Q.TryGetValue(k, out v) ? v : null;
    }
    public string S(string k) => (P(k) ?? "").Trim();
    public bool Has(string k) => P(k) != null;
    public int I(string k, int d = 0) => int.TryParse(S(k), out var v) ? v : d;
    public long L(string k) => long.TryParse(S(k), out var v) ? v : 0;
    public bool B(string k) => S(k).Equals("true", StringComparison.OrdinalIgnoreCase) || S(k) == "1";
}
