using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Utils;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// Hosts the home, benefit analysis, activity monitor and manual operations screens for a test: the parts
    /// they take from the program's MEF Container (the screens, the shell that opens them, the settings, stats
    /// and product data) composed from the types that export them (Mono cannot load the exe's WPF views, which
    /// Container.InitializeWithMef would scan). The engine is the MRPC stand-in, its calls logged to MRPC_LOG,
    /// and the answers the test gives through RpcCommMgr.CallBack.
    /// </summary>
    public sealed class ScreenHost : IDisposable
    {
        private const uint ID_PRODUCT_DATA = 0x22C1;
        private static readonly ResourceManager Texts = new ResourceManager("Zalvodor.Properties.Resources", typeof(ProductData).Assembly);

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ScreenTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _log;

        public ScreenHost()
        {
            Directory.CreateDirectory(_dir);
            _log = Path.Combine(_dir, "mrpc.log");
            Environment.SetEnvironmentVariable("MRPC_LOG", _log);

            typeof(Container).GetField("_container", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new CompositionContainer(new TypeCatalog(
                typeof(ProductData), typeof(SettingsManager), typeof(StatManager), typeof(ShellViewModel),
                typeof(HomeSystemOverviewViewModel), typeof(SystemOverviewViewModel), typeof(ActivityMonitorViewModel),
                typeof(BenefitAnalyzerViewModel), typeof(TrialwareBenefitAnalysisViewModel), typeof(ManualOperationsViewModel))));

            // The shell's licence answer handler shows WPF message boxes, which Mono cannot compile: it is taken
            // off the engine's answers, which it would otherwise break for every handler after it.
            Shell = (ShellViewModel)Container.Get<IShell>();
            RemoveHandlers(typeof(RpcCommMgr), target => target is ShellViewModel);
        }

        // Takes the handlers whose target matches off the type's static events.
        private static void RemoveHandlers(Type type, Func<object, bool> match)
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var e in type.GetEvents(statics))
            {
                var field = type.GetField(e.Name, statics) ?? type.GetField(e.Name + "Event", statics);
                var handlers = field == null ? null : field.GetValue(null) as Delegate;
                if (handlers == null)
                    continue;
                foreach (var handler in handlers.GetInvocationList().Where(h => h.Target != null && match(h.Target)))
                    e.GetRemoveMethod(true).Invoke(null, new object[] { handler });
            }
        }

        public ShellViewModel Shell { get; private set; }

        public static T Get<T>()
        {
            return Container.Get<T>();
        }

        /// <summary>
        /// The exe's resource text (Properties.Resources is internal), formatted with the arguments.
        /// </summary>
        public static string Text(string name, params object[] args)
        {
            return string.Format(Texts.GetString(name), args);
        }

        public static void Answer(uint cmdId, string xml)
        {
            RpcCommMgr.CallBack("", cmdId, xml);
        }

        /// <summary>
        /// The engine's product data for this console's product code, with the given elements.
        /// </summary>
        public static void Product(string elements)
        {
            Answer(ID_PRODUCT_DATA, "<Product><ProductCode>" + ProductInfoHelper.ProductCode + "</ProductCode>" + elements + "</Product>");
        }

        /// <summary>
        /// The engine calls (name|arg|...) whose name starts with the prefix; calls ApiHelper makes on a worker
        /// thread are waited for until the expected number has arrived or five seconds have passed.
        /// </summary>
        public string[] EngineCalls(string prefix, int expected = 0)
        {
            string[] calls = new string[0];
            for (int i = 0; i < 50; i++)
            {
                calls = File.Exists(_log)
                    ? File.ReadAllLines(_log).Select(l => l.Replace('\t', '|')).Where(l => l.StartsWith(prefix)).ToArray()
                    : new string[0];
                if (calls.Length >= expected)
                    break;
                Thread.Sleep(100);
            }
            return calls;
        }

        public void ClearEngineCalls()
        {
            File.Delete(_log);
        }

        /// <summary>
        /// The parts made here listen to the managers' static events and would go on reacting to later tests' engine
        /// answers: they are taken off those events, and the container is dropped.
        /// </summary>
        public void Dispose()
        {
            typeof(Container).GetField("_container", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Type[] types;
            try { types = typeof(DkUserCtrl.VolumeDataManager).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var type in types.Where(t => t.Namespace != null && t.Namespace.StartsWith("DkUserCtrl") && !t.ContainsGenericParameters).Concat(new[] { typeof(RpcCommMgr) }))
                RemoveHandlers(type, target => target.GetType().Namespace == typeof(ProductData).Namespace);
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            Directory.Delete(_dir, true);
        }
    }
}
