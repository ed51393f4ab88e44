// Stands in for the item grant server (an item link asks it for the item; not to be had here): a small
// HTTP server on 127.0.0.1 at a free port that refuses every grant with an error answer. It holds no
// signing salt, so it could make no grant the game would accept.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Serves until disposed; Address is the start of the grant address (FConfig.ItemGrantAddress).
/// </summary>
public class ItemGrantServer : IDisposable
{
    protected TcpListener mListener;

    public ItemGrantServer()
    {
        mListener = new TcpListener(IPAddress.Loopback, 0);
        mListener.Start();
        Task.Run(Serve);
    }

    public string Address
    {
        get { return "http://127.0.0.1:" + ((IPEndPoint)mListener.LocalEndpoint).Port + "/grant/"; }
    }

    public void Dispose()
    {
        mListener.Stop();
    }

    protected async Task Serve()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await mListener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return;
            }
            using (client)
            {
                try
                {
                    Answer(client.GetStream());
                }
                catch (IOException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Reads the request's head ("GET /grant/?id=ID&app=APP&r=RANDOM HTTP/1.1" and headers) and refuses
    /// the grant of the item named by id: 403 with &lt;error&gt;, or 400 when the request names none.
    /// </summary>
    protected void Answer(NetworkStream stream)
    {
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
        for (string header = reader.ReadLine(); !string.IsNullOrEmpty(header); header = reader.ReadLine())
        {
        }
        string target = (requestLine.Length > 1) ? requestLine[1] : string.Empty;
        string id = null;
        int query = target.IndexOf('?');
        foreach (string pair in (query < 0) ? new string[0] : target.Substring(query + 1).Split('&'))
        {
            if (pair.StartsWith("id="))
            {
                id = Uri.UnescapeDataString(pair.Substring(3));
            }
        }
        string status = string.IsNullOrEmpty(id) ? "400 Bad Request" : "403 Forbidden";
        string message = string.IsNullOrEmpty(id) ? "no item id" : "item " + id + " is not granted";
        Console.WriteLine("Item grant stand-in: " + target + " refused: " + message);

        byte[] body = Encoding.UTF8.GetBytes("<error>" + SecurityElement.Escape(message) + "</error>");
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
        stream.Write(head, 0, head.Length);
        stream.Write(body, 0, body.Length);
    }
}
