// Stand-in for the signature service and its geo-location data, on 127.0.0.1. It renders each
// template file of its templates folder for the sender (name and address filled in) and returns
// the pictures the templates show as attachments with content ids, and its settings.
using System.Text.Json;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var settings = app.Configuration;
var templatesPath = Path.Combine(AppContext.BaseDirectory, settings["TemplatesPath"] ?? "templates");

// The domains this service serves, each pointing at its own signature endpoint.
app.MapGet("/geolocate", (HttpRequest request) =>
    settings.GetSection("Domains").Get<string[]>()!.Select(domain => new
    {
        Domain = domain,
        Endpoint = $"{request.Scheme}://{request.Host}/signatures",
    }));

app.MapPost("/signatures", async (HttpRequest request, ILogger<Program> logger) =>
{
    var authorization = request.Headers.Authorization.ToString();

    if (!authorization.StartsWith("Bearer ", StringComparison.Ordinal) || authorization.Length <= "Bearer ".Length)
    {
        return Results.Json(new { Errors = new[] { "A bearer token is required." } }, statusCode: 401);
    }

    using var body = await JsonDocument.ParseAsync(request.Body);
    var sender = body.RootElement.GetProperty("Sender").GetString() ?? string.Empty;
    var displayName = settings[$"Users:{sender.ToLowerInvariant()}"];
    logger.LogInformation("Signature request for {Sender} from {UserAgent} with bearer token {Token}", sender,
        request.Headers.UserAgent.ToString(), authorization["Bearer ".Length..]);

    if (displayName is null)
    {
        return Results.Json(new { Errors = new[] { $"Unknown sender {sender}." } }, statusCode: 404);
    }

    var signatures = Directory.GetFiles(templatesPath, "*.html").Order().Select(path => Render(path, sender, displayName)).ToList();
    return Results.Json(new
    {
        Settings = new
        {
            DefaultNew = settings["DefaultNew"],
            DefaultReply = settings["DefaultReply"],
            DisableSignatureSelection = false,
            UpdateFrequency = settings.GetValue<int>("UpdateFrequency"),
            RemoveExistingSignatures = settings.GetValue<bool>("RemoveExistingSignatures"),
        },
        Signatures = signatures,
    });
});

app.Run();

// A template file is named <Name>.<template id>.html; cid:<file> names a picture of templates/images.
object Render(string path, string sender, string displayName)
{
    var fileName = Path.GetFileNameWithoutExtension(path);
    var html = File.ReadAllText(path).Replace("{{Name}}", displayName).Replace("{{Address}}", sender);
    var attachments = Regex.Matches(html, "cid:([^\"'>\\s]+)").Select(match => match.Groups[1].Value).Distinct()
        .Select(contentId => new
        {
            Content = File.ReadAllBytes(Path.Combine(templatesPath, "images", contentId)),
            ContentType = "image/" + Path.GetExtension(contentId).TrimStart('.').Replace("jpg", "jpeg"),
            ContentId = contentId,
            Name = contentId,
            Inline = true,
        });

    return new
    {
        Id = Guid.Parse(Path.GetExtension(fileName).TrimStart('.')),
        Name = Path.GetFileNameWithoutExtension(fileName),
        Bodies = new[] { new { Content = html, ContentType = "text/html", Position = 1 } },
        Attachments = attachments.ToList(),
        ReadOnly = false,
    };
}
