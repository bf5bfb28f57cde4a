// A plain stand-in for the host program, which can't be had: its helper functions, session
// archives (.saz, a zip of each session's request, response and flags) and host lists, with only
// the members the extension calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Fiddler
{
    /// <summary>
    /// Supplies string trimming and case-insensitive compares, HTTP body decoding, file dialogs,
    /// session archives, registry reads and writes, link opening and host-list matching. An archive
    /// is a zip holding, per session, a raw/NNN_c.txt request and an optional _s.txt response (each
    /// holding headers, a blank line, then the body), plus an _m.xml of times and flags. Reading
    /// picks every _c.txt in name order, pairs the other two entries by the same prefix, and splits
    /// each entry at its first empty line through ReadHeaderBlock. Archive errors are caught and
    /// give false or null, and they are shown to the user only when bVerboseDialogs is set.
    /// </summary>
    public static class Utilities
    {
        /// <summary>Answers the open and save dialogs in place of the user when set.</summary>
        public static Func<FileDialog, string> AnswerFileDialog;

        /// <summary>The text before the first delimiter, or all of it when there is none.</summary>
        public static string TrimAfter(string sIn, string sDelim)
        {
            if (null == sIn) return string.Empty;
            int iAt = sIn.IndexOf(sDelim, StringComparison.Ordinal);
            return (iAt < 0) ? sIn : sIn.Substring(0, iAt);
        }

        public static string TrimAfter(string sIn, char chDelim)
        {
            return TrimAfter(sIn, chDelim.ToString());
        }

        /// <summary>The text after the first delimiter, or all of it when there is none.</summary>
        public static string TrimBefore(string sIn, string sDelim)
        {
            if (null == sIn) return string.Empty;
            int iAt = sIn.IndexOf(sDelim, StringComparison.Ordinal);
            return (iAt < 0) ? sIn : sIn.Substring(iAt + sDelim.Length);
        }

        public static string TrimBefore(string sIn, char chDelim)
        {
            return TrimBefore(sIn, chDelim.ToString());
        }

        public static byte[] Dupe(byte[] arrIn)
        {
            return (null == arrIn) ? new byte[0] : (byte[])arrIn.Clone();
        }

        public static bool OICStartsWith(this string sIn, string sPrefix)
        {
            return sIn.StartsWith(sPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool OICEquals(this string sIn, string sOther)
        {
            return string.Equals(sIn, sOther, StringComparison.OrdinalIgnoreCase);
        }

        public static bool OICContains(this string sIn, string sPart)
        {
            return sIn.IndexOf(sPart, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Removes chunked transfer-encoding, then gzip or deflate content-encoding.</summary>
        public static void utilDecodeHTTPBody(HTTPHeaders oHeaders, ref byte[] arrBody)
        {
            if (oHeaders.ExistsAndContains("Transfer-Encoding", "chunked"))
                arrBody = ReadChunked(new MemoryStream(arrBody), null);
            bool bGzip = oHeaders.ExistsAndContains("Content-Encoding", "gzip");
            if (!bGzip && !oHeaders.ExistsAndContains("Content-Encoding", "deflate")) return;
            // A deflate body may carry the two-byte zlib header, which DeflateStream does not read.
            int iSkip = (!bGzip && (arrBody.Length > 2) && (0x78 == arrBody[0])) ? 2 : 0;
            Stream oIn = new MemoryStream(arrBody, iSkip, arrBody.Length - iSkip);
            oIn = bGzip ? (Stream)new GZipStream(oIn, CompressionMode.Decompress) : new DeflateStream(oIn, CompressionMode.Decompress);
            MemoryStream msOut = new MemoryStream();
            oIn.CopyTo(msOut);
            arrBody = msOut.ToArray();
        }

        /// <summary>Reads one line ending in LF, without the line end.</summary>
        internal static string ReadLine(Stream oStream)
        {
            List<byte> listLine = new List<byte>();
            int iByte;
            while ((iByte = oStream.ReadByte()) >= 0 && ('\n' != iByte)) listLine.Add((byte)iByte);
            if ((iByte < 0) && (0 == listLine.Count)) return null;
            return Encoding.UTF8.GetString(listLine.ToArray()).TrimEnd('\r');
        }

        /// <summary>Reads header lines up to the blank line, each ending in CRLF.</summary>
        internal static string ReadHeaderBlock(Stream oStream)
        {
            StringBuilder sbHead = new StringBuilder();
            string sLine;
            while (!string.IsNullOrEmpty(sLine = ReadLine(oStream))) sbHead.Append(sLine).Append("\r\n");
            return sbHead.ToString();
        }

        /// <summary>Reads a chunked body and returns it decoded; copies the raw bytes to msRaw.</summary>
        internal static byte[] ReadChunked(Stream oStream, Stream msRaw)
        {
            MemoryStream msOut = new MemoryStream();
            Action<string> fnRaw = s => { if (null != msRaw) { byte[] b = Encoding.UTF8.GetBytes(s + "\r\n"); msRaw.Write(b, 0, b.Length); } };
            string sLine;
            while (null != (sLine = ReadLine(oStream)))
            {
                fnRaw(sLine);
                int iSize = Convert.ToInt32(TrimAfter(sLine, ';').Trim(), 16);
                if (0 == iSize)
                {
                    while (!string.IsNullOrEmpty(sLine = ReadLine(oStream))) fnRaw(sLine);
                    fnRaw(string.Empty);
                    break;
                }
                byte[] arrChunk = new byte[iSize];
                int iRead = 0, iGot;
                while ((iRead < iSize) && (0 < (iGot = oStream.Read(arrChunk, iRead, iSize - iRead)))) iRead += iGot;
                msOut.Write(arrChunk, 0, iRead);
                if (null != msRaw) msRaw.Write(arrChunk, 0, iRead);
                fnRaw(ReadLine(oStream));
            }
            return msOut.ToArray();
        }

        public static string ObtainOpenFilename(string sDialogTitle, string sFilter, string sInitialDirectory)
        {
            return ObtainFilename(new OpenFileDialog(), sDialogTitle, sFilter, sInitialDirectory);
        }

        public static string ObtainSaveFilename(string sDialogTitle, string sFilter)
        {
            return ObtainFilename(new SaveFileDialog(), sDialogTitle, sFilter, null);
        }

        public static string ObtainSaveFilename(string sDialogTitle, string sFilter, string sInitialDirectory)
        {
            return ObtainFilename(new SaveFileDialog(), sDialogTitle, sFilter, sInitialDirectory);
        }

        /// <summary>Shows the dialog; null when cancelled.</summary>
        private static string ObtainFilename(FileDialog dlg, string sDialogTitle, string sFilter, string sInitialDirectory)
        {
            using (dlg)
            {
                dlg.Title = sDialogTitle;
                dlg.Filter = sFilter;
                if (!string.IsNullOrEmpty(sInitialDirectory) && Directory.Exists(sInitialDirectory))
                    dlg.InitialDirectory = sInitialDirectory;
                if (null != AnswerFileDialog) return AnswerFileDialog(dlg);
                return (DialogResult.OK == dlg.ShowDialog()) ? dlg.FileName : null;
            }
        }

        /// <summary>Writes each session's request, response and flags into a zip file.</summary>
        public static bool WriteSessionArchive(string sFilename, Session[] arrSessions, string sPassword, bool bVerboseDialogs)
        {
            // sPassword is never read, so this stub always writes the archive unprotected, unlike
            // Fiddler, which encrypts a saved archive with the password it is given.
            try
            {
                // File.Create replaces a file that is already there.
                using (ZipArchive oZip = new ZipArchive(File.Create(sFilename), ZipArchiveMode.Create))
                {
                    for (int i = 0; i < arrSessions.Length; i++)
                    {
                        Session oS = arrSessions[i];
                        string sName = "raw/" + (i + 1).ToString("000");
                        WriteEntry(oZip, sName + "_c.txt", oS.oRequest.headers.ToString(), oS.requestBodyBytes);
                        if (null != oS.oResponse.headers)
                            WriteEntry(oZip, sName + "_s.txt", oS.oResponse.headers.ToString(), oS.responseBodyBytes);
                        XElement xFlags = new XElement("Session",
                            new XAttribute("ClientBeginRequest", oS.ClientBeginRequest.ToString("o")),
                            new XAttribute("ClientDoneResponse", oS.ClientDoneResponse.ToString("o")),
                            oS.oFlags.Keys.Cast<string>().Select(k => new XElement("SessionFlag", new XAttribute("N", k), new XAttribute("V", oS.oFlags[k]))));
                        WriteEntry(oZip, sName + "_m.xml", xFlags.ToString(), new byte[0]);
                    }
                }
                return true;
            }
            catch (Exception eX)
            {
                if (bVerboseDialogs) FiddlerApplication.ReportException(eX, "Save failed");
                return false;
            }
        }

        private static void WriteEntry(ZipArchive oZip, string sName, string sHead, byte[] arrBody)
        {
            using (Stream oOut = oZip.CreateEntry(sName).Open())
            {
                byte[] arrHead = Encoding.UTF8.GetBytes(sHead);
                oOut.Write(arrHead, 0, arrHead.Length);
                oOut.Write(arrBody, 0, arrBody.Length);
            }
        }

        /// <summary>Reads the sessions a zip written by WriteSessionArchive holds.</summary>
        public static Session[] ReadSessionArchive(string sFilename, bool bVerboseDialogs, string sContext)
        {
            try
            {
                List<Session> listSessions = new List<Session>();
                using (ZipArchive oZip = ZipFile.OpenRead(sFilename))
                {
                    foreach (ZipArchiveEntry oEntry in oZip.Entries.Where(e => e.FullName.EndsWith("_c.txt")).OrderBy(e => e.FullName))
                    {
                        string sName = oEntry.FullName.Substring(0, oEntry.FullName.Length - 6);
                        byte[] arrBody;
                        string sHead = ReadEntry(oEntry, out arrBody);
                        Session oS = new Session(new HTTPRequestHeaders(sHead), arrBody);
                        ZipArchiveEntry oResponse = oZip.GetEntry(sName + "_s.txt");
                        if (null != oResponse)
                        {
                            oS.oResponse.headers = new HTTPResponseHeaders(ReadEntry(oResponse, out arrBody));
                            oS.responseBodyBytes = arrBody;
                        }
                        ZipArchiveEntry oMeta = oZip.GetEntry(sName + "_m.xml");
                        if (null != oMeta)
                        {
                            XElement xMeta;
                            using (Stream oIn = oMeta.Open()) xMeta = XElement.Load(oIn);
                            // The times are optional.
                            string sBegin = (string)xMeta.Attribute("ClientBeginRequest"), sDone = (string)xMeta.Attribute("ClientDoneResponse");
                            if (null != sBegin) oS.ClientBeginRequest = DateTime.Parse(sBegin, null, System.Globalization.DateTimeStyles.RoundtripKind);
                            if (null != sDone) oS.ClientDoneResponse = DateTime.Parse(sDone, null, System.Globalization.DateTimeStyles.RoundtripKind);
                            foreach (XElement xFlag in xMeta.Elements("SessionFlag")) oS[(string)xFlag.Attribute("N")] = (string)xFlag.Attribute("V");
                        }
                        listSessions.Add(oS);
                    }
                }
                return listSessions.ToArray();
            }
            catch (Exception eX)
            {
                if (bVerboseDialogs) FiddlerApplication.ReportException(eX, sContext, "The archive could not be read.");
                return null;
            }
        }

        /// <summary>Splits an entry at the blank line after its headers.</summary>
        private static string ReadEntry(ZipArchiveEntry oEntry, out byte[] arrBody)
        {
            MemoryStream msEntry = new MemoryStream();
            using (Stream oIn = oEntry.Open()) oIn.CopyTo(msEntry);
            Stream oStream = new MemoryStream(msEntry.ToArray());
            string sHead = ReadHeaderBlock(oStream);
            MemoryStream msBody = new MemoryStream();
            oStream.CopyTo(msBody);
            arrBody = msBody.ToArray();
            return sHead;
        }

        public static bool GetRegistryBool(RegistryKey oKey, string sName, bool bDefault)
        {
            bool bValue;
            object oValue = (null == oKey) ? null : oKey.GetValue(sName);
            return (null != oValue) && bool.TryParse(oValue.ToString(), out bValue) ? bValue : bDefault;
        }

        public static void SetRegistryString(RegistryKey oKey, string sName, string sValue)
        {
            if (null != oKey) oKey.SetValue(sName, sValue);
        }

        /// <summary>Mono's text box has no cue banner: a plain stand-in that shows nothing.</summary>
        public static void SetCueText(TextBox oTextBox, string sText)
        {
        }

        /// <summary>Opens the address with the system's URL handler, or says it in the status bar.</summary>
        public static bool LaunchHyperlink(string sUrl)
        {
            string sOpener = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator)
                .Select(d => Path.Combine(d, "xdg-open")).FirstOrDefault(File.Exists);
            if (null != sOpener)
            {
                Process.Start(sOpener, "\"" + sUrl + "\"");
                return true;
            }
            FiddlerApplication.UI.SetStatusText(sUrl);
            return false;
        }
    }

    /// <summary>Host names separated by ';', ',' or white space; "*.example.com" matches the
    /// subdomains of example.com.</summary>
    public class HostList
    {
        private readonly List<string> listHosts = new List<string>();

        public HostList(string sList)
        {
            listHosts.AddRange((sList ?? string.Empty).ToLowerInvariant().Split(new char[] { ';', ',', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>Whether the host, with or without its port, is in the list.</summary>
        public bool ContainsHost(string sHost)
        {
            sHost = (sHost ?? string.Empty).ToLowerInvariant();
            string sName = Utilities.TrimAfter(sHost, ':');
            return listHosts.Exists(h => h.StartsWith("*.")
                ? sName.EndsWith(h.Substring(1)) || sHost.EndsWith(h.Substring(1))
                : (h == sHost) || (h == sName));
        }

        public override string ToString()
        {
            return string.Join("; ", listHosts);
        }
    }
}
