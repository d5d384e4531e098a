// Stand-in for the Facebook SDK for Unity, its sign-in and its Graph server. The player is logged in
// when the setting FB_GRAPH names a graph file: JSON in the Graph's own shape, holding "access_token",
// "me" and "app". FB.API walks that graph and answers after FB_LATENCY seconds (none by default) of the
// engine's clock; FB.AppRequest keeps every request it gets, as the server would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Web;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET }

    public enum OGActionType { ASKFOR }

    public interface IResult { string Error { get; } string RawResult { get; } bool Cancelled { get; } }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IAppRequestResult : IResult { }

    class Result : IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public string UserId, TokenString;

        public static AccessToken CurrentAccessToken
        {
            get
            {
                if (!FB.IsLoggedIn) return null;
                JsonElement graph = FB.Graph;
                return new AccessToken { UserId = graph.GetProperty("me").GetProperty("id").GetString(), TokenString = graph.GetProperty("access_token").GetString() };
            }
        }
    }

    /// <summary>An app request as the server got it.</summary>
    public record Request(string Message, OGActionType? ActionType, string ObjectId, string[] To, string Data, string Title);

    public static class FB
    {
        public static List<Request> Requests = new List<Request>();

        public static bool IsLoggedIn { get { return Environment.GetEnvironmentVariable("FB_GRAPH") != null; } }

        internal static JsonElement Graph { get { return JsonDocument.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("FB_GRAPH"))).RootElement; } }

        /// <summary>
        /// Answers the graph node at the path (query aside), or for /{id}/picture a blank texture of
        /// the width and height asked for, named after the id; an error when logged out or the path is missing.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result();
            string[] parts = query.Split('?');
            string[] path = parts[0].Trim('/').Split('/');
            if (!IsLoggedIn)
            {
                result.Error = "Not logged in";
            }
            else if (path.Length == 2 && path[1] == "picture")
            {
                var args = HttpUtility.ParseQueryString(parts.Length > 1 ? parts[1] : "");
                result.Texture = new Texture2D(int.Parse(args["width"]), int.Parse(args["height"])) { name = path[0] };
            }
            else
            {
                JsonElement node = Graph;
                foreach (string name in path)
                    if (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty(name, out node))
                    {
                        result.Error = "Unknown path " + parts[0];
                        break;
                    }
                if (result.Error == null) result.RawResult = node.GetRawText();
            }
            Engine.Resume(Answer(callback, result));
        }

        static IEnumerator Answer(FacebookDelegate<IGraphResult> callback, Result result)
        {
            yield return new WaitForSeconds(float.Parse(Environment.GetEnvironmentVariable("FB_LATENCY") ?? "0"));
            callback(result);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Send(new Request(message, actionType, objectId, to.ToArray(), data, title), callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Send(new Request(message, null, null, to.ToArray(), data, title), callback);
        }

        static void Send(Request request, FacebookDelegate<IAppRequestResult> callback)
        {
            Requests.Add(request);
            if (callback != null) callback(new Result { RawResult = JsonSerializer.Serialize(new { request = Requests.Count.ToString(), to = request.To }) });
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>Parses through System.Text.Json into MiniJSON's shapes: dictionaries, lists, strings, longs, doubles, bools.</summary>
    public static class Json
    {
        public static object Deserialize(string json) { return Convert(JsonDocument.Parse(json).RootElement); }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
