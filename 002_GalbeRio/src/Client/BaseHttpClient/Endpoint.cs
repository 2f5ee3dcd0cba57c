namespace GalbeRio.Client.BaseHttpClient
{
    /// <summary>
    /// One operation: its path relative to the API base (with {n} slots the caller fills), its id
    /// and the call shape.
    /// </summary>
    public class Endpoint
    {
        public Endpoint(string url, EndpointId endpointId, EndpointMethod endpointMethod)
        {
            URL = url;
            EndpointId = endpointId;
            EndpointMethod = endpointMethod;
        }

        public string URL { get; set; }
        public EndpointId EndpointId { get; }
        public EndpointMethod EndpointMethod { get; }
    }
}
