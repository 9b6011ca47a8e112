// Stand-in for the lens controller hardware: plays one controller with one lens on
// 127.0.0.1:30313 for any number of clients at once, all over one lens state. Commands end with a
// carriage return or a line feed; every reply ends with "\n\r".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GardasoftDevice
{
	public class LensControllerDevice
	{
		public const int Port = 30313;
		private const string Ok = "OK";
		private const string Error = "ERR";

		private readonly object _lock = new object();
		private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, Port);
		private Dictionary<string, string> _settings = Defaults();
		private Dictionary<string, string> _saved = Defaults();
		private int _openConnections;

		public LensControllerDevice(string serialNumber)
		{
			SerialNumber = serialNumber;
			Eeprom = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
		}

		public string SerialNumber { get; set; }
		public string Model { get; set; } = "EL-16-40-TC";
		public string FirmwareVersion { get; set; } = "Lens controller stand-in V1.0";
		public bool LensConnected { get; set; } = true;
		public float Temperature { get; set; } = 31.5f;
		public float AnalogInputVoltage { get; set; } = 2.5f;
		public byte[] Eeprom { get; }
		/// <summary>
		/// Clients connected now.
		/// </summary>
		public int OpenConnections => Volatile.Read(ref _openConnections);

		/// <summary>
		/// What a power cycle does: the configuration saved by AW comes back.
		/// </summary>
		public void Restart()
		{
			lock (_lock)
			{
				_settings = new Dictionary<string, string>(_saved);
			}
		}

		/// <summary>
		/// The configuration after CL, and before anything is saved.
		/// </summary>
		private static Dictionary<string, string> Defaults()
		{
			return new Dictionary<string, string>
			{
				["MD"] = "0", ["AF"] = "0", ["IF"] = "0", ["FL"] = "0", ["LP"] = "0", ["MN"] = "-2", ["MX"] = "3",
				["CN"] = "0", ["CX"] = "250", ["PD"] = "1000", ["SC"] = "0", ["PS"] = "0", ["AP"] = "0"
			};
		}

		public void Start()
		{
			_listener.Start();
			Task.Run(async () =>
			{
				while (true)
				{
					TcpClient client = await _listener.AcceptTcpClientAsync();
					_ = Task.Run(() => Serve(client));
				}
			});
		}

		public void Stop()
		{
			_listener.Stop();
		}

		private void Serve(TcpClient client)
		{
			Interlocked.Increment(ref _openConnections);
			try
			{
				using (client)
				{
					NetworkStream stream = client.GetStream();
					byte[] buffer = new byte[1024];
					string pending = "";
					int count;
					while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						pending += Encoding.ASCII.GetString(buffer, 0, count);
						int end;
						while ((end = pending.IndexOfAny(new[] { '\r', '\n' })) >= 0)
						{
							string command = pending.Substring(0, end).Trim();
							pending = pending.Substring(end + 1);
							if (command.Length > 0)
							{
								byte[] reply = Encoding.ASCII.GetBytes(Answer(command) + "\n\r");
								stream.Write(reply, 0, reply.Length);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// The client went away.
			}
			finally
			{
				Interlocked.Decrement(ref _openConnections);
			}
		}

		/// <summary>
		/// The reply to one command, without its line end.
		/// </summary>
		public string Answer(string command)
		{
			lock (_lock)
			{
				try
				{
					return Apply(command, command.Split(','));
				}
				catch (Exception)
				{
					return Error;
				}
			}
		}

		private string Apply(string command, string[] fields)
		{
			switch (fields[0])
			{
				case "VR":
					return FirmwareVersion;
				case "ST":
					return Status();
				case "AW":
					_saved = new Dictionary<string, string>(_settings);
					return Ok;
				case "CL":
					_settings = Defaults();
					return Ok;
				case "RS1":
					return Set("MD", "0", "LP", fields[1]);
				case "RU1":
					return Set("MD", "1", "AF", fields[1], "IF", fields[2]);
				case "RE1":
					return Set("FL", fields[1]);
				case "RM1":
					return Set("MN", fields[1], "MX", fields[2], "CN", fields[3], "CX", fields[4]);
				case "RN1":
					return Set("MD", fields[1], "PD", fields[2], "SC", fields.Length > 3 ? fields[3] : "0");
				case "RX1" when fields[1] == "0":
					return Set("PS", fields[2]);
				case "RX1" when fields[1] == "1":
					return Set("S" + int.Parse(fields[2]), fields[3] + "/" + fields[4]);
				case "RA1" when fields[1] == "0":
					return Set("MD", "2");
				case "RA1" when fields[1] == "1":
					return Set("AP", fields[2]);
				case "RA1" when fields[1] == "2":
					// Index, focal power, voltage: kept as voltage/focal power.
					return Set("P" + int.Parse(fields[2]), fields[4] + "/" + fields[3]);
				case "DT26" when fields[1] == "52":
					return string.Join(",", new ArraySegment<byte>(Eeprom, int.Parse(fields[2]), int.Parse(fields[3])));
				case "DT26" when fields[1] == "54":
					Eeprom[int.Parse(fields[2])] = byte.Parse(fields[3]);
					return Ok;
			}

			return command.StartsWith("RL\"CH1_") && command.EndsWith("\"") ? "VL" + Read(command.Substring(7, command.Length - 8)) : Error;
		}

		/// <summary>
		/// Takes pairs of setting and value, each value a number or numbers parted by '/'.
		/// </summary>
		private string Set(params string[] settings)
		{
			if (settings.Where((value, i) => i % 2 == 1).SelectMany(value => value.Split('/')).Any(value => !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
			{
				return Error;
			}

			for (int i = 0; i < settings.Length; i += 2)
			{
				_settings[settings[i]] = settings[i + 1];
			}

			return Ok;
		}

		private string Read(string variable)
		{
			switch (variable)
			{
				case "LNSER": return "\"" + SerialNumber + "\"";
				case "LNMDL": return "\"" + Model + "\"";
				case "LNCON": return LensConnected ? "1" : "0";
				case "LNOUT": return _settings["LP"];
				case "LNMIN": return _settings["MN"];
				case "LNMAX": return _settings["MX"];
				case "LNTMP": return Temperature.ToString(CultureInfo.InvariantCulture);
				case "MADV": return AnalogInputVoltage.ToString(CultureInfo.InvariantCulture);
				default: throw new FormatException(variable);
			}
		}

		/// <summary>
		/// The configuration, one line a group, lines parted by "\n\r".
		/// </summary>
		private string Status()
		{
			string Fields(params string[] names) => string.Join(",", names.Select(name => name + _settings[name]));
			string Points(string count, string prefix) => _settings[count] + string.Concat(Enumerable.Range(0, int.Parse(_settings[count]))
				.Select(i => "," + prefix + i + ":" + (_settings.TryGetValue(prefix + i, out string value) ? value : "0/0")));
			return string.Join("\n\r", Fields("MD", "AF", "IF", "FL"), Fields("LP", "MN", "MX", "CN", "CX"), Fields("PD", "SC"),
				"PS" + Points("PS", "S"), "AP" + Points("AP", "P"));
		}
	}
}
