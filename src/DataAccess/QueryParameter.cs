/*
 * Holds one statement parameter: a DbType, a value normalised for that type when the parameter is
 * built, and an optional name. ConvertValue parses the value's text form into the CLR type
 * matching the DbType. DbSession.Execute later reads these through the getters when binding.
 */
using System;
using System.Data;
namespace DataAccess {
    public class QueryParameter {
        private DbType dbType;
        private object value;
        private string name;
        public QueryParameter(DbType dbType, object value) {
            this.dbType = dbType;
            this.value = ConvertValue(dbType, value);
        }
        /// <summary>
        /// Parsing is best-effort: if the ToString text does not parse, the exception is swallowed
        /// and the original value is kept. So Int32 with "42" stores 42, but "abc" stays the string
        /// "abc". DbTypes not listed, such as String, pass through unchanged, and null stays null.
        /// </summary>
        private object ConvertValue(DbType dbType, object value) {
            if (value == null) {
                return null;
            }
            try {
                switch (dbType) {
                // UInt16 and UInt32 are both stored as uint, and this case returns at once instead
                // of breaking.
                case DbType.UInt16:
                case DbType.UInt32:
                    return uint.Parse(value.ToString());
                case DbType.UInt64:
                    value = ulong.Parse(value.ToString());
                    break;
                case DbType.Boolean:
                    // Booleans are stored as 1 or 0, parsed from text such as "True" or "false".
                    value = bool.Parse(value.ToString()) ? 1 : 0;
                    break;
                case DbType.Byte:
                case DbType.Int16:
                case DbType.Int32:
                case DbType.SByte:
                    // Byte, Int16 and SByte are stored as int too; a bool value becomes 1 or 0
                    // without parsing.
                    if (value is bool) {
                        value = (bool)value ? 1 : 0;
                    } else {
                        value = int.Parse(value.ToString());
                    }
                    break;
                case DbType.Int64:
                    value = long.Parse(value.ToString());
                    break;
                case DbType.Single:
                    value = float.Parse(value.ToString());
                    break;
                case DbType.Double:
                    value = double.Parse(value.ToString());
                    break;
                case DbType.Decimal:
                    value = decimal.Parse(value.ToString());
                    break;
                case DbType.DateTime:
                    value = DateTime.Parse(value.ToString());
                    break;
                case DbType.Time:
                    value = TimeSpan.Parse(value.ToString());
                    break;
                }
            } catch (Exception) {
            }
            return value;
        }
        public DbType GetDbType() {
            return dbType;
        }
        public object GetValue() {
            return value;
        }
        public string GetName() {
            return name;
        }
        public void SetName(string name) {
            this.name = name;
        }
        /// <summary>
        /// A null or empty name counts as absent, so Execute numbers the parameter instead.
        /// </summary>
        public bool HasName() {
            return name != null && name.Length > 0;
        }
    }
}
