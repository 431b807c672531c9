using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Game.Tests
{
    /// <summary>
    /// The game server stand-in the tests talk to: the one GAME_SERVER_OVERRIDE names (.ci/run starts it and sets it),
    /// else node stubs/server/server.js started here on a free local port and stopped when the test process ends.
    /// </summary>
    public static class GameServer
    {
        static string s_address;
        static Process s_process;

        public static string Address
        {
            get
            {
                if (s_address != null) return s_address;
                string env = Environment.GetEnvironmentVariable("GAME_SERVER_OVERRIDE");
                if (string.IsNullOrEmpty(env)) env = Start();
                s_address = env.TrimEnd('/');
                return s_address;
            }
        }

        /// <summary>Makes sure the server is there, so the game's requests reach it.</summary>
        public static void Ensure()
        {
            if (Address == null) throw new InvalidOperationException("no game server stand-in");
        }

        static string Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The server stops when this process's end of its input closes, however the test process ends.
            var psi = new ProcessStartInfo("node")
            {
                WorkingDirectory = Path.GetDirectoryName(GameHost.AssetsDir),
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            psi.ArgumentList.Add("-e");
            psi.ArgumentList.Add("process.stdin.on('end', () => process.exit(0)); process.stdin.resume(); require('./stubs/server/server.js');");
            psi.Environment["PORT"] = port.ToString();
            s_process = Process.Start(psi);
            string line = s_process.StandardOutput.ReadLine();
            if (line == null || !line.Contains("listening"))
                throw new InvalidOperationException("the game server stand-in did not start (npm ci at the repo root?): " + line);
            s_process.StandardOutput.ReadToEndAsync();   // its request log, not shown

            string address = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("GAME_SERVER_OVERRIDE", address);
            return address;
        }
    }
}
