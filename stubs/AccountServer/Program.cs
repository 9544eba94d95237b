// Stand-in for the game's account web server: answers login.php, newacct.php and updateacct.php
// form POSTs on 127.0.0.1, at the port of the ACCOUNT_SERVER_PORT setting (default 8765), and keeps
// the accounts it creates while it runs. Replies, as the forms read them: a bare code (0 done,
// 1 a required field missing, 2 wrong username or password, 3 username taken), or "v0|v1|…" for a
// details fetch (updateacct.php with intent 0): the account's other fields in the order they came.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

static class AccountServer
{
	class Account
	{
		public string Password;
		public readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
	}

	static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
	static readonly string[] credentials = { "username", "passw", "intent" };

	public static int Port
	{
		get
		{
			int port;
			return int.TryParse(Environment.GetEnvironmentVariable("ACCOUNT_SERVER_PORT"), out port) ? port : 8765;
		}
	}

	static void Main()
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		listener.Start();
		Console.WriteLine("Account server listening on http://127.0.0.1:" + Port + "/");
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			string reply;
			using (StreamReader reader = new StreamReader(context.Request.InputStream))
				reply = Answer(context.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(reader.ReadToEnd()));
			if (reply == null) context.Response.StatusCode = 404;
			byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "Not found");
			context.Response.ContentType = "text/plain";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	static string Answer(string page, NameValueCollection form)
	{
		string username = (form["username"] ?? "").Trim(), password = form["passw"] ?? "";
		lock (accounts)
		{
			Account account;
			bool known = accounts.TryGetValue(username, out account) && account.Password == password;
			switch (page)
			{
				case "/login.php":
					return username == "" || password == "" ? "1" : known ? "0" : "2";
				case "/newacct.php":
					if (username == "" || password == "") return "1";
					if (accounts.ContainsKey(username)) return "3";
					account = new Account { Password = password };
					Update(account, form);
					accounts[username] = account;
					return "0";
				case "/updateacct.php":
					if (!known) return "2";
					if (form["intent"] == "0") return string.Join("|", account.Fields.Select(f => f.Value));
					Update(account, form);
					return "0";
				default:
					return null;
			}
		}
	}

	// Every field but the credentials is kept, in the order it first came.
	static void Update(Account account, NameValueCollection form)
	{
		foreach (string name in form.AllKeys.Where(k => k != null && !credentials.Contains(k)))
		{
			int at = account.Fields.FindIndex(f => f.Key == name);
			KeyValuePair<string, string> field = new KeyValuePair<string, string>(name, form[name]);
			if (at < 0) account.Fields.Add(field); else account.Fields[at] = field;
		}
	}
}
