// Replacement for the servers the app calls, on 127.0.0.1 only: its API (the JSON files of the data
// folder, and the comments of each page), the federation's results site (ResultatsSite) and the
// sign-in service (Connexion). The app points at it through PETANQUE_SERVER.
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PetanqueServer
{
    public sealed class ServerHost : IDisposable
    {
        private const string FichiersPrefix = "/prod/calendriers.private/";
        private const string CommentairesPrefix = "/prod/comments";

        private readonly HttpListener _listener;
        private readonly string _dataDir;
        private readonly ResultatsSite _resultats;
        private readonly Connexion _connexion;
        private readonly ConcurrentDictionary<string, List<Commentaire>> _commentaires = new ConcurrentDictionary<string, List<Commentaire>>();

        /// <summary>
        /// Starts listening at once on 127.0.0.1; port 0 takes a free port. Requests are served on
        /// background threads until Dispose.
        /// </summary>
        public ServerHost(string dataDir = null, int port = 0)
        {
            _dataDir = Path.GetFullPath(dataDir ?? DefaultDataDir);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = "http://127.0.0.1:" + port;
            _resultats = new ResultatsSite(_dataDir);
            _connexion = new Connexion(BaseAddress);

            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "PetanqueServer" }.Start();
        }

        /// <summary>
        /// "http://127.0.0.1:PORT", without a trailing slash.
        /// </summary>
        public string BaseAddress { get; }

        public static string DefaultDataDir => Path.Combine(AppContext.BaseDirectory, "data");

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = _listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
                catch (Exception)
                {
                    // Closing the listener ends GetContext with an exception; the loop then stops.
                }
            }
        }

        private void Serve(HttpListenerContext context)
        {
            Reponse reponse;
            try
            {
                reponse = Route(context.Request);
            }
            catch (Exception e)
            {
                reponse = Reponse.Texte(500, "Erreur du serveur : " + e.Message);
            }
            try
            {
                reponse.Envoyer(context.Response);
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private Reponse Route(HttpListenerRequest request)
        {
            string rawUrl = request.RawUrl;
            int q = rawUrl.IndexOf('?');
            string path = q < 0 ? rawUrl : rawUrl.Substring(0, q);
            Dictionary<string, string> query = ParseQuery(q < 0 ? "" : rawUrl.Substring(q + 1));
            bool get = request.HttpMethod == "GET";
            bool post = request.HttpMethod == "POST";

            if (path.StartsWith("/prod/"))
            {
                // The API answers only requests that carry a key.
                if (string.IsNullOrEmpty(request.Headers["x-api-key"]))
                {
                    return Reponse.Json(403, "{\"message\":\"Forbidden\"}");
                }
                if (get && path.StartsWith(FichiersPrefix))
                {
                    return Fichier(Uri.UnescapeDataString(path.Substring(FichiersPrefix.Length)));
                }
                if (get && path.StartsWith(CommentairesPrefix + "/"))
                {
                    return ListerCommentaires(path.Substring(CommentairesPrefix.Length + 1));
                }
                if (post && path == CommentairesPrefix)
                {
                    return AjouterCommentaire(LireCorps(request));
                }
                return Reponse.Json(404, "{\"message\":\"Not Found\"}");
            }

            if (get && path == "/public/list_comp/search")
            {
                return Reponse.Json(200, _resultats.Recherche(query));
            }
            if (get && path.StartsWith("/public/competition/"))
            {
                string[] parts = path.Substring("/public/competition/".Length).Split('/');
                if (parts.Length == 2 && parts[1] == "results")
                {
                    string json = _resultats.Resultats(parts[0]);
                    return json == null ? Reponse.Texte(404, "Compétition introuvable") : Reponse.Json(200, json);
                }
                if (parts.Length == 2 && parts[1] == "view")
                {
                    string html = _resultats.Fiche(parts[0]);
                    return html == null ? Reponse.Texte(404, "Compétition introuvable") : Reponse.Html(200, html);
                }
            }

            if (get && path == "/login")
            {
                query.TryGetValue("redirect_uri", out string redirectUri);
                if (string.IsNullOrEmpty(redirectUri))
                {
                    return Reponse.Texte(400, "Adresse de retour (redirect_uri) manquante");
                }
                return Reponse.Redirection(_connexion.Connecter(redirectUri));
            }
            if (post && path == "/oauth2/token")
            {
                // The app's sign-in client is public: a request carrying a client secret is refused.
                if (request.Headers["Authorization"] != null)
                {
                    return Reponse.Json(400, "{\"error\":\"invalid_client\"}");
                }
                ParseQuery(LireCorps(request)).TryGetValue("code", out string code);
                string jeton = _connexion.Jeton(code);
                return jeton == null ? Reponse.Json(400, "{\"error\":\"invalid_grant\"}") : Reponse.Json(200, jeton);
            }
            if (get && path == Connexion.AvatarPath)
            {
                return new Reponse(200, "image/png", Connexion.Avatar);
            }

            return Reponse.Texte(404, "Page introuvable : " + path);
        }

        /// <summary>
        /// The JSON file at that path in the data folder, 404 when absent or outside it.
        /// </summary>
        private Reponse Fichier(string relativePath)
        {
            string fullPath = Path.GetFullPath(Path.Combine(_dataDir, relativePath));
            if (!fullPath.StartsWith(_dataDir + Path.DirectorySeparatorChar) || !File.Exists(fullPath))
            {
                return Reponse.Json(404, "{\"message\":\"Not Found\"}");
            }
            return new Reponse(200, "application/json; charset=utf-8", File.ReadAllBytes(fullPath));
        }

        private Reponse ListerCommentaires(string pageId)
        {
            List<Commentaire> liste = _commentaires.GetOrAdd(Uri.UnescapeDataString(pageId), _ => new List<Commentaire>());
            lock (liste)
            {
                return Reponse.Json(200, JsonConvert.SerializeObject(liste));
            }
        }

        /// <summary>
        /// Body: JSON userName, message, picture, date and pageId. Kept in memory for this run.
        /// </summary>
        private Reponse AjouterCommentaire(string body)
        {
            Dictionary<string, string> valeurs;
            try
            {
                valeurs = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);
            }
            catch (JsonException)
            {
                valeurs = null;
            }
            if (valeurs == null || !valeurs.TryGetValue("pageId", out string pageId) || string.IsNullOrEmpty(pageId))
            {
                return Reponse.Json(400, "{\"message\":\"pageId manquant\"}");
            }
            valeurs.TryGetValue("userName", out string userName);
            valeurs.TryGetValue("message", out string message);
            valeurs.TryGetValue("picture", out string picture);
            valeurs.TryGetValue("date", out string date);
            var commentaire = new Commentaire
            {
                commentId = Guid.NewGuid().ToString(),
                userName = userName,
                message = message,
                picture = picture,
                date = date
            };
            List<Commentaire> liste = _commentaires.GetOrAdd(Uri.UnescapeDataString(pageId), _ => new List<Commentaire>());
            lock (liste)
            {
                liste.Add(commentaire);
            }
            return Reponse.Json(200, JsonConvert.SerializeObject(new { commentaire.commentId }));
        }

        private static string LireCorps(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// "a=1&b=x%2Fy" gives a → 1 and b → x/y; '+' stands for a space.
        /// </summary>
        private static Dictionary<string, string> ParseQuery(string text)
        {
            var values = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                values[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : "";
            }
            return values;
        }

        private static string Decode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        private class Commentaire
        {
            public string commentId { get; set; }
            public string userName { get; set; }
            public string message { get; set; }
            public string picture { get; set; }
            public string date { get; set; }
        }
    }

    /// <summary>
    /// One answer: status, content type, body and, for a redirection, its address.
    /// </summary>
    internal class Reponse
    {
        public Reponse(int status, string contentType, byte[] body, string location = null)
        {
            Status = status;
            ContentType = contentType;
            Body = body;
            Location = location;
        }

        public int Status { get; }
        public string ContentType { get; }
        public byte[] Body { get; }
        public string Location { get; }

        public static Reponse Json(int status, string json)
        {
            return new Reponse(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json));
        }

        public static Reponse Html(int status, string html)
        {
            return new Reponse(status, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
        }

        public static Reponse Texte(int status, string text)
        {
            return new Reponse(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        public static Reponse Redirection(string location)
        {
            return new Reponse(302, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("Redirection vers " + location), location);
        }

        public void Envoyer(HttpListenerResponse response)
        {
            response.StatusCode = Status;
            response.ContentType = ContentType;
            if (Location != null)
            {
                response.Headers["Location"] = Location;
            }
            response.ContentLength64 = Body.Length;
            response.OutputStream.Write(Body, 0, Body.Length);
            response.Close();
        }
    }
}
