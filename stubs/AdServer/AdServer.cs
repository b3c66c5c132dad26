// Stand-in for the three ad networks that AdsManager asks (MyDas, InnerActive, JumpTap) and for the
// gif-to-png page: a small HTTP server on 127.0.0.1 that the game reaches through HTTP_PROXY, so the
// networks' addresses stay as the game has them. Each answer names its network in its links; every
// image is one blank PNG banner.
// Usage: AdServer PORT [mydas] [inneractive] [jumptap]   (the networks that answer; all three by default)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class AdServer
{
    public static string[] Networks = { "mydas", "inneractive", "jumptap" };

    private static readonly byte[] Banner = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "banner.png"));

    public static void Main(string[] args)
    {
        if (args.Length > 1) Networks = args.Skip(1).ToArray();
        Start(int.Parse(args[0]));
        Console.WriteLine("ad stand-in on 127.0.0.1:{0}, answering {1}", args[0], string.Join(", ", Networks));
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Listens on the port (0: a free one) and returns it.</summary>
    public static int Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Answer(client));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>Reads one request, "GET http://host/path HTTP/1.1" from a proxy client or "GET /path HTTP/1.1", and answers it.</summary>
    private static void Answer(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            if (request.Length < 2) return;
            var uri = new Uri(new Uri("http://localhost"), request[1]);
            string type;
            var body = Page(uri, out type);
            Console.WriteLine("{0} {1}", body == null ? 404 : 200, uri);
            var head = body == null
                ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                : string.Format("HTTP/1.1 200 OK\r\nContent-Type: {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", type, body.Length);
            stream.Write(Encoding.ASCII.GetBytes(head));
            if (body != null) stream.Write(body);
        }
    }

    private static byte[] Page(Uri uri, out string type)
    {
        type = "text/html";
        var host = "http://" + uri.Host;
        switch (uri.AbsolutePath)
        {
            case "/getAd.php5":
                return Answers("mydas") ? Link(host, "mydas") : null;
            case "/a/ads":
                return Answers("jumptap") ? Link(host, "jumptap") : null;
            case "/simpleM2M/clientRequestAd":
                type = "text/xml";
                return Answers("inneractive")
                    ? Encoding.UTF8.GetBytes(string.Format("<tns:Response>\n<tns:Ad>\n<tns:URL>{0}/click?net=inneractive&amp;ad=1</tns:URL>\n<tns:Image>{0}/banner/inneractive.png</tns:Image>\n</tns:Ad>\n</tns:Response>\n", host))
                    : null;
        }
        type = "image/png";
        return uri.AbsolutePath == "/gif2png.php" || uri.AbsolutePath.StartsWith("/banner/") ? Banner : null;
    }

    private static bool Answers(string network)
    {
        return Networks.Contains(network);
    }

    private static byte[] Link(string host, string network)
    {
        return Encoding.UTF8.GetBytes(string.Format("<a href=\"{0}/click?net={1}&amp;ad=1\"><img src=\"{0}/banner/{1}.gif?ad=1&amp;size=320x50\"></a>", host, network));
    }
}
