using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Runs the stand-in application server under Mono on a free loopback port and collects the
/// lines it prints.
/// </summary>
public sealed class AppServerFixture : IDisposable
{
	static readonly string Exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AppServer/bin/Debug/net48/AppServer.exe"));
	readonly List<string> lines = new();
	readonly string delay;
	Process server;

	public string Port { get; } = FreePort();

	public AppServerFixture() : this(0)
	{
	}

	/// <summary>Runs a server that makes each call after login wait the milliseconds given.</summary>
	internal AppServerFixture(int delay)
	{
		this.delay = delay.ToString();
		Start();
	}

	public static string FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port.ToString();
	}

	void Start()
	{
		server = new Process { StartInfo = new ProcessStartInfo("mono") { ArgumentList = { Exe, Port, delay }, RedirectStandardOutput = true } };
		server.OutputDataReceived += (_, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
		server.Start();
		server.BeginOutputReadLine();
		WaitForLine("Listening on net.tcp://localhost:" + Port);
	}

	public void Restart()
	{
		Dispose();
		Start();
	}

	/// <summary>Waits for a printed line that starts with the text, and consumes it.</summary>
	public void WaitForLine(string text)
	{
		for (var clock = Stopwatch.StartNew(); clock.Elapsed < TimeSpan.FromSeconds(30); Thread.Sleep(50))
			lock (lines)
				if (lines.RemoveAll(line => line.StartsWith(text)) > 0)
					return;
		throw new TimeoutException("The server printed no line starting with: " + text);
	}

	public void Dispose()
	{
		server.Kill();
		server.WaitForExit();
	}
}
