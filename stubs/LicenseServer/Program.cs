/*
 * Stand-in for the licence server, not the real one: listens on a local address (first argument,
 * default http://127.0.0.1:5003/) and answers every POST /login with 401, so no login succeeds.
 * Point the login screen at it with GARNEREX_LOGIN_SERVER=http://127.0.0.1:5003/.
 */
using System;
using System.Net;
using System.Text;

namespace LicenseServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:5003/");
            listener.Start();
            Console.WriteLine("Licence server stand-in listening; every login is refused.");
            while (true)
            {
                var ctx = listener.GetContext();
                bool login = ctx.Request.HttpMethod == "POST" && ctx.Request.Url.AbsolutePath == "/login";
                ctx.Response.StatusCode = login ? 401 : 404;
                byte[] body = Encoding.UTF8.GetBytes(login ? "Licence refused" : "Not found");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }
    }
}
