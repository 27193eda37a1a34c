// Stand-in for the Twilio REST API, for runs on this machine: answers POST /2010-04-01/Accounts/{sid}/Messages.json as Twilio
// does (201 with the message resource; 401 for another account or token; 400 code 21211 for a To that is no E.164 number),
// and prints each message it accepts. Usage: TwilioStandIn.exe <prefix, e.g. http://127.0.0.1:8099/> <sid> <token>
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace TwilioStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8099/";
            string sid = args.Length > 1 ? args[1] : "AC00000000000000000000000000000000";
            string token = args.Length > 2 ? args[2] : "token";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine($"Twilio stand-in on {prefix} for account {sid}");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                int status;
                string body = Handle(ctx.Request, sid, token, out status);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        static string Handle(HttpListenerRequest request, string sid, string token, out int status)
        {
            string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(sid + ":" + token));
            // Only the Messages.json create endpoint exists; every other method or path gets 404.
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != $"/2010-04-01/Accounts/{sid}/Messages.json")
            {
                status = 404;
                return "{\"code\": 20404, \"message\": \"The requested resource was not found\", \"status\": 404}";
            }
            if (request.Headers["Authorization"] != expected)
            {
                status = 401;
                return "{\"code\": 20003, \"message\": \"Authenticate\", \"status\": 401}";
            }
            var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
            string to = form["To"] ?? string.Empty, from = form["From"] ?? string.Empty, text = form["Body"] ?? string.Empty;
            if (!Regex.IsMatch(to, @"^(whatsapp:)?\+[1-9]\d{6,14}$"))
            {
                status = 400;
                return $"{{\"code\": 21211, \"message\": \"The 'To' number {to} is not a valid phone number.\", \"status\": 400}}";
            }
            string messageSid = "SM" + Guid.NewGuid().ToString("N");
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {messageSid} from {from} to {to}: {text}");
            status = 201;
            // The message resource carries only these fields, far fewer than the real Twilio
            // response.
            return $"{{\"sid\": \"{messageSid}\", \"account_sid\": \"{sid}\", \"from\": \"{HttpUtility.JavaScriptStringEncode(from)}\", \"to\": \"{HttpUtility.JavaScriptStringEncode(to)}\", \"body\": \"{HttpUtility.JavaScriptStringEncode(text)}\", \"status\": \"queued\"}}";
        }
    }
}
