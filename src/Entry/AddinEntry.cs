/*
 * Registers the add-in with the host and routes each incoming Request to a command handler chosen
 * by its contract name and command name.
 */
using Evritra.Vantage.Addin;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using ThinkAPSAddin.ContractHandlers;
using System;
using System.ComponentModel.Composition;
using ThinkAPSAddin.PayloadTypes;
using System.Collections.Generic;

namespace ThinkAPSAddin.Entry
{
    /// <summary>
    /// The MEF Export lets the host discover this class as an IAddin.
    /// </summary>
    [Export(typeof(IAddin))]
    public class AddinEntry : AddinBase
    {
        public override string Name
        {
            get
            {
                return "ThinkAPSAddin";
            }
        }        

        public override Response HandleRequest(Request req, Action<Response> progressCallback)
        {
            return RequestDispatcher.HandleRequest(req, progressCallback);
        }   
    }

    public static class RequestDispatcher
    {
        /// <summary>
        /// A two-level lookup: contract name first, then command name, both matched
        /// case-sensitively by the default string comparer. One contract is registered, with four
        /// commands.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap = new Dictionary<string, Dictionary<string, CommandHandler>>
        {
            { APSContractConstants.Get.ContractName, new Dictionary<string, CommandHandler> {
                { APSContractConstants.Get.CommandName_GetCapability, CommonCommand.GetCapabilityCommand },
                { APSContractConstants.Get.CommandName_GetSetting, APSGetCommand.GetCommand },
                { APSContractConstants.Get.CommandName_SetSetting, APSSetCommand.SetCommand },
                { APSContractConstants.Get.CommandName_SetSnoozeCommand, APSSetCommand.InvokeSnoozeCommand }
                } 
            },
        };

        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            try 
            {  
                // An unknown contract or command gives a 404 Response that names both, e.g.
                // "SystemManagement.APS-Foo is not supported".
                if (ContractHandlerMap.ContainsKey(req.Contract)
                    && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                    {
                        return ContractHandlerMap[req.Contract][req.Command](req.Payload, progressCallback);
                    }

                return new Response { Type = ResponseType.Response, ErrorCode = 404, ErrorDesc = $"{req.Contract}-{req.Command} is not supported" };
            }
            catch (Exception ex)
            {
                // Exceptions that escape the lookup or a handler, such as a null Contract or
                // Command key that Dictionary rejects, are returned with the exception's HResult
                // as the error code.
                return new Response { ErrorCode = ex.HResult, ErrorDesc = ex.Message };
            }
        }
                

        /// <summary>
        /// Every handler receives the raw payload string and an optional progress callback, and
        /// returns one final Response.
        /// </summary>
        public delegate Response CommandHandler(string payload, Action<Response> progressCallback = null);
    }    
}
