/*
 * Marks the Remote Connector settings of QuickBooksConnectionStringBuilder (Password, URL, User)
 * as ones a property grid shows. It carries no value of its own.
 */
namespace System.Data.RSSBus.QuickBooks {
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class MyBrowsableAttribute : Attribute {
  }
}
