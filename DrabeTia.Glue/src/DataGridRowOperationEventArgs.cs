/*
 * Carries the security and the operation chosen on one grid row to event handlers.
 */
using System;
using Privotec.Core;

namespace DrabeTia.Glue;

public class DataGridRowOperationEventArgs : EventArgs
{
    public Security Security;
    public DataGridRowOperation DataGridRowOperation;
}

/// <summary>
/// 表格行操作；调用方不用其成员
/// </summary>
public enum DataGridRowOperation
{
}
