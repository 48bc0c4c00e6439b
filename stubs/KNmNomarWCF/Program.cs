// Stand-in for the Kactus application server: hosts KNmNomarWCF on net.tcp://localhost:{port}/KNmNomarWCF
// (port from the command line, 8731 when none) until Enter or a kill.
using System;
using System.ServiceModel;
using System.Threading;

namespace KNmNomarWCF
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string puerto = args.Length > 0 ? args[0] : "8731";
            ServiceHost host = KNmNomarWCF.Hospedar(puerto);
            Console.WriteLine("KNmNomarWCF escuchando en net.tcp://localhost:" + puerto + "/KNmNomarWCF; Enter para terminar");
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }
    }
}
