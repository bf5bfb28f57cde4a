// A plain stand-in for the host program, which can't be had: one HTTP exchange (Session) and
// its request and response headers, with only what the extension calls and what the stand-in's
// own HTTP sending, archives and session list need.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace Fiddler
{
    public class HTTPHeaderItem
    {
        public string Name;
        public string Value;
    }

    /// <summary>Header lines in their order; names compare case-insensitively.</summary>
    public abstract class HTTPHeaders
    {
        public string HTTPVersion = "HTTP/1.1";
        protected List<HTTPHeaderItem> storage = new List<HTTPHeaderItem>();

        /// <summary>The first value of the named header, or an empty string.</summary>
        public string this[string sName]
        {
            get
            {
                HTTPHeaderItem oItem = storage.Find(h => h.Name.OICEquals(sName));
                return (null == oItem) ? string.Empty : oItem.Value;
            }
            set
            {
                int iAt = storage.FindIndex(h => h.Name.OICEquals(sName));
                Remove(sName);
                HTTPHeaderItem oItem = new HTTPHeaderItem { Name = sName, Value = value };
                if (iAt < 0) storage.Add(oItem); else storage.Insert(iAt, oItem);
            }
        }

        public void Add(string sName, string sValue)
        {
            storage.Add(new HTTPHeaderItem { Name = sName, Value = sValue });
        }

        public void Remove(string sName)
        {
            storage.RemoveAll(h => h.Name.OICEquals(sName));
        }

        public bool Exists(string sName)
        {
            return storage.Exists(h => h.Name.OICEquals(sName));
        }

        /// <summary>Whether a header of that name holds the value, case-insensitively.</summary>
        public bool ExistsAndContains(string sName, string sValue)
        {
            return storage.Exists(h => h.Name.OICEquals(sName) && h.Value.OICContains(sValue));
        }

        protected abstract string StartLine { get; }

        /// <summary>The start line and header lines, ending with the blank line.</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(StartLine + "\r\n");
            foreach (HTTPHeaderItem oItem in storage) sb.Append(oItem.Name + ": " + oItem.Value + "\r\n");
            return sb.Append("\r\n").ToString();
        }

        /// <summary>Reads header lines after the start line; returns the start line's words.</summary>
        protected string[] Parse(string sHeaders)
        {
            string[] arrLines = sHeaders.Replace("\r\n", "\n").Split('\n');
            for (int i = 1; i < arrLines.Length; i++)
            {
                if (arrLines[i].Contains(":"))
                    Add(Utilities.TrimAfter(arrLines[i], ':').Trim(), Utilities.TrimBefore(arrLines[i], ':').Trim());
            }
            return arrLines[0].Trim().Split(new char[] { ' ' }, 3);
        }

        protected void CopyTo(HTTPHeaders oTarget)
        {
            oTarget.HTTPVersion = HTTPVersion;
            foreach (HTTPHeaderItem oItem in storage) oTarget.Add(oItem.Name, oItem.Value);
        }
    }

    public class HTTPRequestHeaders : HTTPHeaders
    {
        public string HTTPMethod = "GET";
        public string RequestPath = "/";

        public HTTPRequestHeaders() { }

        /// <summary>Parses "METHOD path VERSION" and the header lines.</summary>
        public HTTPRequestHeaders(string sHeaders)
        {
            string[] arrStart = Parse(sHeaders);
            HTTPMethod = arrStart[0];
            if (arrStart.Length > 1) RequestPath = arrStart[1];
            if (arrStart.Length > 2) HTTPVersion = arrStart[2];
        }

        protected override string StartLine { get { return HTTPMethod + " " + RequestPath + " " + HTTPVersion; } }

        public HTTPRequestHeaders Clone()
        {
            HTTPRequestHeaders oClone = new HTTPRequestHeaders { HTTPMethod = HTTPMethod, RequestPath = RequestPath };
            CopyTo(oClone);
            return oClone;
        }
    }

    public class HTTPResponseHeaders : HTTPHeaders
    {
        public int HTTPResponseCode;
        public string HTTPResponseStatus = string.Empty;

        public HTTPResponseHeaders() { }

        /// <summary>Parses "VERSION code text" and the header lines.</summary>
        public HTTPResponseHeaders(string sHeaders)
        {
            string[] arrStart = Parse(sHeaders);
            HTTPVersion = arrStart[0];
            if (arrStart.Length > 1) int.TryParse(arrStart[1], out HTTPResponseCode);
            HTTPResponseStatus = string.Join(" ", arrStart, 1, arrStart.Length - 1);
        }

        protected override string StartLine { get { return HTTPVersion + " " + HTTPResponseStatus; } }

        public HTTPResponseHeaders Clone()
        {
            HTTPResponseHeaders oClone = new HTTPResponseHeaders { HTTPResponseCode = HTTPResponseCode, HTTPResponseStatus = HTTPResponseStatus };
            CopyTo(oClone);
            return oClone;
        }
    }

    public class ClientChatter
    {
        public HTTPRequestHeaders headers;
    }

    public class ServerChatter
    {
        public HTTPResponseHeaders headers;
    }

    /// <summary>
    /// This stub has only two states; the real host's SessionStates enum has more, such as Aborted.
    /// </summary>
    public enum SessionStates { Created, Done }

    public class Session
    {
        public StringDictionary oFlags = new StringDictionary();
        public ClientChatter oRequest = new ClientChatter();
        public ServerChatter oResponse = new ServerChatter();
        public byte[] requestBodyBytes = new byte[0];
        public byte[] responseBodyBytes = new byte[0];
        /// <summary>When the request began and when the response was in.</summary>
        public DateTime ClientBeginRequest, ClientDoneResponse;

        private EventHandler _OnCompleteTransaction;

        public Session(HTTPRequestHeaders oRequestHeaders, byte[] arrRequestBody)
        {
            oRequest.headers = oRequestHeaders;
            requestBodyBytes = arrRequestBody ?? new byte[0];
        }

        /// <summary>An independent copy: headers, bodies, flags and times.</summary>
        public Session(Session oSource)
        {
            oRequest.headers = (null == oSource.oRequest.headers) ? null : oSource.oRequest.headers.Clone();
            oResponse.headers = (null == oSource.oResponse.headers) ? null : oSource.oResponse.headers.Clone();
            requestBodyBytes = Utilities.Dupe(oSource.requestBodyBytes);
            responseBodyBytes = Utilities.Dupe(oSource.responseBodyBytes);
            foreach (string sKey in oSource.oFlags.Keys) oFlags[sKey] = oSource.oFlags[sKey];
            ClientBeginRequest = oSource.ClientBeginRequest;
            ClientDoneResponse = oSource.ClientDoneResponse;
        }

        /// <summary>A session flag; null when unset, and setting null removes it.</summary>
        public string this[string sFlag]
        {
            get { return oFlags[sFlag]; }
            set { if (null == value) oFlags.Remove(sFlag); else oFlags[sFlag] = value; }
        }

        public string RequestMethod { get { return oRequest.headers.HTTPMethod; } }

        /// <summary>The Host header: host name and, where given, port.</summary>
        public string host { get { return oRequest.headers["Host"]; } }

        public string hostname { get { return Utilities.TrimAfter(host, ':'); } }

        public string fullUrl
        {
            get
            {
                string sPath = oRequest.headers.RequestPath;
                return sPath.OICStartsWith("http://") ? sPath : "http://" + host + sPath;
            }
        }

        public int responseCode
        {
            get { return (null == oResponse.headers) ? 0 : oResponse.headers.HTTPResponseCode; }
            set { if (null != oResponse.headers) oResponse.headers.HTTPResponseCode = value; }
        }

        /// <summary>The decoded response body as text, in the charset the Content-Type names.</summary>
        public string GetResponseBodyAsString()
        {
            if (null == oResponse.headers) return string.Empty;
            byte[] arrBody = Utilities.Dupe(responseBodyBytes);
            Utilities.utilDecodeHTTPBody(oResponse.headers, ref arrBody);
            Encoding oEnc = Encoding.UTF8;
            string sCharset = Utilities.TrimBefore(oResponse.headers["Content-Type"], "charset=");
            if (sCharset != oResponse.headers["Content-Type"])
            {
                try { oEnc = Encoding.GetEncoding(sCharset.Trim(' ', '"', ';')); } catch (ArgumentException) { }
            }
            return oEnc.GetString(arrBody);
        }

        /// <summary>Created, then Done once the response is in.</summary>
        public SessionStates state;

        /// <summary>Raised once the response is in, to the handlers attached by then.</summary>
        public event EventHandler OnCompleteTransaction
        {
            add { lock (this) _OnCompleteTransaction += value; }
            remove { lock (this) _OnCompleteTransaction -= value; }
        }

        /// <summary>Sends the request and reads the response, for the proxy's SendRequest.</summary>
        internal void Execute()
        {
            ClientBeginRequest = DateTime.Now;
            FiddlerApplication.DoBeforeRequest(this);
            FiddlerApplication.UI.AddSession(this);
            try
            {
                string sHost = host;
                int iPort = 80;
                if (sHost.Contains(":")) int.TryParse(Utilities.TrimBefore(sHost, ':'), out iPort);
                using (TcpClient oClient = new TcpClient(hostname, iPort))
                {
                    oClient.ReceiveTimeout = oClient.SendTimeout = 60000;
                    Stream oStream = new BufferedStream(oClient.GetStream());
                    byte[] arrHead = Encoding.UTF8.GetBytes(oRequest.headers.ToString());
                    oStream.Write(arrHead, 0, arrHead.Length);
                    oStream.Write(requestBodyBytes, 0, requestBodyBytes.Length);
                    oStream.Flush();
                    ReadResponse(oStream);
                }
            }
            catch (Exception eX)
            {
                oResponse.headers = new HTTPResponseHeaders("HTTP/1.1 502 Fiddler - Connection Failed\r\nContent-Type: text/plain");
                responseBodyBytes = Encoding.UTF8.GetBytes("The connection to '" + host + "' failed: " + eX.Message);
            }
            ClientDoneResponse = DateTime.Now;
            FiddlerApplication.DoBeforeResponse(this);
            EventHandler oHandlers;
            lock (this)
            {
                state = SessionStates.Done;
                oHandlers = _OnCompleteTransaction;
                _OnCompleteTransaction = null;
            }
            RefreshUI();
            if (null != oHandlers) oHandlers(this, EventArgs.Empty);
        }

        private void ReadResponse(Stream oStream)
        {
            HTTPResponseHeaders oHeaders = new HTTPResponseHeaders(Utilities.ReadHeaderBlock(oStream));
            int iCode = oHeaders.HTTPResponseCode;
            MemoryStream msBody = new MemoryStream();
            if (RequestMethod.OICEquals("HEAD") || (iCode < 200) || (204 == iCode) || (304 == iCode)) { }
            else if (oHeaders.ExistsAndContains("Transfer-Encoding", "chunked"))
                Utilities.ReadChunked(oStream, msBody);
            else if (oHeaders.Exists("Content-Length"))
            {
                byte[] arrBuf = new byte[long.Parse(oHeaders["Content-Length"])];
                int iRead = 0, iGot;
                while ((iRead < arrBuf.Length) && (0 < (iGot = oStream.Read(arrBuf, iRead, arrBuf.Length - iRead)))) iRead += iGot;
                msBody.Write(arrBuf, 0, iRead);
            }
            else oStream.CopyTo(msBody);
            oResponse.headers = oHeaders;
            responseBodyBytes = msBody.ToArray();
        }

        /// <summary>Shows the session in the host's list as its flags say.</summary>
        public void RefreshUI()
        {
            if (null != FiddlerApplication.UI) FiddlerApplication.UI.UpdateSession(this);
        }

        /// <summary>A window showing the request and response, headers and body, and the flags.</summary>
        public void actInspectInNewWindow()
        {
            StringBuilder sb = new StringBuilder(oRequest.headers.ToString());
            sb.Append(Encoding.UTF8.GetString(requestBodyBytes)).Append("\r\n\r\n");
            if (null != oResponse.headers) sb.Append(oResponse.headers.ToString()).Append(GetResponseBodyAsString());
            sb.Append("\r\n\r\n");
            foreach (string sKey in oFlags.Keys) sb.Append(sKey + ": " + oFlags[sKey] + "\r\n");
            Form oForm = new Form { Text = "Session: " + fullUrl, Width = 700, Height = 500 };
            oForm.Controls.Add(new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                Dock = DockStyle.Fill, Text = sb.ToString(), Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9)
            });
            oForm.Show();
        }
    }
}
