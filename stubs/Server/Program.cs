// Stand-in for the operator's web service (JSON over HTTPS on port 7571), not the real one:
// POST https://127.0.0.1:7571/expos/psupportJSON.asmx/<function> answers {"d": ...} from data.json
// (terminals, offers); sales are kept in memory for the life of the process.
// Run: dotnet run --project stubs/Server [-- <folder>]. <folder> holds data.json, cert.pem and
// key.pem; it defaults to the folder of Server.csproj (walking up from the build output). Note that
// dotnet run starts the program in the project folder, so give <folder> as an absolute path.
// Clients trust the self-signed certificate with SSL_CERT_FILE=stubs/Server/cert.pem.

using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

string folder = args.Length > 0 ? Path.GetFullPath(args[0]) : FindProjectFolder();
JsonSerializerOptions readOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
JsonSerializerOptions writeOptions = new JsonSerializerOptions { PropertyNamingPolicy = null };
Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(folder, "data.json")), readOptions);
string offersHash = Md5(JsonSerializer.Serialize(data.offers, writeOptions));
List<Op> ops = new List<Op>();
int lastAuthorization = 100000;
CultureInfo inv = CultureInfo.InvariantCulture;

X509Certificate2 cert = X509Certificate2.CreateFromPemFile(Path.Combine(folder, "cert.pem"), Path.Combine(folder, "key.pem"));

// No args to CreateBuilder: a path argument would be read as a configuration switch.
WebApplicationBuilder builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Parse("127.0.0.1"), 7571, l => l.UseHttps(cert)));
WebApplication app = builder.Build();

app.MapPost("/expos/psupportJSON.asmx/{function}", async (string function, HttpRequest request) =>
{
    JsonObject body = null;
    try
    {
        string text = await new StreamReader(request.Body).ReadToEndAsync();
        body = JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true }) as JsonObject;
    }
    catch (JsonException)
    {
        // Not JSON: a bad request, as below.
    }
    if (body == null)
    {
        return Results.BadRequest();
    }
    object d;
    lock (ops)
    {
        d = function switch
        {
            "pGetFile" => GetFile(body),
            "pGetOffer" => GetOffer(body),
            "pTopup" => new { TopupResult = Topup(body["q"] as JsonObject) },
            "pRevert" => new { RevertResult = Revert(body["q"] as JsonObject) },
            "pQuery" => new { QueryResult = Query(body["q"] as JsonObject) },
            "pGetTicket" => GetTicket(body),
            "pGetDetailedTransactionList" => Detailed(body),
            "pGetGroupedTransactionList" => Totals(body, false),
            "pGetSummary" => Totals(body, true),
            _ => null
        };
    }
    return d == null ? Results.NotFound() : Results.Json(new { d }, writeOptions);
});

Console.WriteLine("Stand-in web service on https://127.0.0.1:7571, data from " + folder);
app.Run();

object GetFile(JsonObject b)
{
    Terminal t = data.terminals.FirstOrDefault(x => x.reference == Str(b, "reference"));
    string file = t == null ? "" : string.Concat(t.config.Select(kv => kv.Key + "," + kv.Value + "\r\n"));
    return new { file = Convert.ToBase64String(Encoding.UTF8.GetBytes(file)) };
}

object GetOffer(JsonObject b)
{
    bool known = data.terminals.Any(x => x.config["server_username"] == Str(b, "loginuser"));
    return new { Hash = known ? offersHash : "", ItemCount = known ? data.offers.Count : 0, Items = known ? data.offers : [] };
}

object Topup(JsonObject q)
{
    string error = Check(q);
    string amount = Str(q, "amount");
    long cents = 0;
    Offer offer = data.offers.FirstOrDefault(o => o.skuid.ToString() == Str(q, "operatorId"));
    if (error == null && offer == null)
    {
        error = "33 Producto no disponible";
    }
    else if (error == null && (!long.TryParse(amount, NumberStyles.None, inv, out cents) || cents <= 0))
    {
        error = "34 Monto invalido";
    }
    else if (error == null && FindSale(q, "localRef", "date") != null)
    {
        error = "35 Referencia duplicada";
    }
    Op sale = error == null ? Record(q, "RECARGA", offer.skuid, cents, Str(q, "MSISDNDestination"), null) : null;
    JsonObject r = Result(error ?? "20 Recarga Exitosa", sale?.Authorization ?? "");
    r["DestinationAmount"] = sale == null ? "" : amount;
    r["DestinationCurrency"] = "DOP";
    return r;
}

