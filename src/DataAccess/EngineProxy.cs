/*
 * Gives callers one interface to an engine that is either an EngineHandle handed in directly or an
 * RSSBus.RSBEngine loaded at run time from RSSBus.Engine.dll in the bin folder. The runtime flag
 * records which constructor was used. When it is false, each method calls the EngineHandle
 * directly; when it is true, each call is resolved by name through reflection on engineType.
 */
using System;
using System.IO;
using System.Reflection;
using RSSBus;

namespace DataAccess
{
    public class EngineProxy
    {
        Type engineType = null;
        object engine = null;
        string approot = null;
        string appbin = null;
        bool runtime = true;

        public EngineProxy(EngineHandle op)
        {
            engine = op;
            runtime = false;
        }

        /// <summary>
        /// Tries to create RSSBus.RSBEngine from the assembly with (appRoot, appBin). Any load or
        /// construction error is swallowed and, like a missing type, leads to a new EngineHandle
        /// built with the same paths.
        /// </summary>
        public EngineProxy(string appRoot, string appBin)
        {

            approot = appRoot;
            appbin = appBin;
            runtime = true;

            try
            {
                Assembly engineAssembly = Assembly.LoadFrom(Path.Combine(appBin, "RSSBus.Engine.dll"));
                engineType = engineAssembly.GetType("RSSBus.RSBEngine");
                if (engineType != null)
                    engine = engineType.InvokeMember("", BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.Public,
                        null, null, new object[] { appRoot, appBin });
            }
            catch (Exception) { }
            if (engine == null)
            {
                engine = new EngineHandle(appRoot, appBin);
                // engineType must be set here too, because the reflection paths below use it
                // whenever runtime is true.
                engineType = typeof(EngineHandle);
            }
        }

        public RSBItem CreateItem()
        {
            // The runtime check comes first, so an EngineHandle created as a fallback is still
            // reached through reflection.
            if (!runtime && engine is EngineHandle)
                return ((EngineHandle)engine).tG();
            // InvokeMember wraps any exception thrown inside the target method in a
            // TargetInvocationException.
            return (RSBItem)engineType.InvokeMember("CreateItem", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, engine, null);
        }

        public RSBContext CreateContext()
        {
            if (!runtime && engine is EngineHandle)
                return ((EngineHandle)engine).tW();
            return (RSBContext)engineType.InvokeMember("GetContext", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, engine, null);
        }

        public void Call(string mt)
        {
            if (!runtime && engine is EngineHandle)
                ((EngineHandle)engine).tB(mt);
            else
                engineType.InvokeMember("Call", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, engine, new object[] { mt });
        }

        public void SetInput(RSBItem ps)
        {
            if (!runtime && engine is EngineHandle)
                ((EngineHandle)engine).tR(ps);
            else
                engineType.InvokeMember("SetInput", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                null, engine, new object[] { ps });
        }
    }
}
