// Replacement for the audit web service (Api.Url), which can't be had here. It answers Api.cs's
// calls from the data file beside it (read on each request), issues sign-in keys that live as long
// as the process, and writes what is submitted under an output folder. Settings:
// WELNEVIK_API_LISTEN (default http://127.0.0.1:5080), WELNEVIK_API_DATA (default data.json
// beside this file), WELNEVIK_API_OUT (default welnevik-auditapi under the temp folder).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace WelneVik.AuditApi
{
    public static class Program
    {
        public static void Main()
        {
            var app = Build(Environment.GetEnvironmentVariable("WELNEVIK_API_LISTEN") ?? "http://127.0.0.1:5080",
                Environment.GetEnvironmentVariable("WELNEVIK_API_DATA") ?? Path.Combine(Here(), "data.json"),
                Environment.GetEnvironmentVariable("WELNEVIK_API_OUT") ?? Path.Combine(Path.GetTempPath(), "welnevik-auditapi"));
            app.Run();
        }

        static string Here([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

        /// <summary>The service on the given address (port 0 takes a free one).</summary>
        public static WebApplication Build(string url, string dataFile, string outDir)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var sessions = new ConcurrentDictionary<string, string>();
            var messaged = new ConcurrentDictionary<string, bool>();
            var api = "/auditapi/";

            JsonObject Data() => JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            bool Same(JsonNode a, string b) => string.Equals((string)a, b?.Trim(), StringComparison.OrdinalIgnoreCase);
            JsonObject User(JsonObject data, string name) => data["users"].AsArray().OfType<JsonObject>()
                .FirstOrDefault(u => Same(u["userName"], name) || Same(u["emailAddress"], name));
            JsonObject Session(HttpContext ctx, JsonObject data) => User(data, sessions[ctx.Request.Headers.Authorization.ToString()]);
            JsonObject Account(JsonObject data, JsonObject user) => data["accounts"].AsArray().OfType<JsonObject>()
                .First(a => (string)a["AccountId"] == (string)user["accountId"]);
            IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");
            async Task<JsonObject> Body(HttpContext ctx) => JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync()).AsObject();
            // Every version of the templates whose MasterId the account lists.
            JsonObject[] Versions(JsonObject data, JsonObject account) => data["templates"].AsArray().OfType<JsonObject>()
                .Where(t => account["Templates"].AsArray().Any(m => (int)m == (int)t["MasterId"])).ToArray();
            // The account's templates: each of its masters at its newest version.
            JsonObject[] Templates(JsonObject data, JsonObject account) => Versions(data, account)
                .GroupBy(t => (int)t["MasterId"]).Select(g => g.OrderBy(t => (int)t["TemplateId"]).Last()).ToArray();

            // Only the first two steps of signing in go without an issued key.
            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path.Value;
                if (path != api + "checkusername" && path != api + "checkpassword" && !sessions.ContainsKey(ctx.Request.Headers.Authorization.ToString()))
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                await next();
            });

            app.MapPost(api + "checkusername", async ctx =>
            {
                var request = await Body(ctx);
                var user = User(Data(), (string)request["userName"]);
                if (user == null)
                {
                    await Json(new JsonObject { ["accountId"] = "invalid", ["failReason"] = "No user found with that username or email address" }).ExecuteAsync(ctx);
                    return;
                }
                var key = Guid.NewGuid().ToString();
                sessions[key] = (string)user["userName"];
                app.Logger.LogInformation("Key for {user} on {device}", (string)user["userName"], (string)request["deviceID"]);
                var response = new JsonObject { ["userDeviceGuid"] = key, ["failReason"] = "" };
                foreach (var name in new[] { "accountId", "memInfoQuestion", "ssoUser", "firstName", "lastName", "emailAddress", "userName" })
                    response[name] = (string)user[name] ?? "";
                await Json(response).ExecuteAsync(ctx);
            });

            app.MapPost(api + "checkpassword", async ctx =>
            {
                var request = await Body(ctx);
                var user = User(Data(), (string)request["userName"]);
                var valid = user != null && (string)user["password"] == (string)request["password"];
                await Json(new JsonObject { ["credentialsValid"] = valid ? "Y" : "N" }).ExecuteAsync(ctx);
            });

            app.MapPost(api + "checkmeminfo", async ctx =>
            {
                var request = await Body(ctx);
                var user = Session(ctx, Data());
                var valid = user != null && Same(user["memInfo"], (string)request["memInfo"]);
                await Json(new JsonObject { ["credentialsValid"] = valid ? "Y" : "N" }).ExecuteAsync(ctx);
            });

            app.MapGet(api + "syncAppSettings", ctx =>
            {
                var data = Data();
                var account = Account(data, Session(ctx, data));
                var settings = account["Settings"].DeepClone().AsObject();
                settings["AccountId"] = (string)account["AccountId"];
                // A one-time message reaches each sign-in once.
                if ((bool?)account["OneTimeMessage"] == true && !messaged.TryAdd(ctx.Request.Headers.Authorization.ToString(), true))
                    settings["Message"] = "";
                return Json(settings).ExecuteAsync(ctx);
            });

            app.MapGet(api + "gettemplatelist", ctx =>
            {
                var data = Data();
                var list = new JsonArray(Templates(data, Account(data, Session(ctx, data))).Select(t =>
                {
                    var summary = t.DeepClone().AsObject();
                    summary["Answers"] = new JsonArray();
                    summary["Scores"] = new JsonArray();
                    summary["Sections"] = new JsonArray();
                    return (JsonNode)summary;
                }).ToArray());
                return Json(list).ExecuteAsync(ctx);
            });

            app.MapGet(api + "gettemplate/{id:int}", (HttpContext ctx, int id) =>
            {
                var data = Data();
                var template = Versions(data, Account(data, Session(ctx, data))).FirstOrDefault(t => (int)t["TemplateId"] == id);
                return Json(template ?? new JsonObject { ["error"] = "Template " + id + " is not available to this account" });
            });

            app.MapGet(api + "getplannedaudits", ctx =>
            {
                var data = Data();
                var user = Session(ctx, data);
                var templates = data["templates"].AsArray().OfType<JsonObject>().ToList();
                var audits = new JsonArray(data["plannedAudits"].AsArray().OfType<JsonObject>()
                    .Where(p => (string)p["AccountId"] == (string)user["accountId"]).Select(p =>
                    {
                        var template = templates.First(t => (int)t["TemplateId"] == (int)p["TemplateId"]);
                        return (JsonNode)new JsonObject
                        {
                            ["PlannedAuditId"] = (long)p["PlannedAuditId"],
                            ["TemplateId"] = (int)p["TemplateId"],
                            ["TemplateTitle"] = (string)template["TemplateTitle"],
                            ["TemplateModule"] = (string)template["TemplateModule"],
                            ["TemplateDescription"] = (string)template["TemplateDescription"],
                            ["AuditDueDate"] = (string)p["AuditDueDate"],
                            ["AccountId"] = (string)user["accountId"],
                            ["Status"] = 1,
                            ["planned"] = true
                        };
                    }).ToArray());
                return Json(audits).ExecuteAsync(ctx);
            });

            app.MapPost(api + "submitcompleteaudit", async ctx =>
            {
                var audit = await Body(ctx);
                var reference = "AUD-" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "-" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
                Directory.CreateDirectory(outDir);
                File.WriteAllText(Path.Combine(outDir, reference + ".json"), audit.ToJsonString());
                await Json(new JsonObject { ["newAuditRef"] = reference }).ExecuteAsync(ctx);
            });

            app.MapPost(api + "submitimage", async ctx =>
            {
                var image = await Body(ctx);
                var reference = (string)image["AuditRef"];
                if (!File.Exists(Path.Combine(outDir, reference + ".json")))
                {
                    await Json(new JsonObject { ["error"] = "No audit " + reference }).ExecuteAsync(ctx);
                    return;
                }
                var name = reference + "-" + (string)image["QuestionId"] + "-" + Path.GetFileName((string)image["AttachmentTitle"]);
                File.WriteAllBytes(Path.Combine(outDir, name), Convert.FromBase64String((string)image["AttachmentFile"]));
                await Json(new JsonObject { ["stored"] = name }).ExecuteAsync(ctx);
            });

            return app;
        }
    }
}
