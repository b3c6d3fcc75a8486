// Stands in for the game's PBEM server: the FTP service from which the client fetches a session's save (ftp://localhost/ftpLink).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PBEM
{
	/// <summary>
	/// A read-only FTP service on loopback: any user may log in, and RETR of a save's name sends its
	/// bytes over a passive data connection (PASV, or EPSV over IPv6).
	/// </summary>
	internal class SaveFtp
	{
		const int DataTimeout = 10000;

		readonly Func<string, byte[]> find;
		readonly object gate = new object();
		readonly List<Socket> open = new List<Socket>();
		readonly List<Thread> threads = new List<Thread>();
		TcpListener[] listeners;

		public int Port { get; private set; }

		public SaveFtp(Func<string, byte[]> find)
		{
			this.find = find;
		}

		public void Start(int port)
		{
			listeners = PBEMServer.Listen(port);
			Port = ((IPEndPoint)listeners[0].LocalEndpoint).Port;
			foreach (TcpListener listener in listeners)
				Run(() => Accept(listener));
		}

		public void Stop()
		{
			if (listeners != null)
				foreach (TcpListener listener in listeners)
					listener.Stop();
			Thread[] running;
			lock (gate)
			{
				foreach (Socket socket in open)
					socket.Close();
				running = threads.ToArray();
			}
			foreach (Thread thread in running)
				thread.Join(5000);
		}

		void Run(ThreadStart work)
		{
			Thread thread = new Thread(work) { IsBackground = true };
			lock (gate)
				threads.Add(thread);
			thread.Start();
		}

		void Accept(TcpListener listener)
		{
			while (true)
			{
				Socket socket;
				try
				{
					socket = listener.AcceptSocket();
				}
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				lock (gate)
					open.Add(socket);
				Run(() => Serve(socket));
			}
		}

		void Serve(Socket socket)
		{
			TcpListener passive = null;
			try
			{
				using (NetworkStream stream = new NetworkStream(socket, true))
				using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
				{
					Reply(stream, "220 PBEM saves");
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						int space = line.IndexOf(' ');
						string command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
						string argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
						switch (command)
						{
							case "USER":
								Reply(stream, "331 Password please");
								break;
							// Any password is taken and no user is remembered, unlike a standard
							// FTP server, which checks the login; every client sees the same
							// saves.
							case "PASS":
								Reply(stream, "230 Logged in");
								break;
							case "OPTS":
							// TYPE is acknowledged but not kept: RETR sends the stored bytes
							// unchanged, where FTP's ASCII type would convert line endings.
							case "TYPE":
							case "NOOP":
								Reply(stream, "200 OK");
								break;
							case "PWD":
								Reply(stream, "257 \"/\"");
								break;
							// Any path is accepted and nothing changes, where a standard server
							// answers 550 for a missing directory; names are always looked up from
							// the root.
							case "CWD":
								Reply(stream, "250 OK");
								break;
							case "PASV":
							case "EPSV":
								if (passive != null)
									passive.Stop();
								IPAddress local = ((IPEndPoint)socket.LocalEndPoint).Address;
								passive = new TcpListener(local, 0);
								passive.Start();
								int port = ((IPEndPoint)passive.LocalEndpoint).Port;
								if (command == "EPSV")
									Reply(stream, "229 Entering Extended Passive Mode (|||" + port + "|)");
								else if (local.AddressFamily == AddressFamily.InterNetwork)
									Reply(stream, "227 Entering Passive Mode (" + local.ToString().Replace('.', ',') + "," + (port >> 8) + "," + (port & 255) + ")");
								else
									Reply(stream, "522 Use EPSV");
								break;
							case "SIZE":
								byte[] sized = find(argument.TrimStart('/'));
								Reply(stream, sized != null ? "213 " + sized.Length : "550 No such file");
								break;
							case "RETR":
								byte[] data = find(argument.TrimStart('/'));
								if (data == null)
								{
									Reply(stream, "550 No such file");
									break;
								}
								if (passive == null)
								{
									Reply(stream, "425 Use PASV first");
									break;
								}
								Reply(stream, "150 Opening BINARY mode data connection (" + data.Length + " bytes)");
								Task<Socket> accepting = passive.AcceptSocketAsync();
								if (!accepting.Wait(DataTimeout))
								{
									Reply(stream, "425 No data connection");
									break;
								}
								using (Socket transfer = accepting.Result)
								{
									transfer.Send(data);
									transfer.Shutdown(SocketShutdown.Both);
								}
								passive.Stop();
								passive = null;
								Reply(stream, "226 Transfer complete");
								break;
							case "QUIT":
								Reply(stream, "221 Bye");
								return;
							default:
								Reply(stream, "502 Not implemented");
								break;
						}
					}
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException || e is AggregateException)
			{
			}
			finally
			{
				if (passive != null)
					passive.Stop();
				socket.Close();
				lock (gate)
					open.Remove(socket);
			}
		}

		static void Reply(Stream stream, string line)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
