/*
 * Contract for turning the rows of a SqlDataReader into snapshot items, given a source string.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

internal interface ISqlRowReader
{
    List<SnapshotItem> ReadEntries(SqlDataReader reader, string source);
}
