/*
 * Stand-in for the OLE DB parameter collection: parameters in the order they were added, found by
 * name for their values.
 */
using System.Collections.Generic;

namespace System.Data.OleDb
{
    public class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

        public OleDbParameter this[string name]
        {
            get
            {
                OleDbParameter parameter = Items.Find(p => p.ParameterName == name);
                if (parameter == null)
                    throw new IndexOutOfRangeException(string.Format("No parameter named {0}.", name));
                return parameter;
            }
        }

        /// <summary>
        /// This stub adds a null parameter as it is, whereas the OLE DB collection throws
        /// ArgumentNullException.
        /// </summary>
        public OleDbParameter Add(OleDbParameter parameter)
        {
            Items.Add(parameter);
            return parameter;
        }

        public OleDbParameter AddWithValue(string name, object value)
        {
            OleDbParameter parameter = Add(new OleDbParameter(name, OleDbType.VarChar));
            parameter.Value = value;
            return parameter;
        }

        public void Clear()
        {
            Items.Clear();
        }
    }
}
