// Stand-in for the CF game API and the FenbeLio platform API: the HTTP side, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GameServerStub;

/// <summary>
/// A plain stand-in for the game's servers (the CF game API and the FenbeLio platform API), for the client
/// to talk to without the real ones: an HttpListener on 127.0.0.1 that answers each URL the client's services
/// send, in the JSON shape they parse, from the state it keeps in memory. It hands out the game data from
/// src/Resources. It does not check the request hash. Usable in-process (tests start it on a free port) or
/// as a program (Program.Main).
/// </summary>
public class GameServer
{
    #region Fields
    private readonly Game m_game;
    private readonly object m_lock = new object();
    private HttpListener m_listener;
    private Task m_loop;
    private int m_port;
    #endregion Fields

    #region Construction
    /// <summary>
    /// A server that hands out the data of the given Resources folder (null: src/Resources, found walking up
    /// from the current directory and the program's folder) and refuses clients older than minVersion with
    /// ForceUpgrade (null or empty: none).
    /// </summary>
    public GameServer(string resourcesFolder = null, string minVersion = null)
    {
        string resources = GameData.FindResources(resourcesFolder);
        m_game = new Game(new GameData(resources), minVersion);
        Log = Console.WriteLine;
    }
    #endregion Construction

    #region Properties
    /// <summary>The loopback port the server listens on; 0 before Start.</summary>
    public int Port { get { return m_port; } }

    /// <summary>The server's address with its trailing slash, as ConnectionConfig's ServerURL holds it.</summary>
    public string Url { get { return string.Format("http://127.0.0.1:{0}/", m_port); } }

    public bool IsRunning { get { return m_listener != null && m_listener.IsListening; } }

    /// <summary>The Resources folder whose data the server hands out.</summary>
    public string ResourcesFolder { get { return m_game.Data.ResourcesFolder; } }

    /// <summary>Where the server's log lines go (the console by default).</summary>
    public Action<string> Log { get; set; }

    /// <summary>Called with each HTTP request's path and headers, before it is answered.</summary>
    public Action<string, System.Collections.Specialized.NameValueCollection> Received { get; set; }

    /// <summary>The lowest client version the server accepts; null or empty for any.</summary>
    public string MinimumClientVersion
    {
        get { lock (m_lock) { return m_game.MinVersion; } }
        set { lock (m_lock) { m_game.MinVersion = value; } }
    }

    /// <summary>The server's clock, in seconds since 1 January 1970 (UTC).</summary>
    public long Now
    {
        get { lock (m_lock) { return m_game.Now; } }
    }
    #endregion Properties

    #region Control
    /// <summary>
    /// Starts listening on 127.0.0.1 at the port (0: a free one).
    /// </summary>
    public void Start(int port = 0)
    {
        if (IsRunning)
        {
            return;
        }

        Exception lastError = null;
        for (int attempt = 0; attempt < 10; attempt++)
        {
            int tryPort = port > 0 ? port : FindFreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", tryPort));
            try
            {
                listener.Start();
            }
            catch (HttpListenerException e)
            {
                lastError = e;
                listener.Close();
                if (port > 0)
                {
                    break;
                }
                continue;
            }

            m_listener = listener;
            m_port = tryPort;
            m_loop = Task.Run(() => Listen(listener));
            WriteLog(string.Format("[GameServer] listening on {0} (data: {1})", Url, m_game.Data.ResourcesFolder));
            return;
        }

        throw new InvalidOperationException("The game server could not listen on port " + port, lastError);
    }

    /// <summary>
    /// Stops listening; the state is kept, so a later Start goes on with it.
    /// </summary>
    public void Stop()
    {
        HttpListener listener = Interlocked.Exchange(ref m_listener, null);
        if (listener == null)
        {
            return;
        }

        try
        {
            listener.Stop();
            listener.Close();
        }
        catch (ObjectDisposedException)
        {
        }

        try
        {
            if (m_loop != null)
            {
                m_loop.Wait(2000);
            }
        }
        catch (AggregateException)
        {
        }
        m_loop = null;
        WriteLog("[GameServer] stopped");
    }

    /// <summary>
    /// Moves the server's clock on (timers, daily resets, tournament and treasury ends), for tests and the `advance` line of standard input.
    /// </summary>
    public void AdvanceTime(TimeSpan time)
    {
        lock (m_lock)
        {
            m_game.AdvanceTime((long)time.TotalSeconds);
        }
    }

    /// <summary>
    /// Puts an app-wide gift message in every inbox: its content names the currencies it gives
    /// (pc, sc, tp, rp, gt1, ntt) and may carry a title and text. Returns the message's GUID.
    /// </summary>
    public string AddGlobalGift(IDictionary<string, object> content, long expiresInSeconds = -1)
    {
        lock (m_lock)
        {
            return m_game.AddGlobalGift(content, expiresInSeconds);
        }
    }

    /// <summary>
    /// Puts an app-wide message of the game's type (e.g. 1, pinned, whose content may name a "deeplink")
    /// in every inbox. Returns the message's GUID.
    /// </summary>
    public string AddAppMessage(int type, IDictionary<string, object> content, long expiresInSeconds = -1)
    {
        lock (m_lock)
        {
            return m_game.AddAppMessage(type, content, expiresInSeconds);
        }
    }

