// Stand-in for the host service: composes a MEF catalog over its own folder, takes the one IAddin
// export, sends it one request built from the arguments (contract, command, optional payload) and
// prints the response as one line of JSON.
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using Evritra.Vantage.Addin;
using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json;

namespace AddinHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: AddinHost.exe CONTRACT COMMAND [PAYLOAD]");
                return 2;
            }

            // A service runs in its own folder, whatever folder it was started from.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Directory.SetCurrentDirectory(folder);
            using (var container = new CompositionContainer(new DirectoryCatalog(folder)))
            {
                IAddin addin = container.GetExportedValue<IAddin>();
                var request = new Request { Contract = args[0], Command = args[1], Payload = args.Length > 2 ? args[2] : null };
                Console.WriteLine(JsonConvert.SerializeObject(addin.HandleRequest(request, null)));
            }

            return 0;
        }
    }
}
