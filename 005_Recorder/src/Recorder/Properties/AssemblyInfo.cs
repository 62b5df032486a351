using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Recorder")]
[assembly: AssemblyDescription("Call Recorder for Windows Phone")]
[assembly: AssemblyProduct("Call Recorder")]
[assembly: ComVisible(false)]
[assembly: Guid("7c2e4b9a-1d36-4f58-a0b2-6e9d3c8f1a57")]
[assembly: AssemblyVersion("1.2.0.0")]
[assembly: AssemblyFileVersion("1.2.0.0")]
[assembly: NeutralResourcesLanguage("en-US")]
