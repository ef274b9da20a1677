using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using StubHost;

/// <summary>Runs the frame loop for a test: a fresh engine, frames until a condition, the log.</summary>
public static class TestHost
{
    /// <summary>Forgets every object and time; the frame loop's context becomes this thread's.</summary>
    public static void Start()
    {
        Engine.Reset();
        Engine.Install();
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.RunFrame();
    }

    /// <summary>Runs frames until the condition holds; false when it never did within the limit.</summary>
    public static bool Until(Func<bool> done, int maxFrames = 900)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (done()) return true;
            Engine.RunFrame();
        }
        return done();
    }

    /// <summary>What the engine's Debug printed while the action ran.</summary>
    public static string Log(Action action)
    {
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(stdout); }
        return log.ToString();
    }
}

/// <summary>A small HTTP server on 127.0.0.1 that answers with the test's handler and keeps what it was sent.</summary>
public sealed class LocalServer : IDisposable
{
    public sealed class Request { public string Method, Path, Body; public Dictionary<string, string> Headers = new Dictionary<string, string>(); }

    HttpListener listener;
    readonly Func<Request, (int status, byte[] body)> handler;
    public readonly List<Request> Requests = new List<Request>();
    public int Port { get; }

    public LocalServer(Func<Request, (int status, string body)> handler)
        : this(r => { var (status, body) = handler(r); return (status, Encoding.UTF8.GetBytes(body ?? "")); }) { }

    /// <summary>Answers with bytes (an asset bundle, say); a null body is empty.</summary>
    public LocalServer(Func<Request, (int status, byte[] body)> handler)
    {
        this.handler = handler;
        for (int attempt = 0; ; attempt++)
        {
            // a listener whose start failed (the port was taken) is closed: each try takes a new one
            Port = new Random().Next(20000, 60000);
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            try { listener.Start(); break; }
            catch (HttpListenerException) when (attempt < 20) { }
        }
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>Sends requests for the host to this server through the player's host map.</summary>
    public LocalServer Map(string host)
    {
        Settings.HostMap[host] = Port;
        return this;
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); } catch { return; }
            var req = new Request { Method = ctx.Request.HttpMethod, Path = ctx.Request.Url.PathAndQuery };
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) req.Body = r.ReadToEnd();
            foreach (string k in ctx.Request.Headers.AllKeys) req.Headers[k] = ctx.Request.Headers[k];
            lock (Requests) Requests.Add(req);
            var (status, body) = handler(req);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }

    public void Dispose()
    {
        try { listener.Stop(); listener.Close(); } catch { }
    }
}