object Revert(JsonObject q)
{
    string error = CheckOriginal(q, out Op sale);
    if (error != null)
    {
        return Result(error, "");
    }
    sale.Reversed = true;
    return Result("20 Reverso Exitoso", Record(q, "ANULACION", sale.Skuid, sale.Cents, sale.Msisdn, sale).Authorization);
}

object Query(JsonObject q)
{
    string error = CheckOriginal(q, out Op sale);
    return Result(error ?? "20 Transaccion Exitosa", error == null ? sale.Authorization : "");
}

// Check, then the top-up named by originalOpReference and originalOpDate: found, not reversed.
string CheckOriginal(JsonObject q, out Op sale)
{
    string error = Check(q);
    sale = error == null ? FindSale(q, "originalOpReference", "originalOpDate") : null;
    return error ?? (sale == null ? "40 Transaccion no encontrada" : sale.Reversed ? "41 Transaccion ya reversada" : null);
}

// Credentials, then the signature; null when both are right.
string Check(JsonObject q)
{
    string user = Str(q, "user"), password = Str(q, "password"), localRef = Str(q, "localRef");
    Terminal t = data.terminals.FirstOrDefault(x => x.config["server_username"] == user
        && x.config["server_password"] == password && x.config["tpv_num"] == Str(q, "terminal"));
    if (t == null)
    {
        return "31 Usuario o clave invalida";
    }
    string expected = Md5(user + localRef + password + localRef + t.config["hash_key"]);
    return expected == Str(q, "hash").ToUpperInvariant() ? null : "32 Firma invalida";
}

Op FindSale(JsonObject q, string refField, string dateField)
{
    return ops.LastOrDefault(o => o.Original == null && o.Terminal == Str(q, "terminal")
        && o.LocalRef == Str(q, refField) && o.Date == Str(q, dateField));
}

Op Record(JsonObject q, string kind, int skuid, long cents, string msisdn, Op original)
{
    ops.Add(new Op
    {
        Kind = kind, Terminal = Str(q, "terminal"), LocalRef = Str(q, "localRef"), Date = Str(q, "date"),
        Time = Str(q, "time"), Msisdn = msisdn, Skuid = skuid, Cents = cents, Stamp = DateTime.Now,
        Authorization = (++lastAuthorization).ToString(inv), Original = original
    });
    return ops[^1];
}

// code is "NN message".
JsonObject Result(string code, string authorization)
{
    return new JsonObject
    {
        ["Authorization"] = authorization, ["Ticket"] = null, ["resultCode"] = int.Parse(code[..2]),
        ["resultCodeSpecified"] = true, ["resultMessage"] = code[3..]
    };
}

object GetTicket(JsonObject b)
{
    Op op = ops.LastOrDefault(o => o.Terminal == Str(b, "terminalid") && o.LocalRef == Str(b, "localref")
        && o.Stamp.ToString("yyyy-MM-dd", inv) == Str(b, "date"));
    if (op == null)
    {
        return "";
    }
    // Markers are a backslash and a letter: \n line, \B \b bold on/off, \C \c centre on/off.
    string t = @"\C\B" + op.Kind + @"\b\c\n"
        + "Terminal: " + op.Terminal + @"\n"
        + "Fecha: " + op.Stamp.ToString("dd/MM/yyyy HH:mm:ss", inv) + @"\n"
        + "Operadora: " + OperatorName(op.Skuid) + @"\n"
        + "Telefono: " + op.Msisdn + @"\n"
        + @"\B" + "Monto: $" + (op.Cents / 100.0).ToString("0.00", inv) + @"\b\n"
        + "Referencia: " + op.LocalRef + @"\n"
        + "Autorizacion: " + op.Authorization + @"\n";
    if (op.Original != null)
    {
        t += "Recarga anulada: " + op.Original.LocalRef + " (" + op.Original.Authorization + @")\n";
    }
    return t + @"\C" + "Gracias por su compra" + @"\c\n";
}

