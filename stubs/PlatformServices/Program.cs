// Stand-in for the outside services the jobs call, which can't be had here: WeChat Work, the HR
// platform, the 4A platform, the BFPLAT gateway and the Nacos naming API, in one HTTP server on
// 127.0.0.1. Usage: PlatformServices.exe PORT DATA.json. It answers from the data file and the
// request, and records the gateway calls it accepted.
// Control: POST /_data replaces the data (and forgets issued tokens); GET /_records lists the
// accepted gateway calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformServices
{
    public static class Program
    {
        private static readonly object Lock = new object();
        private static JObject data;
        private static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        private static readonly JArray Records = new JArray();

        public static void Main(string[] args)
        {
            data = JObject.Parse(File.ReadAllText(args[1]));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("outside services stand-in on 127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Serve(context));
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            string answer;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (Lock) answer = Answer(context.Request, body).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                answer = ex.ToString();
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static JToken Answer(HttpListenerRequest request, string body)
        {
            var q = request.QueryString;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            switch (path)
            {
                case "/_data":
                    data = JObject.Parse(body);
                    Tokens.Clear();
                    Records.Clear();
                    return new JObject { ["ok"] = true };
                case "/_records":
                    return Records;
                case "/cgi-bin/gettoken":
                    return WeChatToken(q["corpid"], q["corpsecret"]);
                // In this stub department/list ignores any id parameter and returns every
                // department of the corp, whereas WeChat Work returns only the given department
                // and its sub-departments.
                case "/cgi-bin/department/list":
                case "/cgi-bin/user/list":
                    if (!Tokens.TryGetValue(q["access_token"] ?? "", out string corpid) || !corpid.StartsWith("wechat:"))
                        return new JObject { ["errcode"] = 40014, ["errmsg"] = "invalid access_token" };
                    JObject corp = Corp(corpid.Substring(7));
                    return path.EndsWith("department/list")
                        ? new JObject { ["errcode"] = 0, ["errmsg"] = "ok", ["department"] = corp["departments"] }
                        : new JObject { ["errcode"] = 0, ["errmsg"] = "ok", ["userlist"] = Members(corp, q["department_id"], q["fetch_child"] == "1") };
                case "/hr/CoprationList":
                case "/hr/GetStaff":
                    return Hr(path == "/hr/GetStaff", q["sign"], q["t"], JObject.Parse(body));
                case "/4a/token":
                    return FourAToken(HttpUtility.ParseQueryString(body));
                case "/4a/departments":
                case "/4a/users":
                    return FourAPage(path == "/4a/users" ? "users" : "departments", request.Headers["Authorization"], JObject.Parse(body));
                case "/bfplat":
                    return Gateway(q["source"], q["dest"], q["op"], q["verifycode"], body);
                // This stub adds an instance on every request to this path, whatever the HTTP
                // method, and appends a duplicate when the same ip and port register again; Nacos
                // deregisters on DELETE and keeps one entry per ip and port.
                case "/nacos/v1/ns/instance":
                    ((JArray)data["nacos"]["instances"]).Add(new JObject { ["serviceName"] = q["serviceName"], ["ip"] = q["ip"], ["port"] = int.Parse(q["port"]) });
                    return "ok";
                case "/nacos/v1/ns/service/list":
                    var names = data["nacos"]["instances"].Select(i => (string)i["serviceName"]).Distinct().ToList();
                    int size = int.Parse(q["pageSize"]), page = int.Parse(q["pageNo"]);
                    return new JObject { ["count"] = names.Count, ["doms"] = new JArray(names.Skip((page - 1) * size).Take(size)) };
                case "/nacos/v1/ns/instance/list":
                    return new JObject
                    {
                        ["name"] = q["serviceName"],
                        ["hosts"] = new JArray(data["nacos"]["instances"].Where(i => (string)i["serviceName"] == q["serviceName"])
                            .Select(i => new JObject { ["ip"] = i["ip"], ["port"] = i["port"], ["healthy"] = true }))
                    };
            }
            throw new ArgumentException("unknown path " + path);
        }

        private static JObject Corp(string corpid) =>
            data["wechat"]["corps"].Cast<JObject>().First(c => (string)c["corpid"] == corpid);

        private static string NewToken(string owner)
        {
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = owner;
            return token;
        }

        private static JObject WeChatToken(string corpid, string secret)
        {
            bool known = data["wechat"]["corps"].Any(c => (string)c["corpid"] == corpid && (string)c["secret"] == secret);
            if (!known) return new JObject { ["errcode"] = 40001, ["errmsg"] = "invalid credential" };
            // Tokens issued by this stub never expire and are dropped only when /_data replaces
            // the data, although the reply says 7200 seconds; WeChat Work access tokens stop
            // working after that time.
            return new JObject { ["errcode"] = 0, ["errmsg"] = "ok", ["access_token"] = NewToken("wechat:" + corpid), ["expires_in"] = 7200 };
        }

        /// <summary>Members of the department, and of its descendants when fetchChild.</summary>
        private static JArray Members(JObject corp, string departmentId, bool fetchChild)
        {
            var ids = new HashSet<string> { departmentId };
            for (int added = 1; fetchChild && added > 0;)
            {
                var children = corp["departments"].Where(d => ids.Contains((string)d["parentid"])).Select(d => (string)d["id"]).ToList();
                added = children.Count(ids.Add);
            }
            return new JArray(corp["users"].Where(u => u["department"].Any(d => ids.Contains((string)d))));
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }

        private static JObject Hr(bool staff, string sign, string time, JObject args)
        {
            if (!string.Equals(sign, Md5("&t=" + time), StringComparison.OrdinalIgnoreCase))
                return new JObject { ["errcode"] = "1", ["errmsg"] = "sign error" };
            string list = staff ? "stafflist" : "cmplist", key = staff ? "idno" : "code";
            var items = data["hr"][list].Where(i => Matches(i, key, args) && Matches(i, "name", args));
            return new JObject { ["errcode"] = "0", ["errmsg"] = "ok", [list] = new JArray(items) };
        }

        private static bool Matches(JToken item, string field, JObject args) =>
            string.IsNullOrEmpty((string)args[field]) || (string)item[field] == (string)args[field];

        private static JObject FourAToken(System.Collections.Specialized.NameValueCollection form)
        {
            JToken fourA = data["fourA"];
            if (form["grant_type"] != "client_credentials" || form["client_id"] != (string)fourA["clientId"] || form["client_secret"] != (string)fourA["clientSecret"])
                return new JObject { ["code"] = "1001", ["msg"] = "invalid client" };
            return new JObject { ["code"] = "1000", ["msg"] = "ok", ["data"] = new JObject { ["token"] = NewToken("4a") } };
        }

        private static JObject FourAPage(string list, string authorization, JObject args)
        {
            string token = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7) : "";
            if (!Tokens.TryGetValue(token, out string owner) || owner != "4a")
                return new JObject { ["code"] = "1002", ["msg"] = "invalid token" };
            var items = (JArray)data["fourA"][list];
            int size = (int)data["fourA"]["pageSize"];
            int page = args["currentPage"] == null ? 1 : int.Parse((string)args["currentPage"]);
            int totalPage = Math.Max(1, (items.Count + size - 1) / size);
            return new JObject
            {
                ["code"] = "1000",
                ["msg"] = "ok",
                ["data"] = new JObject
                {
                    ["taskId"] = (string)args["taskId"] ?? list + "-" + token,
                    ["hasPaged"] = true,
                    ["currentPage"] = page.ToString(),
                    ["totalPage"] = totalPage.ToString(),
                    ["total"] = items.Count.ToString(),
                    ["hasNext"] = page < totalPage,
                    ["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["data"] = new JArray(items.Skip((page - 1) * size).Take(size))
                }
            };
        }

        private static JObject Gateway(string source, string dest, string op, string verifycode, string body)
        {
            string secret = (string)data["bfplat"]["apps"][source ?? ""];
            if (secret == null) return new JObject { ["RetCode"] = 1002, ["RetMsg"] = "unknown source " + source };
            if (verifycode != Md5(secret + body + secret)) return new JObject { ["RetCode"] = 1001, ["RetMsg"] = "verifycode error" };
            Records.Add(new JObject { ["op"] = op, ["source"] = source, ["dest"] = dest, ["body"] = JObject.Parse(body) });
            return new JObject { ["RetCode"] = 0, ["RetMsg"] = "", ["SubRetCode"] = 0, ["SubRetMsg"] = "", ["Data"] = "accepted " + op + " #" + Records.Count };
        }
    }
}
