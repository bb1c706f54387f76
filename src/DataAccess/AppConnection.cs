/*
 * A DataSession whose Initialize step is a single call to the base class's tG.
 */
namespace DataAccess
{
    internal sealed class AppConnection : DataSession
    {
        public AppConnection(string name, string appRoot, string appBin) : base(name, appRoot, appBin)
        {
        }

        protected internal override void Initialize()
        {
            this.tG();
        }
    }
}
