// Stand-in for a federal state's catalogue server: the SOAP VeranstaltungService and the web-app
// pages under /katalog/pages/app/, computed from veranstaltungen.xml. Usage: Katalog PORT
using System.Net;
using System.Text;
using System.Xml.Linq;

XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
string[] resultFields = { "Id", "Thema", "Ort", "Termin", "KzAnmeldung", "AnmeldungText" };
string[] searchFields = { "Thema", "Ort", "Nummer", "Beschreibung" };
var courses = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "veranstaltungen.xml")).Root.Elements("veranstaltung").ToList();

var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8090") + "/");
listener.Start();
Console.WriteLine("Katalog listening on " + listener.Prefixes.First());
while (true)
{
    var context = await listener.GetContextAsync();
    var request = context.Request;
    string path = request.Url.AbsolutePath;
    (int status, string type, string text) answer;
    try
    {
        answer = path == "/katalog/services/VeranstaltungService" && request.HttpMethod == "POST"
            ? Soap((request.Headers["SOAPAction"] ?? "").Trim('"'), XDocument.Load(request.InputStream))
            : path.StartsWith("/katalog/pages/app/") ? Page(path.Substring(19), request.QueryString["tspi"])
            : (404, "text/plain", "Not found");
    }
    catch (Exception e)
    {
        answer = (500, "text/plain", e.Message);
    }
    Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + answer.status);
    byte[] body = Encoding.UTF8.GetBytes(answer.text);
    context.Response.StatusCode = answer.status;
    context.Response.ContentType = answer.type + "; charset=utf-8";
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}

XElement Course(string id) => courses.FirstOrDefault(c => (string)c.Element("Id") == id);

(int, string, string) Soap(string action, XDocument call)
{
    string Parameter(string name) => call.Descendants(name).FirstOrDefault()?.Value ?? "";
    object result;
    if (action == "search")
    {
        string term = Parameter("suchbegriff");
        result = new XElement("searchResponse", courses
            .Where(c => searchFields.Any(f => ((string)c.Element(f)).Contains(term, StringComparison.OrdinalIgnoreCase)))
            .Select(c => new XElement("veranstaltung", c.Elements().Where(e => resultFields.Contains(e.Name.LocalName)))));
    }
    else if (action == "getById" && Course(Parameter("id")) != null)
    {
        result = new XElement("getByIdResponse", Course(Parameter("id")));
    }
    else if (action == "getSession")
    {
        result = new XElement("getSessionResponse", new XElement("session", Guid.NewGuid()));
    }
    else
    {
        result = new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown call or id: " + action));
    }
    var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", result));
    return (result is XElement r && r.Name == soap + "Fault" ? 500 : 200, "text/xml", envelope.ToString());
}

(int, string, string) Page(string page, string id)
{
    string Link(string href, string text) => "<p><a href=\"" + WebUtility.HtmlEncode(href) + "\">" + WebUtility.HtmlEncode(text) + "</a></p>";
    string Html(string title, string body) => "<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
        + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
    string Value(XElement c, string field) => WebUtility.HtmlEncode((string)c.Element(field));
    const string app = "/katalog/pages/app/";
    XElement course = Course(id);
    switch (page)
    {
        case "ping.jsp":
            return (200, "text/plain", "OK");
        case "veranstaltungsuche/detail.jsp":
            return (200, "text/html", Html("Veranstaltungssuche", string.Concat(courses.Select(c => Link(app + "veranstaltung/detail.jsp?tspi=" + Value(c, "Id")
                + "&appTarget=veranstaltung&appTargetParameter=" + Value(c, "Id"), c.Element("Thema").Value + " (" + c.Element("Ort").Value + ")")))
                + Link(app + "veranstaltungsuche/detail.jsp?init=true&appTarget=konfiguration", "Bundesland wechseln")));
        case "veranstaltung/detail.jsp" when course != null:
            return (200, "text/html", Html(course.Element("Thema").Value, "<p>" + Value(course, "Ort") + ", " + Value(course, "Termin") + "</p><p>"
                + Value(course, "Beschreibung") + "</p><p>" + Value(course, "AnmeldungText") + "</p>"
                + Link(app + "anmeldung/detail.jsp?tspi=" + id + "&appTarget=anmeldung&appTargetParameter=" + id, "Anmelden")
                + Link(app + "veranstaltungsuche/detail.jsp?init=true&appTarget=veranstaltungsuche", "Zur Suche")
                + Link(app + "veranstaltung/detail.jsp?tspi=" + id + "&appTarget=uri&appTargetParameter="
                    + Uri.EscapeDataString(course.Element("UrlVeranstaltungAnbieter").Value), "Zum Anbieter")));
        case "anmeldung/detail.jsp" when course != null:
            return (200, "text/html", Html("Anmeldung", "<p>Anmeldung zu " + Value(course, "Thema") + " am " + Value(course, "Termin") + ": "
                + Value(course, "AnmeldungStatus") + ", Anmeldeschluss " + Value(course, "Anmeldeschluss") + ".</p>"));
        default:
            return (404, "text/plain", "Not found");
    }
}
