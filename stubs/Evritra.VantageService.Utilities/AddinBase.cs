// Stand-in for the host's library: the base class that add-ins derive from.
using System;
using Evritra.Vantage.Addin;
using Evritra.VantageService.Utilities.Contract;

namespace Evritra.VantageService.Utilities.Addin
{
    public abstract class AddinBase : IAddin
    {
        public abstract string Name { get; }

        public abstract Response HandleRequest(Request req, Action<Response> progressCallback);
    }
}
