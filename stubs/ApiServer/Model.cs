// Stand-in for the app's HTTP backend (not the real one): the in-memory state loaded from seed.json.
using System.Text.Json;

class Org { public int id, status, commentStatus, checkStatus; public string name, address, phone, linkman, img, createTime; }
class Grant { public int org; public string role; public bool open = true; }
class Staff { public int id; public string login, password, nick, phone, sex, avatar, createTime; public List<Grant> grants = new(); }
class Student { public long id; public string phone, name, sex, age, img, createTime; public bool banned; }
class Bind { public int org; public long student; public string remark = "", createTime; }
class Unlock { public int id, org, level, status; public long student; public string orderNumber, createTime, updateTime; }
class Refund { public int id, org, status, approver; public long student; public string orderNumber, shopName, cause, createTime, updateTime; }
class Reading { public string no, cn, en, sys; public int type; public List<string[]> lines; }
class Unit { public int unit; public string name; public List<Reading> reads; }
class Level { public int level, open; public string text; public List<Unit> units; }
class Cls { public int id, org, level, status; public string name, start, end, createTime, updateTime; public List<int> teachers = new(), unlocked = new(); public List<long> students = new(); }
class Plan { public int id, cls, unit; public string type, text, read; }
class Hw { public int id, cls, plan, unit; public string read, createTime; }
class Notice { public int cls; public string text, time; }
class Work { public int id; public long student; public string read, createTime; }
// kind 0 = paid comment order (org), kind 1 = class homework submission (task)
class Comment { public int id, works, kind, task, org, status, teacher, ttl = 600, lockBy; public string text = "", audio = "", createTime; public DateTime lockUntil; }
class Report { public int id, works, org, status; public long reporter; public string content, message = "", createTime, updateTime; }
class Ver { public string number, url, message, createTime; public int updateType; }

class Store
{
    public List<Org> orgs = new();
    public List<Staff> staff = new();
    public List<Student> students = new();
    public List<Bind> binds = new();
    public List<Unlock> unlocks = new();
    public List<Refund> refunds = new();
    public List<Level> levels = new();
    public List<Cls> classes = new();
    public List<Plan> plans = new();
    public List<Hw> tasks = new();
    public List<Notice> notices = new();
    public List<Work> works = new();
    public List<Comment> comments = new();
    public List<Report> reports = new();
    public Ver version;

    public static Store Load(string path) =>
        JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });

    public IEnumerable<Reading> Readings => levels.SelectMany(l => l.units.SelectMany(u => u.reads));
    public Reading Read(string no) => Readings.FirstOrDefault(r => r.no == no);
    public (Level, Unit) LevelOf(string no)
    {
        foreach (var l in levels) foreach (var u in l.units) if (u.reads.Any(r => r.no == no)) return (l, u);
        return (null, null);
    }
    public static IEnumerable<string> AudioNames(Work w, Reading r) =>
        Enumerable.Range(1, r?.lines.Count ?? 0).Select(i => $"w{w.id}_{i}.wav");
}
