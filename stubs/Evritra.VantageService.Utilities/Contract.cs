// Stand-in for the host's library: the request the host routes to an add-in and the response it gets back.
namespace Evritra.VantageService.Utilities.Contract
{
    public class Request
    {
        public string Contract { get; set; }
        public string Command { get; set; }
        public string Payload { get; set; }
    }

    public enum ResponseType
    {
        Response
    }

    public class Response
    {
        public ResponseType Type { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorDesc { get; set; }
        public string Payload { get; set; }
    }
}
