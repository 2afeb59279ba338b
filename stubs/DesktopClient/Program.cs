// Stand-in for the operators' desktop client (a separate program, not in this tree): it logs in over
// the client protocol (NetworkStreamPlus framing), sends one request and prints every reply.
using System;
using System.Net.Sockets;
using System.Text;
using SysaniaCommon;
using SysaniaCommon.Network;

namespace DesktopClient
{
    public static class Program
    {
        /// <summary>
        /// DesktopClient host port user password [type sql [name=value ...]]
        /// type: 请求查询 (query), 请求操作 (SQL operation) or 非SQL请求 (non-SQL command).
        /// Replies are printed until none arrives for 3 s.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 4 || args.Length == 5)
            {
                Console.Error.WriteLine("usage: DesktopClient host port user password [type sql [name=value ...]]");
                return 2;
            }
            using (var client = new TcpClient(args[0], int.Parse(args[1])))
            {
                client.ReceiveTimeout = 3000;
                var stream = new NetworkStreamPlus(client.GetStream(), "sysaniaKey");
                stream.Write(Request(1, "请求登录", "select ui from usr where unm=:unm and psw=:psw",
                    "unm=" + args[2], "psw=" + EncodeAndDecode.createMD5(args[3])));
                PrintReplies(stream);
                if (args.Length > 5)
                {
                    var parms = new string[args.Length - 6];
                    Array.Copy(args, 6, parms, 0, parms.Length);
                    stream.Write(Request(2, args[4], args[5], parms));
                    PrintReplies(stream);
                }
            }
            return 0;
        }

        /// <summary>One request text: &lt;Command&gt; with RequestType, RequestID, Sql and one tag per parameter.</summary>
        public static string Request(int id, string type, string sql, params string[] parms)
        {
            var text = new StringBuilder("<Command><RequestType>").Append(type).Append("</RequestType><RequestID>")
                .Append(id).Append("</RequestID><Sql>").Append(sql).Append("</Sql>");
            foreach (string p in parms)
            {
                int eq = p.IndexOf('=');
                string name = p.Substring(0, eq);
                text.Append('<').Append(name).Append('>').Append(p.Substring(eq + 1)).Append("</").Append(name).Append('>');
            }
            return text.Append("</Command>").ToString();
        }

        private static void PrintReplies(NetworkStreamPlus stream)
        {
            try
            {
                while (true)
                {
                    stream.Read(out string reply);
                    Console.WriteLine(reply);
                }
            }
            catch (Exception)
            {
                // no reply within the receive timeout (or the server closed the connection)
            }
        }
    }
}
