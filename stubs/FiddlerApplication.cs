// A plain stand-in for the host program, which can't be had: its application object, extension
// interface, proxy (SendRequest), script engine, telemetry, settings and resource loader, with
// only the members the extension calls.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.Win32;

namespace Fiddler
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class RequiredVersionAttribute : Attribute
    {
        public RequiredVersionAttribute(string sVersion) { }
    }

    public interface IFiddlerExtension
    {
        void OnLoad();
        void OnBeforeUnload();
    }

    public delegate void SessionStateHandler(Session oSession);

    public static class FiddlerApplication
    {
        /// <summary>The registry key the host makes at start under the current user.</summary>
        public const string RegistryPath = "Software\\Microsoft\\Fiddler2";

        public static frmViewer UI;
        public static Proxy oProxy = new Proxy();
        public static FiddlerScript scriptRules;
        public static Telemetry oTelemetry = new Telemetry();

        /// <summary>Raised for each session the host sends, before its request goes out.</summary>
        public static event SessionStateHandler BeforeRequest;

        /// <summary>Raised for each session the host sends, once its response is in and before
        /// the session completes.</summary>
        public static event SessionStateHandler BeforeResponse;

        private static readonly List<IFiddlerExtension> listExtensions = new List<IFiddlerExtension>();

        /// <summary>Makes the main window, loads the extensions in SimpleFilter.dll, compiles the
        /// rules file given after --rules and opens each archive named on the command line.</summary>
        public static frmViewer Startup(string[] args)
        {
            Registry.CurrentUser.CreateSubKey(RegistryPath).Close();
            UI = new frmViewer();
            UI.FormClosing += (s, e) => listExtensions.ForEach(x => x.OnBeforeUnload());
            // Loaded by name from the host's folder, so a caller that already holds the assembly
            // shares it with the host.
            foreach (Type t in Assembly.Load("SimpleFilter").GetExportedTypes())
            {
                if (!t.IsClass || t.IsAbstract || !typeof(IFiddlerExtension).IsAssignableFrom(t)) continue;
                IFiddlerExtension oExtension = (IFiddlerExtension)Activator.CreateInstance(t);
                oExtension.OnLoad();
                listExtensions.Add(oExtension);
            }
            for (int i = 0; i < args.Length; i++)
            {
                if (("--rules" == args[i]) && (i + 1 < args.Length))
                {
                    scriptRules = FiddlerScript.Compile(args[++i]);
                    continue;
                }
                Session[] arrSessions = Utilities.ReadSessionArchive(args[i], true, "Open archive");
                if (null != arrSessions) foreach (Session oS in arrSessions) UI.AddSession(oS);
            }
            return UI;
        }

        internal static void DoBeforeRequest(Session oS)
        {
            SessionStateHandler oHandler = BeforeRequest;
            if (null != oHandler) oHandler(oS);
        }

        internal static void DoBeforeResponse(Session oS)
        {
            SessionStateHandler oHandler = BeforeResponse;
            if (null != oHandler) oHandler(oS);
        }

        public static void ReportException(Exception eX, string sTitle)
        {
            ReportException(eX, sTitle, "An error occurred.");
        }

        public static void ReportException(Exception eX, string sTitle, string sMessage)
        {
            MessageBox.Show(sMessage + "\n\n" + eX, sTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    public class Proxy
    {
        /// <summary>Sends the request on a worker thread and returns its session at once. The
        /// session carries the flags given and joins the host's session list.</summary>
        public Session SendRequest(HTTPRequestHeaders oHeaders, byte[] arrRequestBody, StringDictionary oNewFlags)
        {
            Session oS = new Session(oHeaders.Clone(), Utilities.Dupe(arrRequestBody));
            if (null != oNewFlags) foreach (string sKey in oNewFlags.Keys) oS[sKey] = oNewFlags[sKey];
            ThreadPool.QueueUserWorkItem(o => oS.Execute());
            return oS;
        }
    }

    /// <summary>The host's script engine is not rebuilt: this plain stand-in compiles a C# rules
    /// file and calls its public static methods by name.</summary>
    public class FiddlerScript
    {
        private Assembly asmRules;

        public static FiddlerScript Compile(string sFilename)
        {
            CompilerParameters oParams = new CompilerParameters { GenerateInMemory = true };
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!a.IsDynamic && !string.IsNullOrEmpty(a.Location)) oParams.ReferencedAssemblies.Add(a.Location);
            }
            CompilerResults oResults = new CSharpCodeProvider().CompileAssemblyFromFile(oParams, sFilename);
            if (oResults.Errors.HasErrors)
            {
                string sErrors = string.Join("\n", oResults.Errors.Cast<CompilerError>().Select(e => e.ToString()));
                FiddlerApplication.ReportException(new InvalidOperationException(sErrors), "Rules", "The rules file did not compile.");
                return null;
            }
            return new FiddlerScript { asmRules = oResults.CompiledAssembly };
        }

        private MethodInfo FindMethod(string sName)
        {
            return asmRules.GetTypes().Select(t => t.GetMethod(sName, BindingFlags.Public | BindingFlags.Static)).FirstOrDefault(m => null != m);
        }

        public bool HasMethod(string sName)
        {
            return null != FindMethod(sName);
        }

        public bool DoMethod(string sName, object[] args)
        {
            object oReturn;
            return DoMethod(sName, args, out oReturn);
        }

        /// <summary>Calls the method; false when there is no such method.</summary>
        public bool DoMethod(string sName, object[] args, out object oReturn)
        {
            oReturn = null;
            MethodInfo oMethod = FindMethod(sName);
            if (null == oMethod) return false;
            oReturn = oMethod.Invoke(null, args);
            return true;
        }
    }

    /// <summary>The telemetry service can't be had: a plain stand-in that sends nothing.</summary>
    public class Telemetry
    {
        public void TrackEvent(string sEvent)
        {
        }
    }

    public static class CONFIG
    {
        public static float flFontSize = 8.25f;

        /// <summary>A folder under the user's documents, ending with a separator.</summary>
        public static string GetPath(string sFolder)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Fiddler2", sFolder) + Path.DirectorySeparatorChar;
        }

        /// <summary>The base of the host's addresses: the registry value RedirUrl under the host's
        /// key, or a local default.</summary>
        public static string GetUrl(string sName)
        {
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(FiddlerApplication.RegistryPath))
            {
                object oValue = (null == oKey) ? null : oKey.GetValue("RedirUrl");
                return (null == oValue) ? "http://localhost/fiddler/redir/?id=" : oValue.ToString();
            }
        }
    }

    /// <summary>The host's hidden-resource loader: a plain stand-in that loads nothing.</summary>
    public class ldr
    {
        public static readonly ldr i = new ldr();

        public void load_resources(Control oControl)
        {
        }
    }
}
