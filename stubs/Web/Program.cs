// Stand-in for the web that Teleport reaches (search engine, Debian package search, ProtonDB, WineHQ
// AppDB, the reports archive, the Flathub list, product homepages). Run as: Web.dll <port> <ca-file>.
// It makes a certificate authority, writes its certificate to <ca-file>, and listens on 127.0.0.1:<port>
// as an HTTP proxy: each CONNECT is answered by speaking TLS as the host asked for, with answers from
// Answers.cs.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

var port = int.Parse(args[0]);
var caFile = args[1];

using var caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
var caRequest = new CertificateRequest("CN=Teleport web stand-in", caKey, HashAlgorithmName.SHA256);
caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
using var authority = caRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
var hostCertificates = new ConcurrentDictionary<string, X509Certificate2>(StringComparer.OrdinalIgnoreCase);

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
File.WriteAllText(caFile + ".part", authority.ExportCertificatePem());
File.Move(caFile + ".part", caFile, true);

while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    using (client)
    {
        try
        {
            var stream = client.GetStream();
            var connect = await ReadHead(stream);
            var parts = connect.Split(' ');
            // A request that is not CONNECT gets a 405, so plain HTTP requests are not forwarded
            // as a real proxy would forward them.
            if (parts.Length < 2 || parts[0] != "CONNECT")
            {
                await Write(stream, new Answer(405, "text/plain", Encoding.UTF8.GetBytes("Only CONNECT is served")));
                return;
            }
            var host = parts[1].Split(':')[0];
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));

            await using var tls = new SslStream(stream);
            await tls.AuthenticateAsServerAsync(hostCertificates.GetOrAdd(host, CertificateFor));
            var requestLine = (await ReadHead(tls)).Split(' ');
            // Each tunnel carries one request: its headers and any body are ignored, only the path
            // goes to Answers.For, and the connection closes after the answer.
            await Write(tls, Answers.For(host, requestLine[1]));
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"web stand-in: {e.Message}");
        }
    }
}

X509Certificate2 CertificateFor(string host)
{
    using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
    var request = new CertificateRequest($"CN={host}", key, HashAlgorithmName.SHA256);
    var names = new SubjectAlternativeNameBuilder();
    if (IPAddress.TryParse(host, out var address))
        names.AddIpAddress(address);
    else
        names.AddDnsName(host);
    request.CertificateExtensions.Add(names.Build());
    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
    var serial = RandomNumberGenerator.GetBytes(12);
    using var signed = request.Create(authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(6), serial);
    using var withKey = signed.CopyWithPrivateKey(key);
    return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
}

// Reads a request's head (up to the blank line) and gives its first line.
static async Task<string> ReadHead(Stream stream)
{
    var head = new StringBuilder();
    var one = new byte[1];
    while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(one) == 1)
        head.Append((char)one[0]);
    return head.ToString().Split("\r\n")[0];
}

static async Task Write(Stream stream, Answer answer)
{
    // Every status other than 200 goes out with the reason phrase Error.
    var head = $"HTTP/1.1 {answer.Status} {(answer.Status == 200 ? "OK" : "Error")}\r\nContent-Type: {answer.ContentType}\r\n" +
               $"Content-Length: {answer.Body.Length}\r\nConnection: close\r\n\r\n";
    await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
    await stream.WriteAsync(answer.Body);
    await stream.FlushAsync();
}
