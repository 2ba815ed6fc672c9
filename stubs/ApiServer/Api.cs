// Stand-in for the app's HTTP backend (not the real one): every /prod-api endpoint, computed from the Store.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using J = System.Collections.Generic.Dictionary<string, object>;

static class Api
{
    static Store D;
    static string Root;
    static readonly object Gate = new();
    static readonly Dictionary<string, int> Tokens = new();
    static readonly Dictionary<string, string> Captchas = new();
    static readonly string[] Keys = { "admin", "adminteacher", "layoutteacher", "teacher" };
    static readonly Dictionary<string, (int id, string name)> Roles = new()
    { ["admin"] = (1, "超级管理员"), ["adminteacher"] = (5, "机构管理员"), ["layoutteacher"] = (4, "排课老师"), ["teacher"] = (3, "授课老师") };
    static readonly JsonSerializerOptions Jo = new() { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly HashSet<string> Open = new(StringComparer.OrdinalIgnoreCase) { "captchaImage", "login", "system/versioninfo/getAppVersion" };
    static readonly Dictionary<string, Func<Req, object>> Routes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["captchaImage"] = Captcha, ["login"] = Login, ["getInfo"] = Info, ["system/versioninfo/getAppVersion"] = Version,
        ["teachers/worksapplycomment/list"] = Orders, ["teachers/worksapplycomment/detail"] = Detail,
        ["teachers/worksapplycomment/unLockOrder"] = UnLockOrder, ["teachers/worksapplycomment/submitComment"] = SubmitComment,
        ["teachers/worksapplycomment/checkWorks"] = CheckWorks,
        ["base/organization/list"] = OrgList, ["base/organization/queryOrganizationById"] = OrgById,
        ["base/organization/updateOrganizationStatus"] = OrgStatus,
        ["base/organization/selectStudentInfoByOrganizationId"] = OrgStudents, ["base/user/selectStudentDetailInfo"] = StudentDetail,
        ["base/user/bindingStudentListByPhoneNumber"] = Bind, ["base/organizationrelated/updateStudentRemark"] = Remark,
        ["base/organizationunlockcourse/queryStudentUnlockList"] = UnlockList, ["base/organizationunlockcourse/unlockStudentCourse"] = UnlockCourse,
        ["base/organizationorder/addOrganizationOrderApply"] = RefundApply, ["base/organizationorder/queryOrganizationOrderApply"] = RefundList,
        ["base/organizationorder/updateOrderApplyStatus"] = RefundStatus,
        ["system/user/getTeacherInfoListByParams"] = TeacherList, ["system/user/getTeacherDetailInfo"] = TeacherDetail,
        ["system/user/updateTeacherRole"] = TeacherRole, ["base/organization/createTeacherByOrganization"] = CreateTeacher,
        ["system/user/updateTeacherBasicById"] = UpdateTeacher, ["system/user/updateTeacherHeadImg"] = HeadImg,
        ["base/read/getStageStructure"] = Stage,
        ["class/classinfo/getClassInfoListByParams"] = ClassList, ["class/classinfo/getClassDetailByClassId"] = ClassInfo,
        ["class/classinfo/classDetail"] = ClassWorks, ["class/classinfo/createClassInfo"] = CreateClass,
        ["class/classinfo/updateClassInfoById"] = UpdateClass, ["class/classinfo/beginClass"] = BeginClass,
        ["class/classinfo/endingClass"] = EndClass, ["class/classinfo/batchAddStudyPlan"] = BatchPlan,
        ["class/classinfo/queryStudyPlanByClassId"] = PlanList, ["class/classinfo/addStudyPlan"] = AddPlan,
        ["class/classinfo/deleteStudyPlan"] = DeletePlan, ["class/classinfo/UnLockUnitStudyPlan"] = UnlockUnit,
        ["class/classinfo/queryStudentTaskList"] = StudentTasks, ["class/classinfo/classNoticeList"] = Notices,
        ["class/classinfo/updateClassNotice"] = AddNotice, ["app/appreport/queryAppReportRecordList"] = ReportList,
    };

    public static void Init(Store s, string root)
    {
        D = s;
        Root = root;
        foreach (var d in new[] { "image/userHeadImg", "image/organizationImg", "mp3/userWorksAudio", "mp3/teachersCommentMp3" })
            Directory.CreateDirectory(Path.Combine(root, d));
        void Png(string dir, string name)
        {
            var p = Path.Combine(root, dir, name ?? "");
            if (!string.IsNullOrEmpty(name) && !File.Exists(p)) File.WriteAllBytes(p, Media.Square(name));
        }
        Png("image/userHeadImg", "default_avatar.png");
        foreach (var x in D.staff) Png("image/userHeadImg", x.avatar);
        foreach (var x in D.students) Png("image/userHeadImg", x.img);
        foreach (var x in D.orgs) Png("image/organizationImg", x.img);
        foreach (var w in D.works)
        {
            int i = 0;
            foreach (var n in Store.AudioNames(w, D.Read(w.read)))
                File.WriteAllBytes(Path.Combine(root, "mp3/userWorksAudio", n), Media.Wav(1.2, 330 + 55 * (i++ % 6)));
        }
        foreach (var c in D.comments)
            foreach (var n in (c.audio ?? "").Split(',').Where(n => n != "" && n != "null"))
                File.WriteAllBytes(Path.Combine(root, "mp3/teachersCommentMp3", n), Media.Wav(1.5, 520));
    }

