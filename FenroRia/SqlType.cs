/*
 * Kinds of SQL statement a client may send, plus none and errorSQLType.
 */
namespace FenroRia
{
    /// <summary>
    /// 客户端SQL语句的类型（getTegName）
    /// </summary>
    internal enum SqlType
    {
        none,
        update,
        delete,
        insert,
        alter,
        create,
        errorSQLType,
    }
}
