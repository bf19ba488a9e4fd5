/*
 * Event data pairing a Security with the DataGridRowOperation applied to its row.
 */
using System;
using Privotec.Core;

namespace DrabeTia.Glue
{
    public class DataGridRowOperationEventArgs : EventArgs
    {
        public Security Security;
        public DataGridRowOperation DataGridRowOperation;
    }
}
