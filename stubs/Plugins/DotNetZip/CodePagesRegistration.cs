// Glue for DotNetZip (the NuGet package): on .NET it needs the code-page encodings (IBM437) registered, which Unity's runtime had built in.
using System.Runtime.CompilerServices;
using System.Text;

// The game's assembly is where its start-up code lives, so registering here is intended.
#pragma warning disable CA2255

namespace Ionic.Zip
{
	static class CodePagesRegistration
	{
		/// <summary>Runs when this assembly loads, before any save zip is written or read.</summary>
		[ModuleInitializer]
		internal static void Register()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}
	}
}