    public static string Handle(Req r, string path)
    {
        object res;
        lock (Gate)
            try
            {
                path = path.Trim('/');
                if (!Routes.TryGetValue(path, out var f)) throw new Refuse("接口不存在：" + path, 404);
                if (!Open.Contains(path))
                {
                    var tok = r.H.Request.Headers.Authorization.ToString().Trim();
                    if (tok.StartsWith("Bearer ")) tok = tok[7..];
                    if (!Tokens.TryGetValue(tok, out var uid) || (r.Me = Staff(uid)) == null) throw new Refuse("登录状态已过期，请重新登录", 401);
                    int org = r.I("organizationId");
                    if (org > 0 && !r.Me.grants.Any(g => g.open && g.role == "admin"))
                    {
                        if (!r.Me.grants.Any(g => g.open && g.org == org)) throw new Refuse("没有权限访问该机构的数据，请联系管理员", 403);
                        if (Org(org)?.status != 0) throw new Refuse("该机构已停用，请联系管理员", 403);
                    }
                }
                res = f(r);
            }
            catch (Refuse e) { res = new J { ["code"] = e.Code, ["msg"] = e.Message }; }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                res = new J { ["code"] = 500, ["msg"] = "服务器内部错误：" + e.Message };
            }
        return JsonSerializer.Serialize(res, Jo);
    }

    // ---- helpers
    static J Ok(string msg = "操作成功") => new() { ["code"] = 200, ["msg"] = msg };
    static J Data(object d) { var o = Ok(); o["data"] = d; return o; }
    static J Page<T>(Req r, IEnumerable<T> all, Func<T, object> map)
    {
        var list = all.ToList();
        int n = Math.Max(1, r.I("pageNum", 1)), s = r.I("pageSize", 10);
        if (s <= 0) s = 10;
        var o = Ok("查询成功");
        o["total"] = list.Count;
        o["rows"] = list.Skip((n - 1) * s).Take(s).Select(map).ToList();
        return o;
    }
    static void Need(bool ok, string msg) { if (!ok) throw new Refuse(msg); }
    static string Now => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
    static int Next(IEnumerable<int> ids) => ids.DefaultIfEmpty(0).Max() + 1;
    static bool Match(string q, params string[] f) => q == "" || f.Any(x => x != null && x.Contains(q, StringComparison.OrdinalIgnoreCase));
    static Org Org(int id) => D.orgs.Find(o => o.id == id);
    static Staff Staff(int id) => D.staff.Find(s => s.id == id);
    static Student Stu(long id) => D.students.Find(s => s.id == id);
    static Bind BindOf(int org, long st) => D.binds.Find(b => b.org == org && b.student == st);
    static Cls Class(int id) => D.classes.Find(c => c.id == id);
    static Work Work(int id) => D.works.Find(w => w.id == id);
    static Hw Task(int id) => D.tasks.Find(t => t.id == id);
    static Cls NeedClass(Req r) { var c = Class(r.I("classId")); Need(c != null, "班级不存在"); return c; }
    static bool Has(Staff s, int org, string role) => s.grants.Any(g => g.org == org && g.role == role && g.open);
    static IEnumerable<Staff> Members(int org) => D.staff.Where(s => s.grants.Any(g => g.org == org && g.role != "admin"));
    static List<(string key, List<int> orgs)> RolesOf(Staff u) =>
        Keys.Select(k => (k, u.grants.Where(g => g.role == k && g.open && Org(g.org) != null).Select(g => g.org).Distinct().OrderBy(x => x).ToList()))
            .Where(x => x.Item2.Count > 0).ToList();
    static List<long> Longs(string s) => s.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(x => long.TryParse(x, out var v) ? v : 0).ToList();
    static string Day(string s)
    {
        Need(DateTime.TryParse(s.Replace('T', ' '), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d), "日期格式错误：" + s);
        return d.ToString("yyyy-MM-ddTHH:mm:ss");
    }
    static string Str(JsonElement e, string k) =>
        e.ValueKind == JsonValueKind.Object && e.TryGetProperty(k, out var v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;

    static J StuJ(Student s, int org) => new()
    {
        ["id"] = s.id, ["userId"] = s.id, ["userPhone"] = s.phone, ["userName"] = s.name, ["remark"] = BindOf(org, s.id)?.remark ?? "",
        ["userSex"] = s.sex, ["userAge"] = s.age, ["userHeadImg"] = s.img, ["createTime"] = BindOf(org, s.id)?.createTime ?? s.createTime
    };
    static object TeachJ(Staff t, int org) => new
    {
        userId = t.id, roleId = 3, organizationId = org, userName = t.login, nickName = t.nick, phonenumber = t.phone, sex = t.sex, avatar = t.avatar, createTime = t.createTime
    };
    static object FirmJ(Org o) => new
    {
        organizationId = o.id, organizationName = o.name, organizationAddress = o.address, organizationTelephone = o.phone, organizationLinkman = o.linkman,
        organizationImg = o.img, status = o.status, commentStatus = o.commentStatus, checkStatus = o.checkStatus, createTime = o.createTime, updateTime = o.createTime
    };
    static List<int> Units(Cls c) => (D.levels.Find(l => l.level == c.level)?.units.Select(u => u.unit) ?? [])
        .Union(D.plans.Where(p => p.cls == c.id).Select(p => p.unit)).Distinct().OrderBy(u => u).ToList();
    static int Sched(Cls c) { var u = Units(c); return u.Count == 0 ? 0 : (int)Math.Round(100.0 * u.Count(c.unlocked.Contains) / u.Count); }
    static object ClsBrief(Cls c)
    {
        var t = Staff(c.teachers.FirstOrDefault());
        return new { id = c.id, className = c.name, classReadLevel = c.level, classTeacherId = t?.id ?? 0, classTeacherName = t?.nick ?? "", classStartsStatus = c.status, classSchedule = Sched(c) };
    }
    static object ClsRow(Cls c)
    {
        var t = Staff(c.teachers.FirstOrDefault());
        return new
        {
            id = c.id, className = c.name, classType = 1, recruitStudentsTime = c.createTime, classStartsTime = c.start, classEndingTime = c.end, classReadLevel = c.level,
            classTeacherId = t?.id ?? 0, classTeacherName = t?.nick ?? "", avatar = t?.avatar ?? "default_avatar.png", classStartsStatus = c.status,
            studentCount = c.students.Count, classHour = Units(c).Count, classSchedule = Sched(c), createTime = c.createTime, updateTime = c.updateTime
        };
    }
    static string AvatarOf(Req r)
    {
        var a = r.S("avatar");
        return a == "" ? null : Path.GetFileName(a);
    }

    // ---- sign-in
    static object Captcha(Req r)
    {
        var code = Random.Shared.Next(10000).ToString("D4");
        var uuid = Guid.NewGuid().ToString("N");
        Captchas[uuid] = code;
        Console.WriteLine($"captcha {uuid} {code}");
        Console.Out.Flush();
        var o = Ok();
        o["img"] = Convert.ToBase64String(Media.Captcha(code));
        o["uuid"] = uuid;
        return o;
    }

    static object Login(Req r)
    {
        Need(Captchas.Remove(r.S("uuid"), out var code), "验证码已失效，请重新获取");
        Need(string.Equals(code, r.S("code"), StringComparison.OrdinalIgnoreCase), "验证码错误");
        var u = D.staff.Find(s => s.login == r.S("username"));
        Need(u != null && u.password == (r.P("password") ?? ""), "用户不存在/密码错误");
        Need(RolesOf(u).Count > 0, "该账号没有可用的角色");
        var tok = Guid.NewGuid().ToString("N");
        Tokens[tok] = u.id;
        var o = Ok("登录成功");
        o["token"] = tok;
        return o;
    }

    static object Info(Req r)
    {
        var u = r.Me;
        var roles = RolesOf(u);
        if (roles.Count == 0) throw new Refuse("该账号没有可用的角色，请重新登录", 401);
        if (roles.All(x => x.orgs.All(o => Org(o).status != 0))) throw new Refuse("该机构已停用，请联系管理员", 403);
        var o = Ok();
        o["user"] = new
        {
            userId = u.id, userName = u.login, nickName = u.nick, phonenumber = u.phone, sex = u.sex, avatar = u.avatar, createTime = u.createTime,
            status = "0", delFlag = "0", admin = Has(u, 1, "admin"),
            roles = roles.Select(x => new { roleId = Roles[x.key].id, roleName = Roles[x.key].name, roleKey = x.key, organizationIdList = x.orgs, status = "0", flag = false, admin = x.key == "admin" }).ToList()
        };
        o["roles"] = roles.Select(x => x.key).ToList();
        o["permissions"] = new[] { "*:*:*" };
        return o;
    }

    static object Version(Req r)
    {
        var v = D.version;
        object Vi(string p) => new { id = 1, versionNumber = v.number, updateType = v.updateType, downloadUrl = v.url, updateMessage = v.message, updatePlatform = p, createTime = v.createTime };
        return Data(new { androidVersionInfo = Vi("android"), iosVersionInfo = Vi("ios") });
    }

    static object Stage(Req r) => Data(D.levels.Select(l => new
    {
        id = l.level, readLevel = l.level, readStage = l.level, levelOpen = l.open, stageText = l.text, unit = l.units.Count, createTime = "2024-01-01T00:00:00",
        unitList = l.units.Select(u => new
        {
            id = l.level * 100 + u.unit, level = l.level, unit = u.unit, name = u.name,
            readInfoList = u.reads.Select((x, i) => new
            {
                id = l.level * 10000 + u.unit * 100 + i + 1, readNumber = x.no, readCnName = x.cn, readEnName = x.en, readLevel = l.level, readUnit = u.unit,
                readType = x.type, readSystemName = x.sys, readOpen = 1, readSort = i + 1, readFree = 0, readLock = 0, createTime = "2024-01-01T00:00:00"
            }).ToList()
        }).ToList()
    }).ToList());

    // ---- organisations
    static object OrgList(Req r) { var o = Ok("查询成功"); o["total"] = D.orgs.Count; o["rows"] = D.orgs.Select(FirmJ).ToList(); return o; }

    static object OrgById(Req r)
    {
        var o = Org(r.I("organizationId"));
        Need(o != null, "机构不存在");
        return Data(new
        {
            organizationName = o.name, organizationTelephone = o.phone, organizationLinkman = o.linkman, organizationImg = o.img, commentStatus = o.commentStatus,
            checkStatus = o.checkStatus, teacherCount = Members(o.id).Count(), studentCount = D.binds.Count(b => b.org == o.id)
        });
    }

    static object OrgStatus(Req r)
    {
        var o = Org(r.I("organizationId"));
        Need(o != null, "机构不存在");
        if (r.Has("commentStatus")) o.commentStatus = r.I("commentStatus") == 1 ? 1 : 0;
        if (r.Has("checkStatus")) o.checkStatus = r.I("checkStatus") == 1 ? 1 : 0;
        return Ok("修改成功");
    }

    // ---- teachers
    static object TeacherList(Req r)
    {
        int org = r.I("organizationId"), role = r.I("roleId");
        var q = r.S("param");
        var rows = org > 0
            ? Members(org).Where(s => role != 4 || Has(s, org, "teacher")).Select(s => (s, org))
            : D.staff.Where(s => s.grants.Any(g => g.role != "admin")).Select(s => (s, org: s.grants.First(g => g.role != "admin").org));
        return Page(r, rows.Where(x => Match(q, x.s.nick, x.s.login, x.s.phone)).OrderByDescending(x => x.s.createTime).ThenByDescending(x => x.s.id), x => TeachJ(x.s, x.org));
    }

    static object TeacherDetail(Req r)
    {
        var t = Staff(r.I("userId"));
        Need(t != null, "教师不存在");
        var orgs = t.grants.Where(g => g.role != "admin").Select(g => g.org).Distinct().OrderBy(x => x).Select(Org).Where(o => o != null);
        return Data(new
        {
            userId = t.id, userName = t.login, nickName = t.nick, phonenumber = t.phone, sex = t.sex, avatar = t.avatar,
            organizationBasicList = orgs.Select(o => new
            {
                organizationId = o.id, organizationName = o.name, organizationImg = o.img,
                roleBasicList = Keys.Skip(1).Select(k => new { roleKey = k, open = Has(t, o.id, k) }).ToList()
            }).ToList()
        });
    }

    static object TeacherRole(Req r)
    {
        var t = Staff(r.I("userId"));
        int org = r.I("organizationId");
        var key = r.S("roleKey");
        Need(t != null, "教师不存在");
        Need(Roles.ContainsKey(key) && Org(org) != null, "角色或机构不存在");
        var g = t.grants.Find(x => x.org == org && x.role == key);
        if (g == null) t.grants.Add(g = new Grant { org = org, role = key });
        g.open = !r.B("isLock");
        return Ok();
    }

    static string Phone(Req r) => r.Has("phoneNumber") ? r.S("phoneNumber") : r.S("phonenumber");

    static object CreateTeacher(Req r)
    {
        var login = r.S("userName");
        int org = r.I("organizationId");
        Need(login != "" && r.S("nickName") != "" && Phone(r) != "", "用户信息不全");
        Need(!D.staff.Any(s => s.login == login), "登录账号已存在");
        Need(Org(org) != null, "机构不存在");
        D.staff.Add(new Staff
        {
            id = Next(D.staff.Select(s => s.id)), login = login, password = "123456", nick = r.S("nickName"), phone = Phone(r), sex = r.S("sex") == "1" ? "1" : "0",
            avatar = AvatarOf(r) ?? "default_avatar.png", createTime = Now, grants = { new Grant { org = org, role = "teacher" } }
        });
        return Ok("创建成功");
    }

    static object UpdateTeacher(Req r)
    {
        var t = Staff(r.I("userId"));
        Need(t != null, "教师不存在");
        var login = r.S("userName");
        Need(login == "" || !D.staff.Any(s => s != t && s.login == login), "登录账号已存在");
        var pw = r.P("password") ?? "";
        if (pw != "")
        {
            Need((r.P("userPassword") ?? "") == t.password, "原密码错误");
            Need(pw.Length >= 6, "密码不能少于6位");
            t.password = pw;
        }
        if (login != "") t.login = login;
        if (r.S("nickName") != "") t.nick = r.S("nickName");
        if (r.Has("phoneNumber") || r.Has("phonenumber")) t.phone = Phone(r);
        if (r.Has("sex")) t.sex = r.S("sex") == "1" ? "1" : "0";
        t.avatar = AvatarOf(r) ?? t.avatar;
        return Ok("修改成功");
    }

    static object HeadImg(Req r)
    {
        var f = r.Files.FirstOrDefault(x => x.data.Length > 0);
        Need(f.data != null, "请选择图片");
        var ext = f.data.Length > 3 && f.data[0] == 0x89 && f.data[1] == 'P' ? ".png" : ".jpg";
        var name = $"head_{r.Me.id}_{DateTime.Now:yyyyMMddHHmmssfff}{ext}";
        File.WriteAllBytes(Path.Combine(Root, "image/userHeadImg", name), f.data);
        return Ok(name);
    }

    // ---- students, unlocks, refunds
    static IEnumerable<Student> Bound(int org, string q) =>
        D.binds.Where(b => b.org == org).OrderByDescending(b => b.createTime).Select(b => (b, s: Stu(b.student))).Where(x => x.s != null && Match(q, x.s.name, x.b.remark, x.s.phone)).Select(x => x.s);
    static IEnumerable<Cls> ClassesOf(long st, int org) => D.classes.Where(c => c.org == org && c.students.Contains(st));
    static J StuRow(Student s, int org) { var j = StuJ(s, org); j["classInfoList"] = ClassesOf(s.id, org).Where(c => c.status != 2).Select(ClsBrief).ToList(); return j; }

    static object OrgStudents(Req r) { int org = r.I("organizationId"); return Page(r, Bound(org, r.S("param")), s => StuRow(s, org)); }

    static object UnlockList(Req r)
    {
        int org = r.I("organizationId");
        var lv = r.S("unlockLevel");
        return Page(r, Bound(org, r.S("param")).Where(s => lv == "" || D.unlocks.Any(u => u.org == org && u.student == s.id && u.status == 1 && u.level.ToString() == lv)), s => StuRow(s, org));
    }

    static object StudentDetail(Req r)
    {
        int org = r.I("organizationId");
        var s = Stu(r.L("studentId"));
        Need(s != null, "学生不存在");
        var j = StuJ(s, org);
        var cs = ClassesOf(s.id, org).ToList();
        j["classInfoList"] = cs.Where(c => c.status != 2).Select(ClsBrief).ToList();
        j["classEndList"] = cs.Where(c => c.status == 2).Select(ClsBrief).ToList();
        var ul = D.unlocks.Where(u => u.org == org && u.student == s.id && u.status is 1 or 2).OrderBy(u => u.level)
            .Select(u => new { id = u.id, orderNumber = u.orderNumber, organizationId = u.org, userId = u.student, unlockLevel = u.level, createTime = u.createTime, updateTime = u.updateTime, status = u.status }).ToList();
        j["unlockCourseList"] = ul;
        return Data(j);
    }

    static object Bind(Req r)
    {
        int org = r.I("organizationId");
        var s = D.students.Find(x => x.phone == r.S("userPhone"));
        Need(Org(org) != null, "机构不存在");
        Need(s != null, "该手机号未注册");
        Need(BindOf(org, s.id) == null, "该学生已绑定本机构");
        D.binds.Add(new Bind { org = org, student = s.id, createTime = Now });
        var o = Ok("绑定成功");
        o["total"] = 1;
        o["rows"] = new[] { StuJ(s, org) };
        return o;
    }

    static object Remark(Req r)
    {
        var b = BindOf(r.I("organizationId"), r.L("studentId"));
        Need(b != null, "该学生未绑定本机构");
        b.remark = r.S("remark");
        return Ok("修改成功");
    }

    static object UnlockCourse(Req r)
    {
        int org = r.I("organizationId"), lv = r.I("unlockLevel");
        long st = r.L("userId");
        Need(BindOf(org, st) != null, "该学生未绑定本机构");
        Need(D.levels.Any(l => l.level == lv && l.open == 1), "该等级未开放");
        Need(!D.unlocks.Any(u => u.org == org && u.student == st && u.level == lv && u.status is 1 or 2), "该等级已解锁");
        int id = Next(D.unlocks.Select(u => u.id));
        D.unlocks.Add(new Unlock { id = id, org = org, level = lv, status = 1, student = st, orderNumber = $"KS{DateTime.Now:yyyyMMddHHmmss}{id}", createTime = Now, updateTime = Now });
        return Ok("解锁成功");
    }

    static object RefundApply(Req r)
    {
        var u = D.unlocks.Find(x => x.orderNumber == r.S("orderNumber"));
        Need(u != null && u.status is 1 or 2, "订单不存在");
        Need(u.status == 1, "该订单已在退单中");
        Need(!ClassesOf(u.student, u.org).Any(c => c.level == u.level), "该等级已有班级，不能退单");
        u.status = 2;
        u.updateTime = Now;
        D.refunds.Add(new Refund
        {
            id = Next(D.refunds.Select(x => x.id)), org = u.org, student = u.student, orderNumber = u.orderNumber,
            shopName = r.S("shopName") != "" ? r.S("shopName") : $"阶段：{u.level}申请退单", cause = r.S("chargeBackCause"), createTime = Now, updateTime = Now
        });
        return Ok("申请成功");
    }

    static object RefundList(Req r)
    {
        string org = r.S("organizationId"), st = r.S("status");
        var rows = D.refunds.Where(x => (org == "" || x.org.ToString() == org) && (st == "" || x.status.ToString() == st) && Stu(x.student) != null).OrderByDescending(x => x.id);
        return Page(r, rows, x => new
        {
            id = x.id, orderNumber = x.orderNumber, shopName = x.shopName, organizationId = x.org, status = x.status, chargeBackCause = x.cause, applicantId = x.student,
            approverId = x.approver == 0 ? null : (object)x.approver, createTime = x.createTime, updateTime = x.updateTime, studentBasic = StuJ(Stu(x.student), x.org)
        });
    }

    static object RefundStatus(Req r)
    {
        var x = D.refunds.Find(f => f.id == r.I("id"));
        int st = r.I("status");
        Need(x != null, "退单申请不存在");
        Need(x.status == 0, "该申请已处理");
        Need(st is 1 or 2, "审核状态错误");
        x.status = st;
        x.approver = r.Me.id;
        x.updateTime = Now;
        var u = D.unlocks.Find(f => f.orderNumber == x.orderNumber);
        if (u != null) { u.status = st == 1 ? 3 : 1; u.updateTime = Now; }
        return Ok(st == 1 ? "已同意退款" : "已拒绝退款");
    }

    // ---- classes
    static object ClassList(Req r)
    {
        int org = r.I("organizationId"), uid = r.I("userId", r.Me.id);
        string st = r.S("classStartsStatus"), q = r.S("param");
        var rows = D.classes.Where(c => c.org == org && (st == "" || c.status.ToString() == st) && Match(q, c.name) && (r.I("roleId") != 3 || c.teachers.Contains(uid)));
        return Page(r, rows.OrderByDescending(c => c.id), ClsRow);
    }

    static object ClassInfo(Req r)
    {
        var c = NeedClass(r);
        var t = Staff(c.teachers.FirstOrDefault());
        return Data(new
        {
            id = c.id, className = c.name, classTeacherId = t?.id ?? 0, classReadLevel = c.level, classStartsStatus = c.status, classSchedule = Sched(c), createTime = c.createTime,
            classStartsTime = c.start, classEndingTime = c.end,
            teacherBasicList = c.teachers.Select(Staff).Where(x => x != null).Select(x => TeachJ(x, c.org)).ToList(),
            studentBasicsList = c.students.Select(Stu).Where(x => x != null).Select(x => StuJ(x, c.org)).ToList()
        });
    }

    static void People(Cls c, Req r)
    {
        if (r.Has("classTeacherIds")) c.teachers = Longs(r.S("classTeacherIds")).Select(x => (int)x).Where(x => Staff(x) != null).Distinct().ToList();
        if (r.Has("classStudentIds")) c.students = Longs(r.S("classStudentIds")).Where(x => Stu(x) != null).Distinct().ToList();
    }

    static object CreateClass(Req r)
    {
        int org = r.I("organizationId"), lv = r.I("classReadLevel");
        Need(r.S("className") != "", "请填写班级名称");
        Need(Org(org) != null, "机构不存在");
        Need(D.levels.Any(l => l.level == lv), "阅读等级不存在");
        var c = new Cls
        {
            id = Next(D.classes.Select(x => x.id)), org = org, level = lv, name = r.S("className"), start = Day(r.S("classStartsTime")), end = Day(r.S("classEndingTime")),
            createTime = Now, updateTime = Now
        };
        People(c, r);
        Need(c.teachers.Count > 0, "请添加授课老师");
        D.classes.Add(c);
        var o = Ok("创建成功");
        o["data"] = c.id;
        return o;
    }

    static object UpdateClass(Req r)
    {
        var c = NeedClass(r);
        var start = r.Has("classStartsTime") ? Day(r.S("classStartsTime")) : c.start;
        var end = r.Has("classEndingTime") ? Day(r.S("classEndingTime")) : c.end;
        if (r.S("className") != "") c.name = r.S("className");
        c.start = start;
        c.end = end;
        People(c, r);
        c.updateTime = Now;
        return Ok("修改成功");
    }

    static object BeginClass(Req r)
    {
        var c = NeedClass(r);
        Need(c.status == 0, "班级不是未开课状态");
        c.status = 1;
        c.updateTime = Now;
        return Ok("开课成功");
    }

    static object EndClass(Req r)
    {
        var c = NeedClass(r);
        Need(c.status == 1, "班级不在上课中");
        Need(Sched(c) == 100, "课程进度未完成，不能结课");
        c.status = 2;
        c.updateTime = Now;
        return Ok("结课成功");
    }

    static object ClassNoticeRow(Notice n) => new { classId = n.cls, noticeContent = n.text, createTime = n.time };
    static object Notices(Req r) { var c = NeedClass(r); return Page(r, D.notices.Where(n => n.cls == c.id).Reverse(), ClassNoticeRow); }

    static object AddNotice(Req r)
    {
        var c = NeedClass(r);
        Need(r.S("noticeContent") != "", "通知内容不能为空");
        D.notices.Add(new Notice { cls = c.id, text = r.S("noticeContent"), time = Now });
        return Ok("发布成功");
    }

    // ---- study plans and class homework
    static void Issue(Cls c, Plan p)
    {
        if (p.type == "work" && D.Read(p.read) != null && c.unlocked.Contains(p.unit) && !D.tasks.Any(t => t.plan == p.id))
            D.tasks.Add(new Hw { id = Next(D.tasks.Select(t => t.id)), cls = c.id, plan = p.id, unit = p.unit, read = p.read, createTime = Now });
    }

    static void NewPlan(Cls c, string type, string text, int unit, string read)
    {
        var p = new Plan { id = Next(D.plans.Select(x => x.id)), cls = c.id, unit = unit, type = type, text = text, read = read ?? "" };
        D.plans.Add(p);
        Issue(c, p);
    }

    static object BatchPlan(Req r)
    {
        var c = NeedClass(r);
        JsonElement arr = default;
        try { arr = JsonDocument.Parse(r.P("classPlanList") ?? "[]").RootElement; } catch { }
        if (arr.ValueKind == JsonValueKind.Array)
            foreach (var e in arr.EnumerateArray())
            {
                var read = Str(e, "taskReadNumber") ?? "";
                var type = Str(e, "planType") ?? "work";
                if (type == "work" && D.Read(read) == null) continue;
                NewPlan(c, type, Str(e, "planText") ?? "作业", int.TryParse(Str(e, "planUnit"), out var u) ? u : 1, read);
            }
        return Ok("创建成功");
    }

    static object PlanList(Req r)
    {
        var c = NeedClass(r);
        var rows = Units(c).Select(u => new
        {
            isLock = !c.unlocked.Contains(u), planUnit = u,
            studyPlanList = D.plans.Where(p => p.cls == c.id && p.unit == u).Select(p => new { id = p.id, planType = p.type, planText = p.text, taskReadNumber = p.read }).ToList()
        }).ToList();
        var o = Ok("查询成功");
        o["total"] = rows.Count;
        o["rows"] = rows;
        return o;
    }

    static object AddPlan(Req r)
    {
        var c = NeedClass(r);
        var type = r.S("planType") == "" ? "work" : r.S("planType");
        var read = r.S("taskReadNumber");
        Need(type != "work" || D.Read(read) != null, "课程不存在");
        Need(type != "work" || !D.plans.Any(p => p.cls == c.id && p.read == read), "该课程已在计划中");
        Need(r.S("planText") != "" || read != "", "请填写计划内容");
        NewPlan(c, type, r.S("planText") == "" ? "作业" : r.S("planText"), r.I("planUnit", 1), read);
        return Ok("添加成功");
    }

    static object DeletePlan(Req r)
    {
        var p = D.plans.Find(x => x.id == r.I("planId"));
        Need(p != null, "计划不存在");
        D.plans.Remove(p);
        D.tasks.RemoveAll(t => t.plan == p.id && !D.comments.Any(x => x.kind == 1 && x.task == t.id));
        return Ok("删除成功");
    }

    static object UnlockUnit(Req r)
    {
        var c = NeedClass(r);
        int unit = r.I("planUnit");
        Need(Units(c).Contains(unit), "单元不存在");
        if (r.B("isLock")) { c.unlocked.Remove(unit); return Ok("锁定成功"); }
        if (!c.unlocked.Contains(unit)) c.unlocked.Add(unit);
        foreach (var p in D.plans.Where(p => p.cls == c.id && p.unit == unit).ToList()) Issue(c, p);
        return Ok("解锁成功");
    }

    static J SubJ(Comment x, int org)
    {
        var s = Stu(Work(x.works)?.student ?? 0);
        if (s == null) return null;
        var j = StuJ(s, org);
        j["commentStatus"] = x.status; j["studentTaskId"] = x.id; j["studentUserId"] = s.id; j["twacId"] = x.id; j["worksId"] = x.works;
        j["commentText"] = x.text ?? ""; j["commentAudio"] = x.audio ?? "";
        return j;
    }

    static object ClassWorks(Req r)
    {
        var c = NeedClass(r);
        return Data(D.tasks.Where(t => t.cls == c.id).OrderBy(t => t.id).Select(t => new
        {
            id = t.id, classId = c.id, taskReadNumber = t.read, taskReadUnit = t.unit, planId = t.plan, teacherIdList = c.teachers.ToList(),
            studentTaskDetailList = D.comments.Where(x => x.kind == 1 && x.task == t.id).Select(x => SubJ(x, c.org)).Where(j => j != null).ToList()
        }).ToList());
    }

    static object StudentTasks(Req r)
    {
        var c = NeedClass(r);
        long st = r.L("studentId");
        var cs = r.S("commentStatus");
        var rows = D.comments.Where(x => x.kind == 1 && Task(x.task)?.cls == c.id && Work(x.works)?.student == st && (cs == "" || x.status.ToString() == cs))
            .OrderByDescending(x => x.createTime);
        return Page(r, rows, x =>
        {
            var t = Task(x.task);
            return new
            {
                classTaskId = t.id, planId = t.plan, listId = x.id, readCnName = D.Read(t.read)?.cn ?? "", taskReadNumber = t.read, studentId = st, worksId = x.works,
                createTime = x.createTime, commentStatus = x.status, commentText = x.text ?? "", commentAudio = x.audio ?? "", teacherIdList = c.teachers.ToList()
            };
        });
    }

    // ---- works: comment orders, reports
    static object OrderRow(int listId, int worksId, string time)
    {
        var w = Work(worksId);
        var rd = D.Read(w.read);
        var (l, u) = D.LevelOf(w.read);
        return new { listId, worksId, userId = w.student, readNumber = w.read, readLevel = l.level, readUnit = u.unit, readType = rd.type, readCnName = rd.cn, createTime = time };
    }

    static object Orders(Req r)
    {
        var me = r.Me;
        var now = DateTime.Now;
        bool Teach(int org, Func<Org, bool> on) => Has(me, org, "teacher") && Org(org) is { } o && on(o);
        if (r.I("listType") == 1)
            return Page(r, D.reports.Where(x => x.status == 0 && Work(x.works) != null && Teach(x.org, o => o.checkStatus == 1)).OrderBy(x => x.id),
                x => OrderRow(x.id, x.works, x.createTime));
        return Page(r, D.comments.Where(x => x.kind == 0 && x.status == 0 && Work(x.works) != null && Teach(x.org, o => o.commentStatus == 1)
                && (x.lockBy == 0 || x.lockBy == me.id || x.lockUntil < now)).OrderBy(x => x.id),
            x => OrderRow(x.id, x.works, x.createTime));
    }

    static string Content(Reading rd) => JsonSerializer.Serialize(rd.lines.Select((l, i) => rd.type == 1
        ? (object)new { song_id = rd.no, song_name = rd.en, line_id = (i + 1).ToString(), subtitle_en = l[0], subtitle_cn = l[1], time = (i * 3).ToString(), file = $"{rd.no}_{i + 1}.mp3" }
        : new { book_id = rd.no, page = (i + 1).ToString(), line_id = (i + 1).ToString(), subtitle_en = l[0], subtitle_cn = l[1], sound_en = $"{rd.no}_{i + 1}.mp3", image = $"{rd.no}_{i + 1}.png", isNew = 0 }), Jo);

    static object Detail(Req r)
    {
        int org = r.I("organizationId"), wid = r.I("worksId");
        var w = Work(wid);
        var rd = D.Read(w?.read);
        Need(w != null && rd != null, "作品不存在");
        int ttl = 0;
        if (r.I("type") == 0 && r.B("isLock"))
        {
            var c = D.comments.Find(x => x.kind == 0 && x.works == wid && x.status == 0);
            Need(c != null, "订单已失效");
            var now = DateTime.Now;
            Need(c.lockBy == 0 || c.lockBy == r.Me.id || c.lockUntil <= now, "该订单已被其他老师锁定");
            if (c.lockBy == r.Me.id && c.lockUntil > now) ttl = (int)Math.Ceiling((c.lockUntil - now).TotalSeconds);
            else { c.lockBy = r.Me.id; c.lockUntil = now.AddSeconds(c.ttl); ttl = c.ttl; }
        }
        var s = Stu(w.student);
        var by = D.comments.Where(x => x.works == wid && x.status == 1).Select(x => Staff(x.teacher)).FirstOrDefault(t => t != null);
        return Data(new
        {
            userInfo = new { userId = s.id, userName = s.name, userAge = s.age, userHeadImg = s.img, remark = BindOf(org, s.id)?.remark ?? "" },
            teacherBasic = by == null ? null : TeachJ(by, org), jsonText = Content(rd), readType = rd.type, ttl,
            audioList = Store.AudioNames(w, rd).Select((n, i) => new { id = w.id * 100 + i + 1, worksId = w.id, audioName = n, audioStage = i + 1, playTime = "1.2", createTime = w.createTime, updateTime = w.createTime }).ToList()
        });
    }

    static object UnLockOrder(Req r)
    {
        foreach (var c in D.comments.Where(x => x.kind == 0 && x.works == r.I("worksId") && x.lockBy == r.Me.id)) c.lockBy = 0;
        return Ok();
    }

    static object SubmitComment(Req r)
    {
        int listId = r.I("listId"), wid = r.I("worksId"), kind = r.I("isLock") == 1 ? 1 : 0;
        var c = D.comments.Find(x => x.id == listId && x.kind == kind && x.works == wid) ?? D.comments.Find(x => x.works == wid && x.kind == kind && x.status == 0);
        Need(c != null, "点评记录不存在");
        Need(c.status == 0, "该作品已点评");
        if (kind == 0) Need(c.lockBy == 0 || c.lockBy == r.Me.id || c.lockUntil < DateTime.Now, "该订单已被其他老师锁定");
        else Need(Class(Task(c.task)?.cls ?? 0)?.teachers.Contains(r.Me.id) == true, "您不是该班级的老师");
        var text = r.P("commentText") ?? "";
        var parts = r.Files.Where(f => f.name == "commentAudio").ToList();
        var names = new List<string>();
        for (int i = 0; i < Math.Max(text.Split("<','>").Length, parts.Count); i++)
            names.Add(i < parts.Count && parts[i].data.Length > 0 ? $"tc{c.works}_{i}.wav" : "null");
        Need(text.Split("<','>").Any(x => x.Trim() != "" && x != "null") || names.Any(n => n != "null"), "评论和录音不能为空");
        for (int i = 0; i < names.Count; i++)
            if (names[i] != "null") File.WriteAllBytes(Path.Combine(Root, "mp3/teachersCommentMp3", names[i]), parts[i].data);
        c.text = text;
        c.audio = string.Join(",", names);
        c.status = 1;
        c.teacher = r.Me.id;
        c.lockBy = 0;
        return Ok("提交成功");
    }

    static object CheckWorks(Req r)
    {
        int listId = r.I("listId"), wid = r.I("worksId"), st = r.I("checkStatus");
        var rep = D.reports.Find(x => x.id == listId && x.works == wid) ?? D.reports.Find(x => x.works == wid && x.status is 0 or 2);
        Need(rep != null, "举报记录不存在");
        Need(st is 1 or 2 or 3, "审核状态错误");
        Need(st != 2 || r.S("message") != "", "请填写查封原因");
        rep.status = st;
        if (r.S("message") != "") rep.message = r.S("message");
        rep.updateTime = Now;
        if (st == 3 && (Stu(r.L("userId")) ?? Stu(Work(wid)?.student ?? 0)) is { } s) s.banned = true;
        return Ok();
    }

    static object ReportList(Req r)
    {
        var cs = r.S("checkStatus");
        var rows = D.reports.Where(x => (cs == "" || x.status.ToString() == cs) && Stu(Work(x.works)?.student ?? 0) is { banned: false })
            .OrderByDescending(x => x.updateTime).ThenByDescending(x => x.id);
        return Page(r, rows, x => new
        {
            id = x.id, worksId = x.works, reportUserId = x.reporter, reportContent = x.content, checkStatus = x.status, createTime = x.createTime, message = x.message ?? "",
            listId = x.id, studentBasic = StuJ(Stu(Work(x.works).student), x.org)
        });
    }
}
