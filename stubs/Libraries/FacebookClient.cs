// Stand-in for the Facebook C# SDK's Facebook.FacebookClient (Graph API client): a plain stand-in of a
// service that is not rebuilt. "me" answers the test user of env HOTSPOT_FACEBOOK_USER when the client's
// access token is that user's token; any other token is refused as the Graph API refuses it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook
{
	public class FacebookApiException : Exception
	{
		public FacebookApiException (string message) : base (message)
		{
		}
	}

	public class FacebookOAuthException : FacebookApiException
	{
		public FacebookOAuthException (string message) : base (message)
		{
		}
	}

	public class FacebookClient
	{
		readonly string accessToken;

		public FacebookClient (string accessToken)
		{
			this.accessToken = accessToken;
		}

		/// <summary>GET of a Graph path; parameters is an object whose properties are the query (e.g. fields).</summary>
		public T Get<T> (string path, object parameters)
		{
			var query = new Dictionary<string, string> ();
			if (parameters != null)
				foreach (var p in parameters.GetType ().GetProperties ())
					query [p.Name] = Convert.ToString (p.GetValue (parameters));
			var user = Xamarin.Facebook.TestUser.Read ();
			if (string.IsNullOrEmpty (accessToken) || user == null || accessToken != user.token)
				throw new FacebookOAuthException ("(OAuthException - #190) Invalid OAuth access token.");
			if ((path ?? "").Trim ('/') != "me")
				throw new FacebookApiException ("(GraphMethodException - #100) Unsupported get request.");

			var all = new Dictionary<string, string> { { "id", user.id }, { "name", user.name }, { "email", user.email } };
			string fields;
			var wanted = query.TryGetValue ("fields", out fields) && !string.IsNullOrWhiteSpace (fields)
				? fields.Split (',').Select (f => f.Trim ()).ToList ()
				: new List<string> { "id", "name" };
			var answer = all.Where (kv => wanted.Contains (kv.Key) && kv.Value != null).ToDictionary (kv => kv.Key, kv => kv.Value);
			return JsonSerializer.Deserialize<T> (JsonSerializer.Serialize (answer));
		}
	}
}
