/*
 * Read-write properties shared by result records; BaseResult declares every one of them with the
 * same name and type.
 */
using System;
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IBaseResult
    {
        string Id { get; set; }

        string BatchName { get; set; }

        string BatchID { get; set; }

        DateTime Timestamp { get; set; }

        bool IsPending { get; set; }

        List<string> Barcode { get; set; }

        string Operator { get; set; }

        string StringLocation { get; set; }
    }
}
