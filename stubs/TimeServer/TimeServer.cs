// Stand-in for the game's time server: answers any GET with the milliseconds since 0001-01-01 UTC, shifted by some days.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

public class TimeServer
{
    private readonly HttpListener listener;
    private readonly double days;

    public int Port { get; private set; }

    private TimeServer(HttpListener listener, int port, double days)
    {
        this.listener = listener;
        this.days = days;
        Port = port;
    }

    public static TimeServer Start(int port, double days)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Prefixes.Add("http://localhost:" + port + "/");
        try
        {
            listener.Start();
        }
        catch (HttpListenerException)
        {
            listener.Close();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
        }
        TimeServer server = new TimeServer(listener, port, days);
        Thread thread = new Thread(server.Serve);
        thread.IsBackground = true;
        thread.Start();
        return server;
    }

    public void Stop()
    {
        try
        {
            listener.Close();
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond + (long)(days * TimeSpan.MillisecondsPerDay);
                byte[] body = Encoding.UTF8.GetBytes(now.ToString(CultureInfo.InvariantCulture));
                context.Response.ContentType = "text/plain";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Time server: " + e.Message);
            }
        }
    }

    static void Main(string[] args)
    {
        int port = 5080;
        double days = 0;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port")
            {
                port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
            }
            else if (args[i] == "--days")
            {
                days = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
            }
        }
        Start(port, days);
        Console.WriteLine("time server on http://127.0.0.1:" + port + "/ (+" + days.ToString(CultureInfo.InvariantCulture) + " days)");
        Thread.Sleep(Timeout.Infinite);
    }
}
