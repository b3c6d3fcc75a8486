/*
 * Declares P/Invoke entry points into the native library named by NativeLibraryName, exposing
 * initialization, sign-in, data processing, user lookups and shutdown as static methods.
 */
using System.Runtime.InteropServices;

namespace Galaxy
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Every DllImport here uses this name, and the runtime adds platform prefixes and
        /// extensions when probing.
        /// </summary>
        internal const string NativeLibraryName = "CGalaxy";

        [DllImport(NativeLibraryName)]
        public static extern void Init(string clientID, string secretID, bool throwExceptions = true);

        [DllImport(NativeLibraryName)]
        public static extern bool ProcessData();

        [DllImport(NativeLibraryName)]
        public static extern void SignIn();

        [DllImport(NativeLibraryName)]
        public static extern void SignInPassword(string login, string password);

        [DllImport(NativeLibraryName)]
        public static extern bool SignedIn();

        [DllImport(NativeLibraryName)]
        public static extern ulong GetUserId();

        /// <summary>
        /// The returned native string is copied into a managed string, and the runtime then frees
        /// the native buffer with CoTaskMemFree.
        /// </summary>
        [DllImport(NativeLibraryName)]
        public static extern string GetUserName();

        [DllImport(NativeLibraryName)]
        public static extern void Shutdown();
    }
}
