// Stand-in for the account service on UDP 127.0.0.1:5556 that src/Program.cs asks. It answers
// "GetAccount X" from the records in the file its argument names: X's record, or Nodata; for ALL,
// every record, then "over".
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace AccountService
{
    class Program
    {
        static void Main(string[] args)
        {
            string[] records = File.ReadAllLines(args[0]);
            UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 5556));
            while (true)
            {
                IPEndPoint sender = null;
                string request = Encoding.UTF8.GetString(socket.Receive(ref sender));
                string key = request.Substring("GetAccount ".Length);
                if (key == "ALL")
                {
                    foreach (string record in records)
                        Send(socket, record, sender);
                    Send(socket, "over", sender);
                }
                else
                    Send(socket, records.FirstOrDefault(record => record.Split(',')[0] == key) ?? "Nodata", sender);
            }
        }

        static void Send(UdpClient socket, string text, IPEndPoint receiver)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            socket.Send(bytes, bytes.Length, receiver);
        }
    }
}
