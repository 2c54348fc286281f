/*
 * Enumerations for the product edition, the report content kind (DDL or DML) and the SQL Server
 * version.
 */
namespace SQLCRLib
{
    public enum EditionType
    {
        FreeEdition = 0,
        FullEdition = 1
    }

    public enum ReportContentType
    {
        DDL = 0,
        DML = 1
    }

    public enum ServerType
    {
        Other = 0,
        MSSQL2005 = 1,
        MSSQL2000 = 2
    }
}
