// Stand-in for the game server and asset CDN: `GameServer <port>` on 127.0.0.1: bundle files, the root manifest, the game at /ws.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{args[0]}");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var cdn = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "cdn")).FullName;
var game = new Game(JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json"))).AsArray());

app.UseWebSockets();
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(cdn), RequestPath = "/download/1060/windows", ServeUnknownFileTypes = true
});
app.MapGet("/", () => "ok");
app.MapGet("/download/1060/windows/windows", () =>
{
    var manifest = new JsonObject();
    foreach (var file in Directory.GetFiles(cdn, "*", SearchOption.AllDirectories).Order())
    {
        manifest[Path.GetRelativePath(cdn, file).Replace('\\', '/').ToLowerInvariant()] =
            Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(file)));
    }
    return Results.Text(new JsonObject { ["AssetBundleManifest"] = manifest }.ToJsonString(), "application/json");
});
app.Map("/ws", async (HttpContext context) =>
{
    if (context.WebSockets.IsWebSocketRequest)
    {
        await game.Play(await context.WebSockets.AcceptWebSocketAsync(), app.Lifetime.ApplicationStopping);
    }
    else
    {
        context.Response.StatusCode = 400;
    }
});
app.Run();
