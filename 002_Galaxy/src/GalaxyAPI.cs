/*
 * Static wrapper that passes each call straight to NativeMethods and returns its result unchanged,
 * covering setup, sign-in, data processing, player queries and shutdown.
 */
using System;

namespace Galaxy
{
    public static class GalaxyAPI
    {
        public static void Init()
        {
            NativeMethods.Init( "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET", true );
        }

        public static void SignIn()
        {
            NativeMethods.SignIn();
        }
        /// <summary>
        /// This overload routes to SignInPassword, while the parameterless SignIn uses the native
        /// default.
        /// </summary>
        public static void SignIn( string login, string password)
        {
            NativeMethods.SignInPassword( login, password );
        }

        public static void ProcessData()
        {
            NativeMethods.ProcessData();
        }

        public static bool SignedIn()
        {
            return NativeMethods.SignedIn();
        }

        public static UInt64 GetPlayerId()
        {
            // Player identity comes from the native user id, as an unsigned 64-bit value.
            return NativeMethods.GetUserId();
        }

        public static string GetPlayerName()
        {
            return NativeMethods.GetUserName();
        }

        public static void Shutdown()
        {
            NativeMethods.Shutdown();
        }
    }
}
