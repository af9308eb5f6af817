// Stand-in for the host's library: the contract that the host finds its add-ins by.
using System;
using Evritra.VantageService.Utilities.Contract;

namespace Evritra.Vantage.Addin
{
    public interface IAddin
    {
        string Name { get; }

        Response HandleRequest(Request req, Action<Response> progressCallback);
    }
}