// Rows initialrow..finalrow, both inclusive and 0-based, of the terminal's non-reverted sales from
// the day datei to the day datef (datei's day when datef is absent) in the order they were made.
object Detailed(JsonObject b)
{
    int first = ToInt(Str(b, "initialrow")), last = ToInt(Str(b, "finalrow"));
    string to = b.ContainsKey("datef") ? Str(b, "datef") : Str(b, "datei");
    List<object> items = Sales(b, When(Str(b, "datei")), When(to).AddDays(1))
        .Select((s, row) => (s, row)).Where(x => x.row >= first && x.row <= last)
        .Select(x => (object)new
        {
            row = x.row, serverdate = x.s.Stamp.ToString("yyyy-MM-dd HH:mm:ss", inv),
            terminaldate = TerminalDate(x.s), terminalid = ToInt(x.s.Terminal), operation = "RECARGA",
            skuid = x.s.Skuid, _operator = OperatorName(x.s.Skuid), amount = x.s.Cents / 100.0,
            destinationtarget = x.s.Msisdn, localref = ToInt(x.s.LocalRef), resultcode = 20,
            finalstatus = "EXITOSA", operatorreference = x.s.Authorization
        }).ToList();
    return new { ItemCount = items.Count, Items = items };
}

// Per skuid. pGetGroupedTransactionList: the day datei, txsum a double. pGetSummary: datei to
// datef, datef taken to the end of its second (so "23:59:59.000" covers the day), txsum an int.
object Totals(JsonObject b, bool summary)
{
    DateTime from = When(Str(b, "datei"));
    DateTime to = summary ? When(Str(b, "datef")).AddSeconds(1) : from.AddDays(1);
    List<object> items = Sales(b, from, to).GroupBy(s => s.Skuid).OrderBy(g => g.Key)
        .Select(g => (object)new
        {
            terminalid = ToInt(Str(b, "terminalid")), skuid = g.Key, _operator = OperatorName(g.Key),
            txnum = g.Count(), txsum = summary ? (object)(int)(g.Sum(s => s.Cents) / 100) : g.Sum(s => s.Cents) / 100.0
        }).ToList();
    return new { ItemCount = items.Count, Items = items };
}

// The terminal's top-ups not reverted whose server time is in [from, to).
IEnumerable<Op> Sales(JsonObject b, DateTime from, DateTime to)
{
    return ops.Where(o => o.Original == null && !o.Reversed && o.Terminal == Str(b, "terminalid")
        && o.Stamp >= from && o.Stamp < to);
}

string TerminalDate(Op s)
{
    bool ok = DateTime.TryParseExact(s.Date + s.Time, "ddMMyyyyHHmmss", inv, DateTimeStyles.None, out DateTime t);
    return ok ? t.ToString("yyyy-MM-dd HH:mm:ss", inv) : s.Date + " " + s.Time;
}

// "yyyy-MM-dd" or "yyyy-MM-dd HH:mm:ss.fff"; anything else gives a time no sale has.
DateTime When(string text)
{
    return DateTime.TryParse(text, inv, DateTimeStyles.None, out DateTime t) ? t : DateTime.MaxValue.AddDays(-1);
}

string OperatorName(int skuid)
{
    return data.offers.FirstOrDefault(o => o.skuid == skuid)?.operatorName ?? "";
}

static int ToInt(string text)
{
    return int.TryParse(text, out int n) ? n : 0;
}

static string Str(JsonObject o, string name)
{
    return o?[name]?.ToString() ?? "";
}

static string Md5(string text)
{
    return Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(text)));
}

static string FindProjectFolder()
{
    DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
    while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Server.csproj")))
    {
        dir = dir.Parent;
    }
    return dir?.FullName ?? throw new InvalidOperationException("Give the folder of data.json as the first argument.");
}

record Data(List<Offer> offers, List<Terminal> terminals);

record Terminal(string reference, Dictionary<string, string> config);

// An item as pGetOffer returns it.
record Offer(int skuid, string operatorName, int countryid, int categoryid, int position, int frameid,
    string prefix, int length, string phonemask, string availableamounts, int reversionallowed);

// A top-up (Original null) or a revert (Original is the top-up it reverts).
class Op
{
    public string Kind, Terminal, LocalRef, Date, Time, Msisdn, Authorization;
    public int Skuid;
    public long Cents;
    public DateTime Stamp;
    public bool Reversed;
    public Op Original;
}
