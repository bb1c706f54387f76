/*
 * The property-grid editor of Qbconnector.About, which only shows its fixed text.
 */
using System.Drawing.Design;

namespace System.Data.RSSBus.QuickBooks {
    public class AboutQbconnectorTypeEditor : UITypeEditor {
    }
}
