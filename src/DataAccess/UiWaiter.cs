/*
 * Waits a while for an event that Qbconnector marshalled onto its InvokeThrough control's thread.
 */
using System.Threading;

namespace DataAccess
{
    public static class UiWaiter
    {
        public static void Wait(object owner, int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
