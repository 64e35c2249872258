// Stand-in for the game server: answers each API path with the JSON of data/<path>.json (the data
// folder of GAME_SERVER_DATA, default data/ beside it), filled in from what the request sent where
// Replies says, or {"res":0} where there is none, signs the reply the way the native-library
// stand-in checks it (DATA-CHECKSUM: Base64 of the SHA-1 of the body without its "res" field) and
// keeps what the game posts (the last form of each path, under GAME_SERVER_STATE). Listens on
// 127.0.0.1 at the port of GAME_SERVER_PORT (default 8931).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public static class GameServer
{
    static readonly Regex ResField = new Regex(",+\"res\":-?\\d+|\"res\":-?\\d+,+");

    public static string DataFolder = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");

    public static readonly Dictionary<string, string> Posted = new Dictionary<string, string>();

    public static int Port => int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int p) ? p : 8931;

    public static void Main(string[] args)
    {
        using HttpListener listener = Start(Port);
        Console.WriteLine("GameServer: listening on 127.0.0.1:" + Port);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Replies.HandedOut.Clear();
        Replies.Received.Clear();
        Replies.GivenUp.Clear();
        Replies.TutorialStep = null;
        Replies.Friends = null;
        new Thread(() => { while (listener.IsListening) { try { Answer(listener.GetContext()); } catch (Exception) { } } }) { IsBackground = true }.Start();
        return listener;
    }

    public static string Reply(string path, string query, string posted)
    {
        string name = path.Trim('/');
        if (posted != null)
        {
            lock (Posted) { Posted[name] = posted; }
            string state = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
            if (!string.IsNullOrEmpty(state))
            {
                string file = Path.Combine(state, name + ".form");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, posted);
            }
        }
        string json = Path.Combine(DataFolder, name + ".json");
        return File.Exists(json) ? Replies.Answer(name, File.ReadAllText(json).Trim(), query, posted) : "{\"res\":0}";
    }

    public static string Checksum(string body)
    {
        return Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(ResField.Replace(body, string.Empty))));
    }

    static void Answer(HttpListenerContext context)
    {
        string posted = null;
        if (context.Request.HasEntityBody)
        {
            using StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            posted = reader.ReadToEnd();
        }
        string body = Reply(context.Request.Url.AbsolutePath, context.Request.Url.Query, posted);
        Console.WriteLine("GameServer: " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.Headers["DATA-CHECKSUM"] = Checksum(body);
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