    /// <summary>
    /// Puts a message of the game's type in the inbox of an alliance, which its members share. Returns its GUID.
    /// </summary>
    public string SendAllianceMessage(int allianceId, int type, IDictionary<string, object> content)
    {
        lock (m_lock)
        {
            return m_game.SendAllianceMessage(allianceId, type, content);
        }
    }

    /// <summary>
    /// Runs a poll for that long: its questions, in order, each with its responses. Returns its event's id.
    /// </summary>
    public int StartPoll(string name, long seconds, IEnumerable<KeyValuePair<string, IEnumerable<string>>> questions)
    {
        lock (m_lock)
        {
            return m_game.StartPoll(name, seconds, questions);
        }
    }

    /// <summary>
    /// Runs a limited time event for that long, carrying the game's live event of that GUID (a description
    /// under Resources/Data/LiveEvents/) and the cost row it uses (-1: the user's own). Returns the event's id.
    /// </summary>
    public int StartLiveEvent(string guid, long seconds, int costRow = -1)
    {
        lock (m_lock)
        {
            return m_game.StartLiveEvent(guid, seconds, costRow);
        }
    }

    /// <summary>
    /// Ends the limited time event of that id now, before its time.
    /// </summary>
    public void EndLiveEvent(int id)
    {
        lock (m_lock)
        {
            m_game.EndLiveEvent(id);
        }
    }

    /// <summary>
    /// Runs a store sale for that long: the catalogue that the clients download next names it, with the
    /// catalogue identifiers of the products it is on.
    /// </summary>
    public void StartSale(string name, IEnumerable<string> productIdentifiers, long expiresInSeconds, long priority = 0)
    {
        lock (m_lock)
        {
            m_game.StartSale(name, productIdentifiers, expiresInSeconds, priority);
        }
    }

    /// <summary>
    /// Answers one request as the HTTP side does: for tests that call the server without a socket.
    /// The body is the POST body (JSON) or null; query holds a GET's arguments.
    /// </summary>
    public string Handle(string method, string path, string body, IDictionary<string, string> query = null, string sessionId = null)
    {
        IDictionary<string, object> arguments;
        try
        {
            arguments = ReadArguments(body, query);
        }
        catch (FormatException e)
        {
            WriteLog(string.Format("[GameServer] {0} {1}: the body is not JSON", method, path));
            return Json.Write(Game.ErrorAnswer(ServerError.InvalidRequest, "the request body is not JSON: " + e.Message));
        }

        lock (m_lock)
        {
            return Json.Write(m_game.Handle(method, path, arguments, sessionId, WriteLog));
        }
    }
    #endregion Control

    #region Listening
    private async Task Listen(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                break;
            }

            ThreadPool.QueueUserWorkItem(state => Serve(context));
        }
    }

    private void Serve(HttpListenerContext context)
    {
        string answer;
        try
        {
            HttpListenerRequest request = context.Request;
            string body = null;
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }

            string rawUrl = request.RawUrl ?? "/";
            int queryStart = rawUrl.IndexOf('?');
            string path = queryStart >= 0 ? rawUrl.Substring(0, queryStart) : rawUrl;
            Dictionary<string, string> query = queryStart >= 0 ? ParseQuery(rawUrl.Substring(queryStart + 1)) : null;

            Received?.Invoke(path, request.Headers);
            answer = Handle(request.HttpMethod, Uri.UnescapeDataString(path), body, query, request.Headers["session-id"]);
        }
        catch (Exception e)
        {
            WriteLog("[GameServer] failed to answer: " + e);
            answer = Json.Write(Game.ErrorAnswer(ServerError.Unknown, e.Message));
        }

        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception e)
        {
            WriteLog("[GameServer] failed to send the answer: " + e.Message);
        }
    }

    // A GET's arguments: key=value pairs, each value unescaped once (the client escapes the ones that need it)
    private static Dictionary<string, string> ParseQuery(string query)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (string pair in query.Split('&'))
        {
            if (pair.Length == 0)
            {
                continue;
            }
            int equals = pair.IndexOf('=');
            string key = equals >= 0 ? pair.Substring(0, equals) : pair;
            string value = equals >= 0 ? pair.Substring(equals + 1) : string.Empty;
            result[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value.Replace('+', ' '));
        }
        return result;
    }

    private static IDictionary<string, object> ReadArguments(string body, IDictionary<string, string> query)
    {
        Dictionary<string, object> arguments = new Dictionary<string, object>();
        if (query != null)
        {
            foreach (KeyValuePair<string, string> pair in query)
            {
                arguments[pair.Key] = pair.Value;
            }
        }

        if (!string.IsNullOrWhiteSpace(body))
        {
            IDictionary<string, object> parsed = Json.Parse(body) as IDictionary<string, object>;
            if (parsed != null)
            {
                foreach (KeyValuePair<string, object> pair in parsed)
                {
                    arguments[pair.Key] = pair.Value;
                }
            }
        }
        return arguments;
    }

    private static int FindFreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private void WriteLog(string line)
    {
        Action<string> log = Log;
        if (log != null)
        {
            log(line);
        }
    }
    #endregion Listening
}
