/*
 * Runs one select request: it obtains an engine for the connection string and executes the query
 * input with its parameters, optionally adding hidden key columns. It then writes the results and
 * releases the query and the engine afterwards.
 */
using System;
using RSSBus;

namespace DataAccess
{
    internal class SelectCommand
    {
        /// <summary>
        /// Select data from QuickBooks table.
        /// </summary>
        public static void ExecuteSelect(ConnectionHolder ls, RSBContext ctx, string conn)
        {
            DataSession engine = null;
            CommandBase qr = null;
            try
            {
                engine = QueryHelper.GetConnection(conn, ctx);
                ls.AddWrapper(engine);
                engine.Open();
                string l = ctx.GetInput("query");
                var query = QueryHelper.BuildParameters(ctx);// Get all parameters together

                // When includepks is true, the same hidden list is filled by the query step and
                // passed to the output step, so the added keys are flagged hidden.
                bool Pks = RSBUtils.GetAsBool(ctx.GetInput("includepks"));
                ObjectList hiddens = null;
                if (Pks)
                {
                    hiddens = new ObjectList();
                    qr = QueryHelper.ExecuteQueryWithKeys(engine, l, query, 1, hiddens);
                }
                else
                {
                    qr = QueryHelper.ExecuteQuery(engine, l, query, 1);
                }
                QueryHelper.WriteTableOutput(qr, ctx, hiddens);
            }
            catch (Exception e)
            {
                throw new RSBException("select", e.Message);
            }
            finally
            {
                // Cleanup errors are discarded, including the one raised when engine is still null
                // because GetConnection failed, so the original exception reaches the caller. The
                // engine is released even when closing the result fails.
                try
                {
                    try
                    {
                        if (qr != null) qr.Close();
                    }
                    finally
                    {
                        engine.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
