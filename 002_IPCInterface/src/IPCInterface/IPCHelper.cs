/*
 * Reads install information for the sync application from a machine-wide registry key and from
 * one-line text files under the common application data folder, and uses the install revision plus
 * the process session id to build a named-pipe endpoint address that OpenPipe connects to. Where
 * both a file and a registry value exist, a usable file value wins and the registry is only the
 * fallback. It also turns "/key=value" command-line arguments into a dictionary, and packs
 * exceptions into string dictionaries and unpacks them again. ShowMainWindow opens a fresh channel
 * and sends one parameter over it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace IPCInterface
{
    public static class IPCHelper
    {
        public static Action<string> MessageLogger;

        public const int RequiredSyncInstallRevision = 316000;
        public const int RequiredSyncFeatureSetRevision = 404000;

        public const string OutlookAppointmentChangedKey = "outlookAppointmentChanged";
        public const string OutlookAppointmentChangeTypeKey = "outlookAppointmentChangeType";

        /// <summary>
        /// Unknown is pinned to 0; the members after it take 1, 2 and 3.
        /// </summary>
        public enum OutlookAppointmentChangeType
        {
            Unknown = 0,
            AppointmentAdded,
            AppointmentModified,
            AppointmentDeleted

        }

        public const string RequiredChromeExtensionRelease = "PRODUCTION";
        private const string FeatureSetRevisionValueName = "FeatureSetRevision";
        private const string SyncInstallRevisionValueName = "SyncInstallRevision";
        private const string ChromeExtensionReleaseValueName = "ChromeExtensionRelease";
        private const string OutlookAccessPathValueName = "OutlookAccessPath";
        private const string VersionValueName = "Version";

        public const string InteractInstalled = "interactInstalled";

        public const string DialNumber = "dialNumber";

        private const string ExceptionParameter = "exception";
        private const string ExceptionTypeParameter = "exceptionType";
        private const string ExceptionTextParameter = "exceptionText";

        public const string ShowMainWindowParameter = "showMainWindow";

        private const string FensatixInteractSyncPath = @"Fensatix\Interact Sync";

        /// <summary>
        /// On a 64-bit OS the path goes through Wow6432Node, the 32-bit registry view, so both
        /// bitnesses read the same key.
        /// </summary>
        public static string HklmInteractSyncKeyName { get
        {
            string wow6432NodeIfNeeded = (Environment.Is64BitOperatingSystem ? @"Wow6432Node\" : @"");
            return @"HKEY_LOCAL_MACHINE\SOFTWARE\" + wow6432NodeIfNeeded + FensatixInteractSyncPath;
        }
        }

        private static string ProgramDataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); }
        }

        private static string SyncProgramDataPath
        {
            get { return Path.Combine(ProgramDataPath, FensatixInteractSyncPath); }
        }

        /// <summary>
        /// Three cases by install revision: 0 (also what a missing value reads as) gives the bare
        /// localhost URI, 1–28 give a shared path with no session, and 29 or more append the
        /// session id, e.g. session 2 ends in "/Interact/2".
        /// </summary>
        public static string PipeNameUri
        {
            get
            {
                uint installRevision = GetSyncInstallRevision();
                if (installRevision == 0) // NO INSTALL: return a no deal
                    return "net.pipe://localhost";
                
            
                if (installRevision < 29) // RC6 and earlier: return the global URI
                    return @"net.pipe://localhost/Fensatix/Interact";

                return String.Format("net.pipe://localhost/Fensatix/Interact/{0}", GetSessionId()); // RC7 and later: return this user's URI
            }
        }

        /// <summary>
        /// The prefix depends only on whether the revision is 0, e.g. revision 40 in session 2
        /// gives "InteractSync/2".
        /// </summary>
        public static string PipeNameExtension
        {
            get
            { return (GetSyncInstallRevision() == 0 ? "InteractDial/" : "InteractSync/") + GetSessionId(); }
        }

        /// <summary>
        /// Each call builds a new factory and channel, and reads the install revision twice through
        /// PipeNameFull. For example, revision 40 in session 2 yields an address ending in
        /// "/Interact/2/InteractSync/2".
        /// </summary>
        public static SyncMessenger OpenPipe()
        {
            var pipeFactory = new ChannelFactory<SyncMessenger>(new NetNamedPipeBinding(), new EndpointAddress(PipeNameFull));
            return pipeFactory.CreateChannel();
        }

        /// <summary>
        /// Arguments that don't match the pattern are ignored, and a repeated key keeps its last
        /// value, e.g. "/dialNumber=555" gives {dialNumber: 555} and "-x" is dropped.
        /// </summary>
        public static Dictionary<string, string> ArgsToDictionary(IEnumerable<string> args)
        {
            var param = new Dictionary<string, string>();

            // The value part is greedy and may be empty or contain '=', so "/a=b=c" gives key "a"
            // and value "b=c".
            var regex = new Regex("^/(?<key>[\\w\\d]+)=(?<value>.*)$");

            foreach (var match in args.Select(arg => regex.Match(arg)).Where(match => match.Success))
            {
                param[match.Result("${key}")] = match.Result("${value}");
            }

            return param;
        }

        private static string PipeNameFull
        {
            get { return PipeNameUri + "/" + PipeNameExtension; }
        }

        public static string CantConnectMessage
        {
            get { return ErrorStrings.InteractNotRunning; }
        }

        private static Int32 GetSessionId()
        {
            // If the session id can't be read, 0 is used, and it then feeds into both pipe name
            // parts.
            try { return Process.GetCurrentProcess().SessionId; }
            catch(Exception) { return 0; }
        }
        
        public static string GetInstalledSyncVersion()
        {
            // A non-empty first line of the file wins. Otherwise the registry value is used, which
            // is an empty string when the value is missing and null when the key itself is
            // missing.
            var fileData = ReadValueFromFile(VersionValueName);
            if (!string.IsNullOrEmpty(fileData))
            {
                return fileData;
            }

            return (string) Registry.GetValue(HklmInteractSyncKeyName, VersionValueName, string.Empty);
        }
        
        // We need to check both the ini file and the registry because we've seen buggy behavior where
        // Interact Communications writes this value into the registry, backs it out, but never writes
        // the ini file.
        private static string ReadValueFromFile(string filename)
        {
            // The value name doubles as the file name. Any I/O failure, such as a missing file,
            // returns null, and so does an empty file via FirstOrDefault.
            try
            {
                var fullPath = Path.Combine(SyncProgramDataPath, filename);
                MessageLogger?.Invoke($"Reading value from {fullPath}");

                return File.ReadLines(fullPath).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }
        
        public static uint GetSyncInstallRevision()
        {
            // Convert.ToUInt32 maps the null that a missing key returns to 0, which the pipe name
            // properties treat as "not installed".
            return Convert.ToUInt32(Registry.GetValue(HklmInteractSyncKeyName, SyncInstallRevisionValueName, 0));
        }

        public static string GetChromeExtensionRelease()
        {
            return (string) Registry.GetValue(HklmInteractSyncKeyName, ChromeExtensionReleaseValueName, string.Empty);
        }
        
        public static string GetOutlookAccessPath()
        {
            // When the value is missing, the default points at "Outlook\OutlookAccess" under the
            // sync program data folder.
            return (string)Registry.GetValue(HklmInteractSyncKeyName, OutlookAccessPathValueName, Path.Combine(SyncProgramDataPath, "Outlook\\OutlookAccess"));
        }

        /// <summary>
        /// A non-zero file value wins. A file that is missing, empty or non-numeric, or that holds
        /// 0, falls through to the registry, which also defaults to 0.
        /// </summary>
        public static uint GetLatestPortalUpdateSyncFeatureSetRevision()
        {
            uint fileVersion = ReadFeatureSetRevisionFromFile();
            if (fileVersion != 0)
            {
                return fileVersion;
            }

            return Convert.ToUInt32(Registry.GetValue(HklmInteractSyncKeyName, FeatureSetRevisionValueName, 0));
        }

        private static uint ReadFeatureSetRevisionFromFile()
        {
            try
            {
                // A missing file gives null, which becomes "0". Non-numeric text makes Convert
                // throw, and the catch turns that into 0.
                return Convert.ToUInt32(ReadValueFromFile(FeatureSetRevisionValueName) ?? "0");
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Only the registry is written. If the feature-set file holds a non-zero number,
        /// GetLatestPortalUpdateSyncFeatureSetRevision keeps returning the file's number instead.
        /// </summary>
        public static void SetInstalledSyncFeatureSetRevision(uint revision)
        {
            Registry.SetValue(HklmInteractSyncKeyName, FeatureSetRevisionValueName, revision, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Mutates and returns the same dictionary. On success it holds the XML and the full type
        /// name. If serialization yields nothing it holds ToString under the text key. A null
        /// exception leaves the dictionary unchanged.
        /// </summary>
        public static Dictionary<string,string> AddException(Dictionary<string,string> parameters, Exception exception)
        {
            var stringData = SerializeException(exception);
            if (!String.IsNullOrEmpty(stringData))
            {
                parameters[ExceptionParameter] = stringData;
                parameters[ExceptionTypeParameter] = exception.GetType().FullName;
            }
            else if (exception != null)
            {
                parameters[ExceptionTextParameter] = exception.ToString();
            }
            return parameters;
        }

        private static string SerializeException(Exception exception)
        {
            if (exception == null)
                return string.Empty;

            try
            {
                // The serializer is built for the runtime type so subclass members are included.
                // Any failure while building or writing returns an empty string, which sends
                // AddException to its text fallback.
                var serializer = new XmlSerializer(exception.GetType());
                
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, exception);
                    return writer.ToString();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static object GetException(IDictionary<string, string> parameters)
        {
            // The text key takes precedence, and in that case a string is returned, which is why
            // the return type is object.
            if (parameters.ContainsKey(ExceptionTextParameter))
                return parameters[ExceptionTextParameter];

            if (!parameters.ContainsKey(ExceptionParameter) || !parameters.ContainsKey(ExceptionTypeParameter))
                return null;

            try
            {
                // Type.GetType with a name that isn't assembly-qualified only searches the calling
                // assembly and the core library. An unresolved name gives null, which
                // DeserializeException turns into a null result.
                return DeserializeException(parameters[ExceptionParameter], Type.GetType(parameters[ExceptionTypeParameter]));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Exception DeserializeException(string data, Type type)
        {
            // Unresolved types and types that don't derive from Exception return null, so the cast
            // below only ever sees Exception types.
            if (type == null || !typeof(Exception).IsAssignableFrom(type))
                return null;

            using (var reader = new StringReader(data))
            {
                var serializer = new XmlSerializer(type);
                return (Exception) serializer.Deserialize(reader);
            }
        }

        public static void ShowMainWindow()
        {
            // Exceptions from opening the pipe or from the call are not caught here and reach the
            // caller.
            OpenPipe().PerformParameterizedAction(new Dictionary<string, string> { { ShowMainWindowParameter, string.Empty } });
        }
    }
}
