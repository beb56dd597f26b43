/*
 * Checks parts of the plug-in framework that need no running app. These are loading a plug-in
 * through its loader and refusing a plug-in whose assembly's public key differs from the
 * framework's. The messenger's subscribe and unsubscribe are also covered.
 */
using System;
using System.Reflection;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.Loader;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xunit;

namespace NorroLix.Tests
{
    public class FrameworkCoreTests
    {
        /// <summary>
        /// The static constructor registers an assembly service once for the class, and only when
        /// none is registered, so it does not replace one the app has already set up.
        /// </summary>
        static FrameworkCoreTests()
        {
            if (!Soltenor.CanResolve<IAssemblyService>())
                Soltenor.RegisterSingleton<IAssemblyService>(() => new AssemblyService());
        }

        [Fact]
        public void UserPreferencesPluginLoadsThroughItsLoaderAndResolvesOneInstance()
        {
            SOLTENOR.Plugin.UserPreferences.PluginLoader.Instance.EnsureLoaded();

            var first = Soltenor.ResolveFirst<IUserPreferences>();
            var second = Soltenor.ResolveFirst<IUserPreferences>();

            Assert.IsType<SOLTENOR.Plugin.UserPreferences.UserPreferences>(first);
            Assert.Same(first, second);
            // MvvmCross's Mvx resolves the same instance, so both containers share one object.
            Assert.Same(first, MvvmCross.Platform.Mvx.Resolve<IUserPreferences>());
        }

        [Fact]
        public void PluginFromAnAssemblyWithAnotherKeyTokenIsRefused()
        {
            // An assembly whose metadata carries a public key other than the framework's (none).
            var name = new AssemblyName("ForeignPlugin");
            name.SetPublicKey(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 4, 0, 0, 0, 0, 0, 0, 0 }); // the ECMA standard key
            // The plug-in type is emitted in memory, derives from SOLTENORPluginBase and is loaded
            // into its own load context, so its assembly carries the other key.
            var builder = new PersistedAssemblyBuilder(name, typeof(object).Assembly);
            var type = builder.DefineDynamicModule("ForeignPlugin").DefineType("ForeignPlugin.Plugin", TypeAttributes.Public, typeof(SOLTENORPluginBase));
            type.DefineDefaultConstructor(MethodAttributes.Public);
            type.CreateType();
            var image = new MemoryStream();
            builder.Save(image);
            // The saved image has to be rewound before it is loaded.
            image.Position = 0;
            var pluginType = new AssemblyLoadContext("foreign").LoadFromStream(image).GetType("ForeignPlugin.Plugin");

            // The refusal happens in the base constructor, and Activator wraps it in a
            // TargetInvocationException.
            var error = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(pluginType));
            var refusal = Assert.IsType<SOLTENORPluginFrameworkException>(error.InnerException);
            Assert.Equal(SOLTENORPluginFrameworkExceptionCodes.RegistrationFailedMismatchedAssemblyKeys, refusal.exceptionCode);
        }

        private class PingMessage : SOLTENORMessage
        {
            public PingMessage(object sender) : base(sender) { }
        }

        [Fact]
        public void MessengerDeliversToSubscribersUntilTheyUnsubscribe()
        {
            INDXMessenger messenger = new SOLTENORMessengerHub();
            var received = 0;
            var token = messenger.Subscribe<PingMessage>(m => received++);

            messenger.Publish(new PingMessage(this));
            // The second publish comes after unsubscribing, so the count stays at 1.
            messenger.Unsubscribe<PingMessage>(token);
            messenger.Publish(new PingMessage(this));

            Assert.Equal(1, received);
        }
    }
}
