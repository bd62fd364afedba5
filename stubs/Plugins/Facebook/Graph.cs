// Stand-in for the Facebook Graph API behind FB.API: answers the signed-in stand-in account's own
// fields ("/me?fields=..."), its friends ("/me/friends": the ids in FB_STANDIN_FRIENDS, comma-separated;
// none when empty), and an error for anything else.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	internal static class Graph
	{
		public static Result Answer(string query)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			if (token == null)
				return Error("An active access token must be used to query information about the current user.");

			int queryStart = query.IndexOf('?');
			string path = (queryStart >= 0 ? query.Substring(0, queryStart) : query).TrimEnd('/');
			string parameters = queryStart >= 0 ? query.Substring(queryStart + 1) : string.Empty;

			// Only data is answered; the Graph API's friends edge also carries paging and a
			// summary with the total count.
			if (path == "/me/friends" || path == "/" + token.UserId + "/friends")
				return new Result(new Dictionary<string, object> { { "data", Friends() } });

			if (path == "/me" || path == "/" + token.UserId)
				return new Result(Account(token, parameters));

			return Error("Unknown object " + query);
		}

		static Dictionary<string, object> Account(AccessToken token, string parameters)
		{
			Dictionary<string, object> values = new Dictionary<string, object> { { "id", token.UserId } };
			foreach (string parameter in parameters.Split('&'))
			{
				if (!parameter.StartsWith("fields="))
					continue;

				foreach (string field in parameter.Substring("fields=".Length).Split(','))
				{
					// "picture.width(128).height(128)" asks for the field "picture".
					string name = field.Split('.', '(')[0];
					// Only the field name counts: the width, height and other modifiers are
					// dropped, so the picture is the same blank one at any size, whereas the Graph
					// API applies them.
					object value = Field(token, name);
					if (value != null)
						values[name] = value;
				}
			}

			return values;
		}

		// The stand-in account's friends, each with its id, name and (blank) picture.
		static List<object> Friends()
		{
			List<object> friends = new List<object>();
			string ids = Environment.GetEnvironmentVariable("FB_STANDIN_FRIENDS") ?? string.Empty;
			foreach (string id in ids.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
				friends.Add(new Dictionary<string, object> { { "id", id }, { "name", "Friend " + id }, { "picture", Picture() } });
			return friends;
		}

		static Dictionary<string, object> Picture()
		{
			return new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", string.Empty }, { "is_silhouette", true } } } };
		}

		// The stand-in account: no picture, no location, paying in US dollars; friends as above.
		static object Field(AccessToken token, string name)
		{
			switch (name)
			{
				case "name":
					return "Player " + token.UserId;
				case "first_name":
					return "Player";
				case "email":
					return token.Permissions.Contains("email") ? token.UserId + "@example.com" : null;
				case "picture":
					return Picture();
				case "permissions":
					List<object> permissions = new List<object>();
					foreach (string permission in token.Permissions)
						permissions.Add(new Dictionary<string, object> { { "permission", permission }, { "status", "granted" } });
					return new Dictionary<string, object> { { "data", permissions } };
				case "invitable_friends":
					return new Dictionary<string, object> { { "data", Friends() } };
				case "currency":
					return new Dictionary<string, object> { { "user_currency", "USD" }, { "usd_exchange", 1.0 } };
				default:
					return null;
			}
		}

		static Result Error(string message)
		{
			Dictionary<string, object> error = new Dictionary<string, object> { { "message", message }, { "type", "GraphMethodException" } };
			return new Result(new Dictionary<string, object> { { "error", error } }, false, message);
		}
	}
}
