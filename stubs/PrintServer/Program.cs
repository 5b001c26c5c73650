/*
 * Stand-in print server (not the real print server appliance, which can't be had here). It answers
 * the client libraries' REST, Azure AD settings and IPP (RFC 8010) requests from a JSON data file
 * and from each request. Listens on localhost ports 80 (HTTP) and 443 (HTTPS with cert.pem and
 * key.pem beside the data file). Usage: dotnet PrintServer.dll <data.json>
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

// Serves the client's REST and IPP calls from one JSON file: the file is read once at start, and
// its users, printers and options back every route, while the counter below numbers print jobs for
// the life of the process. REST routes answer from those lists, using the Basic credentials that
// BasicUser checks to decide which printers a caller may see. The IPP route reads the version,
// operation, request id and attribute groups from the posted body, then picks an answer by
// operation id and builds it with IppWriter. A Print-Job stores the bytes after the end tag under
// the spool folder, in a file named by job id and document name. Get-Printer-Attributes and the
// support-files query describe a printer through PrinterAttributes. The support-files query also
// appends the driver file after the attributes.
string dataPath = Path.GetFullPath(args[0]);
string dataDir = Path.GetDirectoryName(dataPath);
Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
string spool = Path.Combine(dataDir, data.Spool ?? "spool");
var cert = X509Certificate2.CreateFromPemFile(Path.Combine(dataDir, "cert.pem"), Path.Combine(dataDir, "key.pem"));
int lastJobId = 0;

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k =>
{
    k.ListenLocalhost(80);
    k.ListenLocalhost(443, o => o.UseHttps(cert));
});
var app = builder.Build();

// null: no credentials; "": credentials that fit no user; else the user's name.
string BasicUser(HttpRequest request)
{
    string header = request.Headers.Authorization;
    if (string.IsNullOrEmpty(header)) return null;
    try
    {
        string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring("Basic ".Length))).Split(':', 2);
        return data.Users.Any(u => pair.Length == 2 && u.Name == pair[0] && u.Password == pair[1]) ? pair[0] : "";
    }
    catch (FormatException) { return ""; }
}

IResult Challenge(HttpContext context, object body = null)
{
    context.Response.Headers.WWWAuthenticate = "Basic realm=\"PrintServer\"";
    return body == null ? Results.StatusCode(401) : Results.Json(body, statusCode: 401);
}

bool MayUse(Printer p, string user) => p.Everyone || (user != null && p.Users != null && p.Users.Contains(user));
Printer Find(string name) => data.Printers.FirstOrDefault(p => p.Name == name);
string PrinterUri(Printer p, HttpRequest r) => $"ipp://{r.Host.Host}/ipp/{Uri.EscapeDataString(p.Name)}";
string DriverUri(Printer p, HttpRequest r) => p.Driver == null ? null : PrinterUri(p, r) + "/" + Path.GetFileName(p.Driver);
string SpoolOf(Printer p) => Path.Combine(spool, p.Name);
object RestPrinter(Printer p, HttpRequest r) => new
{
    name = p.Name, uri = PrinterUri(p, r), location = p.Location, description = p.Description, secure = p.Secure,
    walkupEnabled = p.Walkup, emailEnabled = p.Email, directPrinter = p.Direct, colorSupported = p.Color
};

app.MapGet("/iprint/v2/login", (HttpContext c) =>
    string.IsNullOrEmpty(BasicUser(c.Request)) ? Challenge(c) : Results.Json(new { name = BasicUser(c.Request) }));

app.MapGet("/iprint/v2/printers", (HttpContext c) =>
{
    string user = BasicUser(c.Request);
    if (user == "")
        return Challenge(c, data.Printers.Where(p => p.Everyone).Select(p => RestPrinter(p, c.Request)));
    return Results.Json(data.Printers.Where(p => MayUse(p, user)).Select(p => RestPrinter(p, c.Request)));
});

app.MapGet("/iprint/v2/printers/{name}", (string name, HttpContext c) =>
    Find(name) is Printer p ? Results.Json(RestPrinter(p, c.Request)) : Results.NotFound());

app.MapGet("/iprint/config", () => Results.Json(data.Options));

app.MapGet("/iprintauth/aad/configuration", () => data.Aad == null ? Results.NotFound() : Results.Json(data.Aad));

app.MapPost("/ipp/{name}", async (string name, HttpContext c) =>
{
    var body = new MemoryStream();
    await c.Request.Body.CopyToAsync(body);
    byte[] request = body.ToArray();
    short version = (short)Ipp.U16(request, 0), operation = (short)Ipp.U16(request, 2);
    int requestId = (int)Ipp.U32(request, 4), pos = 8;
    Dictionary<string, List<byte[]>> attributes = Ipp.ReadAttributes(request, ref pos);
    string Text(string key) => attributes.TryGetValue(key, out var v) ? Encoding.UTF8.GetString(v[0]) : null;

    Printer printer = Find(name);
    string basicUser = BasicUser(c.Request);
    if (printer != null && printer.Secure && string.IsNullOrEmpty(basicUser))
    {
        await Challenge(c).ExecuteAsync(c);
        return;
    }
    string user = string.IsNullOrEmpty(basicUser) ? Text("requesting-user-name") : basicUser;

    var answer = new IppWriter(version, requestId);
    byte[] attachment = null;
    if (operation == Ipp.ListPrinters)
    {
        answer.Status(0).Group(Ipp.PrinterGroup);
        string attrName = "printer-name";
        foreach (Printer p in data.Printers)
        {
            answer.Text(0x42, attrName, Uri.EscapeDataString(PrinterUri(p, c.Request)));
            attrName = "";
        }
    }
    else if (operation != Ipp.GetPrinterAttributes && operation != Ipp.PrintJob && operation != Ipp.GetSupportFiles)
        answer.Status(0x0501);
    else if (printer == null)
        answer.Status(0x0406);
    else if (operation == Ipp.GetPrinterAttributes)
    {
        answer.Status(0).Group(Ipp.PrinterGroup);
        PrinterAttributes(answer, printer, user, c.Request);
    }
    else if (operation == Ipp.PrintJob)
    {
        if (!MayUse(printer, user))
            answer.Status(0x0403);
        else
        {
            int jobId = Interlocked.Increment(ref lastJobId);
            Directory.CreateDirectory(SpoolOf(printer));
            string document = Path.GetFileName(Text("document-name") ?? "document");
            await File.WriteAllBytesAsync(Path.Combine(SpoolOf(printer), jobId + "-" + document), request[pos..]);
            answer.Status(0).Group(Ipp.JobGroup)
                .Integer(0x21, "job-id", jobId)
                .Text(0x45, "job-uri", PrinterUri(printer, c.Request) + "/jobs/" + jobId)
                .Integer(0x23, "job-state", 3)
                .Text(0x44, "job-state-reasons", "job-queued");
        }
    }
    else
    {
        string query = Text("client-print-support-files-query");
        Printer owner = data.Printers.FirstOrDefault(p => p.Driver != null && DriverUri(p, c.Request) == query);
        if (owner == null)
            answer.Status(0x0406);
        else
        {
            answer.Status(0).Group(Ipp.PrinterGroup);
            PrinterAttributes(answer, owner, user, c.Request);
            attachment = File.ReadAllBytes(Path.Combine(dataDir, owner.Driver));
        }
    }

    c.Response.ContentType = "application/ipp";
    await c.Response.Body.WriteAsync(answer.End(attachment));
});

void PrinterAttributes(IppWriter answer, Printer p, string user, HttpRequest r)
{
    answer.Integer(0x23, "printer-state", p.AcceptingJobs ? 3 : 5)
        .Text(0x44, "printer-state-reasons", p.AcceptingJobs ? "none" : "paused")
        .Bool("printer-is-accepting-jobs", p.AcceptingJobs)
        .Text(0x41, "gateway-command", "LOAD " + p.Name + (p.Walkup ? " WALKUP" : ""))
        .Text(0x45, "printer-uri", PrinterUri(p, r))
        .Text(0x41, "printer-make-and-model", p.MakeAndModel)
        .Integer(0x21, "queued-job-count", Directory.Exists(SpoolOf(p)) ? Directory.GetFiles(SpoolOf(p)).Length : 0)
        .Text(0x41, "printer-location", p.Location)
        .Text(0x41, "printer-info", p.Description)
        .Bool("color-supported", p.Color)
        .Text(0x44, "sides-supported", "one-sided");
    if (p.Duplex)
        answer.Text(0x44, "", "two-sided-long-edge").Text(0x44, "", "two-sided-short-edge");
    answer.Integer(0x21, "user-rights", MayUse(p, user) ? 1 : 0);
    if (p.Driver != null)
    {
        var file = new FileInfo(Path.Combine(dataDir, p.Driver));
        answer.Text(0x30, "client-print-support-files-supported",
            $"uri={DriverUri(p, r)}< client-file-name={file.Name}< file-date-time={file.LastWriteTimeUtc:yyyyMMddHHmmss}< " +
            $"file-size={file.Length}< compression=none< file-type=printer-driver<");
    }
}

app.Run();

class Data
{
    public List<User> Users { get; set; }
    public List<Printer> Printers { get; set; }
    public JsonObject Options { get; set; }
    public JsonObject Aad { get; set; }
    public string Spool { get; set; }
}

class User
{
    public string Name { get; set; }
    public string Password { get; set; }
}

class Printer
{
    public string Name { get; set; }
    public string Location { get; set; }
    public string Description { get; set; }
    public string MakeAndModel { get; set; }
    public bool Secure { get; set; }
    public bool AcceptingJobs { get; set; }
    public bool Color { get; set; }
    public bool Duplex { get; set; }
    public bool Walkup { get; set; }
    public bool Email { get; set; }
    public bool Direct { get; set; }
    public bool Everyone { get; set; }
    public List<string> Users { get; set; }
    public string Driver { get; set; }
}

static class Ipp
{
    public const short PrintJob = 0x0002, GetPrinterAttributes = 0x000B, ListPrinters = 0x4001, GetSupportFiles = 0x4002;
    public const byte JobGroup = 2, PrinterGroup = 4;

    public static int U16(byte[] b, int at) => (b[at] << 8) | b[at + 1];
    public static uint U32(byte[] b, int at) => (uint)((U16(b, at) << 16) | U16(b, at + 2));

    // Reads the attribute groups up to the end tag; additional values join the attribute before them.
    public static Dictionary<string, List<byte[]>> ReadAttributes(byte[] b, ref int pos)
    {
        var attributes = new Dictionary<string, List<byte[]>>();
        string last = null;
        while (pos < b.Length)
        {
            byte tag = b[pos++];
            if (tag == 3) break;
            if (tag < 0x10) continue;
            int nameLength = U16(b, pos);
            string name = Encoding.UTF8.GetString(b, pos + 2, nameLength);
            pos += 2 + nameLength;
            int valueLength = U16(b, pos);
            byte[] value = b[(pos + 2)..(pos + 2 + valueLength)];
            pos += 2 + valueLength;
            if (nameLength > 0) attributes[last = name] = new List<byte[]>();
            attributes[last].Add(value);
        }
        return attributes;
    }
}

class IppWriter
{
    private readonly MemoryStream stream = new MemoryStream();
    private readonly short version;
    private readonly int requestId;

    public IppWriter(short version, int requestId)
    {
        this.version = version;
        this.requestId = requestId;
    }

    // Header and the operation attributes every answer carries.
    public IppWriter Status(short status)
    {
        Short(version); Short(status); Short((short)(requestId >> 16)); Short((short)requestId);
        return Group(1).Text(0x47, "attributes-charset", "utf-8").Text(0x48, "attributes-natural-language", "en-us");
    }

    public IppWriter Group(byte tag) { stream.WriteByte(tag); return this; }
    public IppWriter Text(byte tag, string name, string value) => Value(tag, name, Encoding.UTF8.GetBytes(value ?? ""));
    public IppWriter Bool(string name, bool value) => Value(0x22, name, new[] { (byte)(value ? 1 : 0) });
    public IppWriter Integer(byte tag, string name, int value) =>
        Value(tag, name, new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });

    public IppWriter Value(byte tag, string name, byte[] value)
    {
        byte[] nameBytes = Encoding.UTF8.GetBytes(name);
        stream.WriteByte(tag);
        Short((short)nameBytes.Length);
        stream.Write(nameBytes);
        Short((short)value.Length);
        stream.Write(value);
        return this;
    }

    public byte[] End(byte[] attachment)
    {
        stream.WriteByte(3);
        if (attachment != null) stream.Write(attachment);
        return stream.ToArray();
    }

    private void Short(short value)
    {
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }
}
