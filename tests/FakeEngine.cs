/*
 * Stands in for Burn behind BootstrapperCore's real Engine wrapper, keeping string variables in a
 * dictionary so view models can read, write and format them. CreateBootstrapper builds the
 * non-public Engine around this object by reflection. The string calls report a buffer that is too
 * small with E_MOREDATA and the needed length. Formatted records each FormatString input. Every
 * other member throws NotImplementedException, so a test that reaches one fails.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Jallavex.Setup.UI;

namespace Wix.Jallavex.Setup.UI.Tests
{
    /// <summary>
    /// Test double of Burn's engine: a dictionary of string variables and [Name] substitution in
    /// FormatString, behind BootstrapperCore's real Engine.
    /// </summary>
    internal sealed class FakeEngine : IBootstrapperEngine
    {
        /// <summary>
        /// Returned for a missing variable and for a buffer that is too small; 0 means success.
        /// </summary>
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);

        /// <summary>
        /// Public so tests can seed and inspect variables directly. The default comparer makes
        /// names case-sensitive.
        /// </summary>
        public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();
        public readonly List<string> Formatted = new List<string>();

        /// <summary>
        /// A WixBootstrapper whose Engine Burn's factory would have set.
        /// </summary>
        public WixBootstrapper CreateBootstrapper()
        {
            var bootstrapper = new WixBootstrapper();
            // Engine is created through its non-public constructor with this object as its
            // IBootstrapperEngine. The Engine property is then set by reflection as well.
            var engine = Activator.CreateInstance(typeof(Engine), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this }, null);
            typeof(BootstrapperApplication).GetProperty("Engine").SetValue(bootstrapper, engine);
            return bootstrapper;
        }

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            if (!Variables.TryGetValue(wzVariable, out var value))
                return E_NOTFOUND;
            // The length must leave room for the terminating null. For example, "abc" with
            // pcchValue 3 gives E_MOREDATA and pcchValue 3; with pcchValue 4 it copies four UTF-16
            // chars and reports 3.
            if (wzValue == IntPtr.Zero || pcchValue <= value.Length)
            {
                pcchValue = value.Length;
                return E_MOREDATA;
            }
            Marshal.Copy((value + "\0").ToCharArray(), 0, wzValue, value.Length + 1);
            pcchValue = value.Length;
            return 0;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            // Reads a null-terminated UTF-16 string from the pointer and adds or overwrites the
            // entry.
            Variables[wzVariable] = Marshal.PtrToStringUni(wzValue);
        }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            Formatted.Add(wzIn);
            // Each [Name] of word characters becomes the variable's value, or nothing if it is
            // unset. For example, "[Root]\Services" with Root set to C:\Data gives
            // C:\Data\Services. This is a single pass, so brackets inside a substituted value are
            // not expanded again.
            var value = Regex.Replace(wzIn, @"\[(\w+)\]", m => Variables.TryGetValue(m.Groups[1].Value, out var v) ? v : "");
            // Uses the same room-for-null rule as GetVariableString, even though the output goes
            // into a StringBuilder.
            if (pcchOut <= value.Length)
            {
                pcchOut = value.Length;
                return E_MOREDATA;
            }
            wzOut.Clear().Append(value);
            pcchOut = value.Length;
            return 0;
        }

        public void Log(LogLevel level, string wzMessage)
        {
        }

        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotImplementedException();
        public void EvaluateCondition(string wzCondition, out bool pf) => throw new NotImplementedException();
        public void GetPackageCount(out int pcPackages) => throw new NotImplementedException();
        public int GetVariableNumeric(string wzVariable, out long pllValue) => throw new NotImplementedException();
        public int GetVariableVersion(string wzVariable, out long pqwValue) => throw new NotImplementedException();
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => throw new NotImplementedException();
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => throw new NotImplementedException();
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) => throw new NotImplementedException();
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) => throw new NotImplementedException();
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) => throw new NotImplementedException();
        public void SetVariableNumeric(string wzVariable, long llValue) => throw new NotImplementedException();
        public void SetVariableVersion(string wzVariable, long qwValue) => throw new NotImplementedException();
        public void CloseSplashScreen() => throw new NotImplementedException();
        public void Detect(IntPtr hwndParent) => throw new NotImplementedException();
        public void Plan(LaunchAction action) => throw new NotImplementedException();
        public int Elevate(IntPtr hwndParent) => throw new NotImplementedException();
        public void Apply(IntPtr hwndParent) => throw new NotImplementedException();
        public void Quit(int dwExitCode) => throw new NotImplementedException();
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) => throw new NotImplementedException();
    }
}
