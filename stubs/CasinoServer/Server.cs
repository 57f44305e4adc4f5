// Stands in for the casino server (the game server behind RENNONEX.Core.Net.ICasinoClient).
// HTTP: POST {prefix}api/{name} with the call's arguments as a form; answers a JSON object of strings.
// "login" creates the user (userID) or finds it; every other call needs a known user and stores its
// arguments in the user's record (so "updatecredits" stores "credits", which the next login reads back);
// "queryrandom" answers "numbers" (num random ints from min to max). The users are kept in a JSON file.
// Usage: CasinoServer prefix [users file, default casino-users.json]; prefix = the game's setting src/Content/CasinoServer.txt
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace CasinoServer
{
    public class Server
    {
        readonly HttpListener listener = new HttpListener();
        readonly string file;
        readonly Dictionary<string, Dictionary<string, string>> users;

        public Server(string prefix, string file)
        {
            this.file = file;
            users = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))
                : new Dictionary<string, Dictionary<string, string>>();
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                string api = context.Request.Url.AbsolutePath.TrimEnd('/');
                api = api.Substring(api.LastIndexOf('/') + 1);
                Dictionary<string, string> form;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    form = reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries)
                        .Select(pair => pair.Split('='))
                        .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "");

                Dictionary<string, string> answer;
                lock (users) answer = Answer(api, form);
                context.Response.StatusCode = answer.ContainsKey("error") ? 400 : 200;
                byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        Dictionary<string, string> Answer(string api, Dictionary<string, string> form)
        {
            if (api == "queryrandom")
            {
                int min = int.Parse(form["min"]), max = int.Parse(form["max"]);
                return new Dictionary<string, string> {
                    { "numbers", string.Join(",", Enumerable.Range(0, int.Parse(form["num"])).Select(i => Random.Shared.Next(min, max + 1))) } };
            }

            string id;
            Dictionary<string, string> user;
            if (!form.TryGetValue("userID", out id))
                return new Dictionary<string, string> { { "error", "no userID" } };
            if (!users.TryGetValue(id, out user))
            {
                if (api != "login")
                    return new Dictionary<string, string> { { "error", "unknown user " + id } };
                users[id] = user = new Dictionary<string, string> { { "userNo", (users.Count + 1).ToString() } };
            }
            foreach (KeyValuePair<string, string> field in form)
                user[field.Key] = field.Value;
            File.WriteAllText(file, JsonSerializer.Serialize(users));
            return user;
        }

        static void Main(string[] args)
        {
            new Server(args[0], args.Length > 1 ? args[1] : "casino-users.json").Start();
            Console.WriteLine("Casino server listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
