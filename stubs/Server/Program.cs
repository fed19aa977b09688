/*
 * Server stand-in for the app's backend (ApiClient.ApiUrl, placeholder https://www.app-server.example, and the other
 * names of that backend) and for the outside web services the app and the library call: Google's geocoding service
 * (maps/api/geocode/json, used by GeoCoding) and Facebook's OAuth dialog and Graph "me" (FacebookClient).
 * It listens on 127.0.0.1 only and keeps its data in memory, seeded from seed.json beside it; nothing is saved.
 *   Start:      dotnet run --project stubs/Server -- --urls http://127.0.0.1:5000
 *   In-process: var app = Server.Program.Start("http://127.0.0.1:0"); app.Urls.First() is its base address (with the
 *               port chosen); app.StopAsync() ends it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class Program
    {
        // The app sends its API version as the token parameter of every call (ApiClient.GetClientTokenAsync)
        private const string ApiVersion = "1";

        private static readonly byte[] Placeholder = Png(160, 120);

        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            var app = Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5000");
            Console.WriteLine("Server luistert op " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        public static WebApplication Start(string url)
        {
            if (new Uri(url).Host != "127.0.0.1")
                throw new ArgumentException("De server luistert alleen op 127.0.0.1: " + url);
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = dir });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var backend = new Backend(Path.Combine(dir, "seed.json"));

            app.Use(async (c, next) =>
            {
                if ((c.Request.Path.StartsWithSegments("/Account") || c.Request.Path.StartsWithSegments("/ApiActivity")) && c.Request.Query["token"] != ApiVersion)
                {
                    c.Response.StatusCode = StatusCodes.Status400BadRequest;
                    await c.Response.WriteAsync("Onbekende API-versie");
                    return;
                }
                await next();
            });

            void Get(string path, Func<Func<string, string>, object> handler) =>
                app.MapGet(path, (HttpContext c) => backend.Answer(c, () => handler(k => c.Request.Query[k].ToString())));
            void Post(string path, Func<Func<string, string>, object> handler) =>
                app.MapPost(path, async (HttpContext c) =>
                {
                    var form = await c.Request.ReadFormAsync();
                    return backend.Answer(c, () => handler(k => form[k].ToString()));
                });

            Post("/Account/RegisterFromApp", backend.Register);
            Post("/Account/LoginFromApp", backend.Login);
            Post("/Account/DeRegisterFromApp", backend.DeRegister);
            Get("/ApiActivity/OrganisationGroups", backend.OrganisationGroups);
            Get("/ApiActivity/Organisers", backend.Organisers);
            Get("/ApiActivity/Activities", backend.Activities);
            Get("/ApiActivity/ActivitiesInRegion", backend.ActivitiesInRegion);
            Get("/ApiActivity/Activity", backend.GetActivity);
            Post("/ApiActivity/NewScore", backend.NewScore);
            Post("/ApiActivity/UserQuitsActivity", backend.UserQuitsActivity);
            Get("/ApiActivity/ActivityScores", backend.ActivityScores);
            Get("/ApiActivity/ActivityGroups", backend.ActivityGroups);
            Post("/ApiActivity/NewActivityGroup", backend.NewActivityGroup);
            Post("/ApiActivity/NewUserMessage", backend.NewUserMessage);
            Get("/ApiActivity/UserMessages", backend.UserMessages);
            app.MapPost("/ApiActivity/BindImagesToUserMessage", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                return backend.Answer(c, () => backend.BindImagesToUserMessage(form));
            });

            // Web pages, the images the data names, the uploaded pictures
            app.MapGet("/Home/{page}", (string page) => backend.Db.Pages.TryGetValue(page, out var body)
                ? Results.Content("<!DOCTYPE html><html lang=\"nl\"><head><meta charset=\"utf-8\"><title>QuizJeFit</title></head><body>" + body + "</body></html>", "text/html; charset=utf-8")
                : Results.NotFound());
            app.MapGet("/img/{name}", (string name) => backend.SeedText.Contains("img/" + name + "\"") ? Results.Bytes(Placeholder, "image/png") : Results.NotFound());
            app.MapGet("/Activity/GetImage", () => Results.Bytes(Placeholder, "image/png"));
            app.MapGet("/pictures/{id:int}.jpg", (int id) => backend.Picture(id) is byte[] picture ? Results.Bytes(picture, "image/jpeg") : Results.NotFound());

            // Geocoding service
            Get("/maps/api/geocode/json", backend.Geocode);

            // Facebook: the OAuth dialog signs the test user in at once and redirects to redirect_uri with the token (the
            // library's redirect_uri is the dialog host's connect/login_success.html); Graph "me" answers the profile for the token
            IResult Dialog(HttpContext c)
            {
                var q = c.Request.Query;
                if (string.IsNullOrEmpty(q["client_id"]) || string.IsNullOrEmpty(q["redirect_uri"]) || q["response_type"] != "token")
                    return Results.BadRequest("Ongeldige aanvraag");
                return Results.Redirect(q["redirect_uri"] + "#access_token=" + backend.FacebookToken() + "&expires_in=5183999");
            }
            IResult Me(HttpContext c) => backend.IsFacebookToken(c.Request.Query["access_token"])
                ? backend.Answer(c, backend.FacebookMe)
                : Results.Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, statusCode: StatusCodes.Status400BadRequest);
            app.MapGet("/dialog/oauth", Dialog);
            app.MapGet("/{version}/dialog/oauth", Dialog);
            app.MapGet("/connect/login_success.html", () => Results.Content("<!DOCTYPE html><html><body>Success</body></html>", "text/html; charset=utf-8"));
            app.MapGet("/me", Me);
            app.MapGet("/{version}/me", Me);

            app.Start();
            return app;
        }

        // A plain light grey PNG (8-bit RGB, no filter)
        private static byte[] Png(int width, int height)
        {
            var rows = new byte[(width * 3 + 1) * height];
            Array.Fill(rows, (byte)0xDD);
            for (int y = 0; y < height; y++)
                rows[y * (width * 3 + 1)] = 0;
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                zlib.Write(rows);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length));
            png.Write(typeAndData);
            png.Write(BigEndian((int)~crc));
        }

        private static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
