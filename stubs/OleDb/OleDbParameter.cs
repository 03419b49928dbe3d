/*
 * Stand-in for the OLE DB parameter: a name and a value bound by position. SQLite keeps each
 * value's own type, so the OLE DB type is only taken.
 */
namespace System.Data.OleDb
{
    public enum OleDbType
    {
        VarChar,
        Decimal,
        Date
    }

    public class OleDbParameter
    {
        public OleDbParameter(string name, OleDbType type)
        {
            ParameterName = name;
        }

        internal string ParameterName { get; private set; }

        public object Value { get; set; }
    }
}
