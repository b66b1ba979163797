// Stand-in del servidor de aplicaciones Kactus: atiende el servicio IKNmApdepWCF con una base SQLite propia.
using System;
using System.IO;
using System.Threading;

namespace KNmApdepWCF
{
    /// <summary>
    /// Programa que levanta el stand-in: KNmApdepWCF.exe [puerto] [carpeta]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            string carpeta = args.Length > 1 ? args[1] : Directory.GetCurrentDirectory();
            ServidorKNmApdep.Iniciar(puerto, carpeta);
            Console.WriteLine("KNmApdepWCF escuchando en net.tcp://127.0.0.1:" + puerto + "/KNmApdepWCF, datos en " + carpeta);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
