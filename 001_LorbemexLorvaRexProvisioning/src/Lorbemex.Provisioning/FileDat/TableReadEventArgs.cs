using System;
using System.Data;

namespace Lorbemex.Provisioning.FileDat
{
    /// <summary>
    /// Una tabella letta da un file .dat, con gli argomenti passati al FileDatReader.
    /// </summary>
    public class TableReadEventArgs : EventArgs
    {
        private readonly object arguments;
        private readonly DataTable table;

        public TableReadEventArgs(object arguments, DataTable table)
        {
            this.arguments = arguments;
            this.table = table;
        }

        public object Arguments
        {
            get { return arguments; }
        }

        /// <summary>
        /// La tabella; TableName è la tabella di destinazione.
        /// </summary>
        public DataTable Table
        {
            get { return table; }
        }
    }
}
