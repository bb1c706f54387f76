/*
 * The engine's part of a run, and no more: finds an operation or formatter of the built assembly
 * by its class name, fills a context from name=value arguments (a repeated name gives an array),
 * runs it and prints each pushed item with its attributes, or the formatted value.
 *
 *   example <ClassName> name=value ...      an operation: Exec, with the defaults of Info() for
 *                                           inputs not given; a formatter: Format(value, param...)
 *   example <ClassName> --info              prints Info()
 *   example sql connection=... query=...    runs a SQL statement as the select request does
 *   example testconnection connection=...   opens and closes a connection, printing the result
 */
using System;
using RSSBus;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: example <ClassName> [name=value ...] | example <ClassName> --info");
            return 2;
        }
        // Loads the project's assembly, where the engine looks for the class.
        typeof(DataAccess.StringHelper).Assembly.GetTypes();
        object target = args[0] == "sql" || args[0] == "testconnection" ? args[0] : EngineHandle.Create(args[0]);
        if (target == null)
        {
            Console.Error.WriteLine("No operation or formatter named " + args[0]);
            return 2;
        }
        try
        {
            if (args.Length > 1 && args[1] == "--info")
            {
                Console.WriteLine(target is RSBOperation ? ((RSBOperation)target).Info() : ((RSBFormatter)target).Info());
                return 0;
            }
            EngineHandle engine = new EngineHandle(".", ".");
            RSBContext ctx = engine.GetContext();
            ctx.OnPush = item => Console.WriteLine("item" + Environment.NewLine + item);
            for (int i = 1; i < args.Length; i++)
            {
                string[] nv = args[i].Split(new[] { '=' }, 2);
                ctx.SetInput(nv[0], nv.Length > 1 ? nv[1] : "");
            }
            if ("testconnection".Equals(target))
            {
                DataAccess.ConnectionTester.TestConnection(new DataAccess.ConnectionHolder(), ctx, ctx.GetInput("connection"));
                Console.WriteLine(ctx.GetOutputItem());
            }
            else if (target is string)
            {
                DataAccess.SelectCommand.ExecuteSelect(new DataAccess.ConnectionHolder(), ctx, ctx.GetInput("connection"));
            }
            else
            {
                // The engine runs an operation with the defaults of its Info(), and a formatter on
                // "value" and each "param" in order, into the output's "value".
                engine.Call(args[0]);
                if (target is RSBFormatter) Console.WriteLine(ctx.GetOutputItem().GetAttr("value"));
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("error: " + e.Message);
            return 1;
        }
    }
}
