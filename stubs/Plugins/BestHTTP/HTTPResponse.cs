// Plug-in replacement for BestHTTP: the answer to a request (status, body, headers).
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        readonly Dictionary<string, List<string>> m_headers;
        string m_text;

        internal HTTPResponse(int statusCode, byte[] data, Dictionary<string, List<string>> headers)
        {
            StatusCode = statusCode;
            Data = data;
            m_headers = headers;
        }

        public int StatusCode { get; private set; }
        public byte[] Data { get; private set; }

        public string DataAsText
        {
            get
            {
                if (m_text == null && Data != null) m_text = Encoding.UTF8.GetString(Data);
                return m_text;
            }
        }

        /// <summary>The first value of the named header (any case), or null.</summary>
        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            if (m_headers != null && m_headers.TryGetValue(name, out values) && values.Count > 0) return values[0];
            return null;
        }
    }
}
