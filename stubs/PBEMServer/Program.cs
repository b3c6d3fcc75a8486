// Stands in for the game's PBEM server: its start as a program, on the ports the game's client uses.
using System;
using System.Threading;

namespace PBEM
{
	/// <summary>
	/// Serves on localhost:1234 (UnityPBEMClient) and the FTP port 21 (the saves that PBEMLobbyPanel
	/// fetches from ftp://localhost/) until stopped (Ctrl+C, or a kill). The game
	/// client logs in with the name and password that ZenleNo's PBEMClient sends.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			PBEMServer server = new PBEMServer("game_client", "<SERVER_PASSWORD>");
			server.Start(1234, 21);
			Console.WriteLine("PBEM server: localhost:" + server.Port + ", FTP port " + server.FtpPort + "; Ctrl+C stops it");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
