/*
 * Integrates the Galaxy SDK. Init signs in and registers an auth listener, Update pumps
 * ProcessData, and Shutdown closes it, all gated by InUse and logging any exception instead of
 * throwing. The listener records auth failure and the player's persona name. A helper lists
 * display modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galaxy.Api;
using Microsoft.Xna.Framework.Graphics;
using NetworkXNA;

namespace IXNOLIX.Engine
{
    public static class GalaxyIntegration
    {
        /// <summary>
        /// Both query the SDK on every read and are false while the integration is not in use.
        /// </summary>
        public static bool Ready => InUse && GalaxyInstance.User().SignedIn();
        public static bool Online => InUse && GalaxyInstance.User().IsLoggedOn();
        public static bool InUse { get; private set; }
        public static bool Failed { get; private set; }
        public static string PlayerName { get; private set; }
        public static string UnfilteredPlayerName { get; private set; }

        public static void Init()
        {
            try
            {
                // Trick compiler/JIT into caching class type for custom exception helper
                Type type = typeof(GalaxyInstance).Assembly.GetType("Galaxy.Api.GalaxyInstance+CustomExceptionHelper");
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);

                GalaxyInstance.Init("<GALAXY_CLIENT_ID>","<GALAXY_CLIENT_SECRET>");
                // The listener is registered before SignIn so the auth outcome is reported to it.
                GalaxyInstance.ListenerRegistrar().Register(ListenerType.AUTH, new GalaxyAuthLogHandler());
                GalaxyInstance.User().SignIn();
                InUse = true;
            }
            catch(Exception e)
            {
                // A failed Init leaves InUse false, so Update and Shutdown do nothing. A partial
                // init is still shut down, with that error logged too.
                InUse = false;
                Log.Current.Warn("Galaxy Init threw an exception:\n" + e.ToString());
                try{GalaxyInstance.Shutdown();}catch (Exception e2){Log.Current.Warn("Shutdown during Galaxy Init threw an exception:\n" + e2.ToString());}
                return;
            }
            // The first ProcessData runs right after a successful init.
            Update();
        }

        public static void Shutdown()
        {
            if(!InUse) return;
            try
            {
                GalaxyInstance.Shutdown();
            }
            catch(Exception e)
            {
                Log.Current.Warn("Galaxy Shutdown threw an exception:\n" + e.ToString());
            }
        }

        public static void Update()
        {
            if(!InUse) return;
            try
            {
                GalaxyInstance.ProcessData();
            }
            catch(Exception e)
            {
                Log.Current.Warn("Galaxy ProcessData threw an exception:\n" + e.ToString());
            }
        }

        class GalaxyAuthLogHandler : IAuthListener
        {
            public override void OnAuthLost()
            {
                Log.Current.Info("Galaxy Auth Lost");
            }

            public override void OnAuthFailure(FailureReason failureReason)
            {
                Log.Current.Info("Galaxy Auth Failure: " + failureReason);
                // Failed is set only here and is not cleared in this code.
                GalaxyIntegration.Failed = true;
            }

            public override void OnAuthSuccess()
            {
                Log.Current.Info("Galaxy Auth Success");
                GalaxyIntegration.UnfilteredPlayerName = GalaxyInstance.Friends().GetPersonaName();
                // Both names stay null until auth succeeds. PlayerName holds the filtered form.
                GalaxyIntegration.PlayerName = FilterName.Filter(UnfilteredPlayerName);
            }
        }
    }

    static class GraphicsDeviceHelpers
    {
        public static List<DisplayMode> GetDisplayModes()
        {
            var adapter = GraphicsAdapter.DefaultAdapter;
            // Lists modes in the current format, sorted by height and then width, so 1280x720
            // comes before 1024x768.
            return adapter.SupportedDisplayModes[adapter.CurrentDisplayMode.Format].OrderBy(dm => dm.Height).ThenBy(dm => dm.Width).ToList();
        }
    }
}
