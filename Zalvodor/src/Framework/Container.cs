/*
 * Static service locator over a MEF composition container. InitializeWithMef must run once before
 * any call to Get. It adds the entry assembly to the assemblies already registered, builds a
 * catalog over all of them, and registers the container itself and a WindowManager instance. Get
 * wraps every failure in an exception that names the requested type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;

namespace Zalvodor.Framework
{
    public static class Container
    {
        /// <summary>
        /// Assemblies added here before initialization are scanned for exports along with the entry
        /// assembly.
        /// </summary>
        public static List<Assembly> Assemblies = new List<Assembly>();

        private static CompositionContainer _container;

        public static void InitializeWithMef()
        {
            Assemblies.Add(Assembly.GetEntryAssembly());
            var assemblyCatalogs = Assemblies.Select(x => new AssemblyCatalog(x)).OfType<ComposablePartCatalog>();
            _container = new CompositionContainer(new AggregateCatalog(assemblyCatalogs));

            var batch = new CompositionBatch();
            batch.AddExportedValue(_container);
            batch.AddExportedValue<IWindowManager>(new WindowManager());

            // Composing the batch makes the container and the window manager available to later
            // imports and Get calls.
            _container.Compose(batch);
        }

        public static T Get<T>()
        {
            try
            {
                return _container.GetExportedValue<T>();
            }
            catch (ReflectionTypeLoadException rtle)
            {
                var loaderExceptions = rtle.LoaderExceptions;
                // Joins each loader message on its own line, so the wrapped exception lists why
                // each type failed to load.
                string messages = loaderExceptions.Aggregate("", (current, exception) => current + exception.Message + "\n");
                throw new Exception("Framework Container: Failed to instantiate type: " + typeof(T) + "\nLoading problem was:" + messages, rtle);
            }
            catch (Exception e)
            {
                throw new Exception("Framework Container: Failed to instantiate type: " + typeof(T), e);
            }
        }
    }
}
