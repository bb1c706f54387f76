/*
 * Runs the example program's Main by reflection with a Query command on a new temporary database,
 * capturing the console to check that the pushed item prints its answer column as "answer = 42".
 */
using System;
using System.IO;
using System.Reflection;

public class ExampleTests
{
    [Fact]
    public void TheHostAppliesTheDefaultsOfInfo()
    {
        string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
        MethodInfo main = Type.GetType("Program, example").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Assert.Equal(0, main.Invoke(null, new object[] { new[] { "Query", "database=" + db, "query=SELECT 6*7 AS answer" } }));
        }
        finally
        {
            // Restoring the console in finally keeps later tests from writing into this
            // StringWriter even when Main throws.
            Console.SetOut(console);
        }
        Assert.Contains("answer = 42", output.ToString());
    }
}
