/*
 * Softphone counterpart of the sync helpers, working from its own machine-wide registry key and
 * program data folder. The installed version is read from a file first and from the registry as a
 * fallback. The install revision is a dotted string that is parsed as a Version and compared with
 * a required minimum to decide whether an upgrade is needed. It repeats the same "/key=value"
 * argument parsing and the same exception packing and unpacking into string dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace IPCInterface
{
    public static class IPCHelperSoftphone
    {
        public static Action<string> MessageLogger;
        /// <summary>
        /// Parsed with System.Version, so this compares as 5.0.5.0.
        /// </summary>
        public const string RequiredSoftphoneInstallRevision = "5.0.5.0000";
        private const string SoftphoneInstallRevisionValueName = "SoftphoneApiRevision";
        private const string VersionValueName = "Version";

        public const string InteractInstalled = "interactInstalled";

        private const string ExceptionParameter = "exception";
        private const string ExceptionTypeParameter = "exceptionType";
        private const string ExceptionTextParameter = "exceptionText";

        public const string ShowMainWindowParameter = "showMainWindow";

        private const string FensatixInteractSoftphonePath = @"Fensatix\Interact Softphone";

        /// <summary>
        /// On a 64-bit OS the 32-bit registry view (Wow6432Node) is used.
        /// </summary>
        public static string HklmInteractSoftphoneKeyName
        {
            get
            {
                string wow6432NodeIfNeeded = (Environment.Is64BitOperatingSystem ? @"Wow6432Node\" : @"");
                return @"HKEY_LOCAL_MACHINE\SOFTWARE\" + wow6432NodeIfNeeded + FensatixInteractSoftphonePath;
            }
        }

        private static string ProgramDataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); }
        }

        private static string SoftphoneProgramDataPath
        {
            get { return Path.Combine(ProgramDataPath, FensatixInteractSoftphonePath); }
        }

        /// <summary>
        /// Only "/key=value" arguments are kept. Others are skipped, and a repeated key keeps its
        /// last value.
        /// </summary>
        public static Dictionary<string, string> ArgsToDictionary(IEnumerable<string> args)
        {
            var param = new Dictionary<string, string>();

            var regex = new Regex("^/(?<key>[\\w\\d]+)=(?<value>.*)$");

            foreach (var match in args.Select(arg => regex.Match(arg)).Where(match => match.Success))
            {
                param[match.Result("${key}")] = match.Result("${value}");
            }

            return param;
        }

        public static string CantConnectMessage
        {
            get { return ErrorStrings.InteractNotRunning; }
        }

        private static Int32 GetSessionId()
        {
            try { return Process.GetCurrentProcess().SessionId; }
            catch (Exception) { return 0; }
        }
        
        public static string GetInstalledSoftphoneVersion()
        {
            // A non-empty first line of the file wins. Otherwise the registry value is used, which
            // is empty when the value is missing and null when the key is missing.
            var fileData = ReadValueFromFile(VersionValueName);
            if (!string.IsNullOrEmpty(fileData))
            {
                return fileData;
            }
            return (string)Registry.GetValue(HklmInteractSoftphoneKeyName, VersionValueName, string.Empty);
        }

        // We need to check both the ini file and the registry because we've seen buggy behavior where
        // Interact Communications writes this value into the registry, backs it out, but never writes
        // the ini file.
        private static string ReadValueFromFile(string filename)
        {
            // Any I/O failure, or an empty file, gives null, which sends the caller to the
            // registry.
            try
            {
                var fullPath = Path.Combine(SoftphoneProgramDataPath, filename);
                MessageLogger?.Invoke($"Reading value from {fullPath}");

                return File.ReadLines(fullPath).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public static string GetSoftphoneInstallRevision()
        {
            // Only a string value is passed through. A missing value (default int 0), a DWORD or a
            // missing key (null) all give "0.0.0.0000", which sorts below any real revision.
            var installedVersion = Registry.GetValue(HklmInteractSoftphoneKeyName, SoftphoneInstallRevisionValueName, 0);
            if (installedVersion is string)
            {
                return (string)installedVersion;
            }
            return "0.0.0.0000";
        }

        private static string CurrentSoftphoneInstallRevision
        {
            get { return GetSoftphoneInstallRevision(); }
        }

        public static bool SoftphoneNeedsUpgrade
        {
            get
            {
                Version installedSoftphoneRevision = new Version(CurrentSoftphoneInstallRevision);
                Version requiredSoftphoneRevision = new Version(RequiredSoftphoneInstallRevision);

                var needsUpgrade = installedSoftphoneRevision < requiredSoftphoneRevision;
                // The log message reads the registry again, separately from the value used in the
                // comparison.
                MessageLogger?.Invoke(
                    $"SoftphoneNeedsUpgrade: installed {CurrentSoftphoneInstallRevision} <? required {RequiredSoftphoneInstallRevision}");
                return needsUpgrade;
            }
        }

        /// <summary>
        /// Mutates and returns the same dictionary. It holds the XML plus type name on success, the
        /// ToString text if serialization fails, and nothing new for a null exception.
        /// </summary>
        public static Dictionary<string, string> AddException(Dictionary<string, string> parameters, Exception exception)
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
                // Built for the runtime type; any failure returns an empty string so AddException
                // falls back to text.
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
            // Text takes precedence and is returned as a string. Otherwise both the data key and
            // the type key must be present.
            if (parameters.ContainsKey(ExceptionTextParameter))
                return parameters[ExceptionTextParameter];

            if (!parameters.ContainsKey(ExceptionParameter) || !parameters.ContainsKey(ExceptionTypeParameter))
                return null;

            try
            {
                // Type.GetType resolves a plain full name only in the calling assembly or the core
                // library. Anything else gives null and so a null result.
                return DeserializeException(parameters[ExceptionParameter], Type.GetType(parameters[ExceptionTypeParameter]));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Exception DeserializeException(string data, Type type)
        {
            // Rejects unresolved types and types that don't derive from Exception before
            // deserializing.
            if (type == null || !typeof(Exception).IsAssignableFrom(type))
                return null;

            using (var reader = new StringReader(data))
            {
                var serializer = new XmlSerializer(type);
                return (Exception) serializer.Deserialize(reader);
            }
        }
    }
}
