/*
 * Sends a "GetAccount" request with the first argument over UDP to a local service and prints the
 * replies. A single key expects one reply, while "ALL" reads replies until the service sends
 * "over". Returns 0 after a full exchange, and 1 when no argument is given or a receive fails.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;


namespace ConsoleApplication4
{
    class Program
    {
       static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("KeyNo or ALL");
                return 1;
            }   
        
            // Receive overwrites this endpoint through ref with the sender's address, so any
            // resend goes to whoever answered.
            IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 5556);
            
            UdpClient socket = new UdpClient();
            // Receive waits at most 5000 ms and then throws a SocketException with error code
            // 10060 (WSAETIMEDOUT), which the handlers below report as a timeout.
            socket.Client.ReceiveTimeout = 5000;
            bool done = false;
            while (!done)
            {
                try
                {
                     string keyNo = args[0];
                    byte[] bytes = Encoding.UTF8.GetBytes("GetAccount " + keyNo);

                    socket.Send(bytes, bytes.Length, RemoteIpEndPoint);
                    
                    string returnData;
                    string[] DataArray;
                    string TotalCount = "";
                    if (keyNo != "ALL")
                    {
                        try
                        {
                            returnData = Encoding.UTF8.GetString(socket.Receive(ref RemoteIpEndPoint));
                            Console.WriteLine(returnData);
                           
                        }
                        catch (SocketException ex)
                        {
                            if (ex.ErrorCode == 10060)
                                Console.WriteLine("Timeout");
                            else
                                Console.WriteLine("請開啟Smart API");
                            return 1;
                        }
                    }
                    else
                    {
                        
                        try
                        {
                            // Each datagram is one record, and the literal "over" ends the
                            // listing; it is printed too.
                            while ((returnData = Encoding.UTF8.GetString(socket.Receive(ref RemoteIpEndPoint))) != "over")
                            {
                                DataArray = returnData.Split(',');
                                // A record with fewer than three comma-separated fields throws
                                // here, so the outer catch prints its message and the loop resends
                                // the whole request.
                                TotalCount = DataArray[2];

                                Console.WriteLine(returnData);
                                
                            }
                            Console.WriteLine(returnData);
                            

                        }
                        catch (SocketException ex)
                        {
                            if (ex.ErrorCode == 10060)
                                Console.WriteLine("Timeout");
                            else
                                Console.WriteLine("請開啟Smart API");
                            return 1;
                        }

                    }
                    // The loop ends only here, so any non-socket exception retries after a 10 ms
                    // pause.
                    done = true;
                }
                catch (Exception)
                {
                    Console.WriteLine("請開啟Smart API");
                }
                Thread.Sleep(10);
                 

            }

            return 0;
        }
    }
}
