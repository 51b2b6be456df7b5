using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace KNmCtartBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server under mono on a free port of this machine.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private static readonly string Exe = Path.GetFullPath(Path.Combine(
            AppContext.BaseDirectory, "../../../../../stubs/AppServer/bin/Debug/net48/AppServer.exe"));
        /// <summary>
        /// Holds output from every process started, across restarts; it is locked because output
        /// events arrive on another thread.
        /// </summary>
        private readonly List<string> lineas = new List<string>();
        private Process proceso;

        public StandIn()
        {
            TcpListener tLibre = new TcpListener(IPAddress.Loopback, 0);
            tLibre.Start();
            this.Puerto = ((IPEndPoint)tLibre.LocalEndpoint).Port.ToString();
            tLibre.Stop();
            this.Iniciar();
        }

        public string Puerto { get; }

        public void Iniciar()
        {
            this.proceso = new Process();
            this.proceso.StartInfo = new ProcessStartInfo("mono", "\"" + Exe + "\" " + this.Puerto)
            {
                RedirectStandardOutput = true
            };
            this.proceso.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null)
                {
                    lock (this.lineas)
                    {
                        this.lineas.Add(e.Data);
                    }
                }
            };
            // Counting the lines first lets a restart wait for a new line rather than one printed
            // by the old process.
            int tAntes = this.Lineas().Length;
            this.proceso.Start();
            this.proceso.BeginOutputReadLine();
            Assert.True(this.Espera(() => this.Lineas().Length > tAntes), "the stand-in did not start");
        }

        public void Reiniciar()
        {
            // Waiting for exit lets the old process free the port before the new one binds it.
            this.proceso.Kill();
            this.proceso.WaitForExit();
            this.Iniciar();
        }

        public string[] Lineas()
        {
            lock (this.lineas)
            {
                return this.lineas.ToArray();
            }
        }

        public bool Espera(Func<bool> pCondicion)
        {
            return SpinWait.SpinUntil(pCondicion, 30000);
        }

        /// <summary>
        /// What a COM client does first: a new KNmCtart, Set_Appserver and ProgramLogin.
        /// </summary>
        public KNmCtart Conectar(string pUsuario)
        {
            KNmCtart tServidor = new KNmCtart();
            tServidor.Set_Appserver("localhost", this.Puerto);
            object tDatos;
            string tTexto;
            Assert.Equal(0, tServidor.ProgramLogin(new object[] { pUsuario, "clave" }, out tDatos,
                out tTexto));
            return tServidor;
        }

        public void Dispose()
        {
            this.proceso.Kill();
            this.proceso.WaitForExit();
        }
    }
}
