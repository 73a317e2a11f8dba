/*
 * SQL text for the three tables: @pn statements go to SQLiteSingleton as bound parameters, while
 * {n} statements are filled by string.Format, so their values become part of the SQL text.
 */
namespace AutoWriteTechnic.Public
{
    //模板 PTechnicCategory，主题 PTecTitle，技术要求 PTec；{n} 依 MainViewModel 中 string.Format 的参数顺序，@pn 依 InsertData/UpdateData 的参数顺序
    public static class SQLConst
    {
        public const string DBNAME = "Technic.db";

        //新库的表结构
        public const string SQL_CREATE_TABLES =
            "create table PTechnicCategory(id integer, CategoryName text);" +
            "create table PTecTitle(id integer, title text, CateID integer);" +
            "create table PTec(id integer, titleid integer, content text, CateID integer, useorder integer default 0);";

        /// <summary>
        /// The schema above declares no keys or constraints, so nothing in the database stops
        /// duplicate ids.
        /// </summary>
        public const string SQL_SELECT_PTECHNICCATEGORY = "select id, CategoryName from PTechnicCategory";
        public const string SQL_INSERT_PTECHNICCATEGORY = "insert into PTechnicCategory(id, CategoryName) values(@p0, @p1)";
        public const string SQL_DELETE_PTECHNICCATEGORY = "delete from PTechnicCategory where id = {0}";

        /// <summary>
        /// SQL_DELETE_PTECTITLE_ID below has no {1}, so its string.Format still takes three
        /// arguments and drops the middle one; for example, (1, title, 0) gives delete from
        /// PTecTitle where id = 1 and CateID = 0.
        /// </summary>
        public const string SQL_SELECT_PTECTITLE = "select id, title, CateID from PTecTitle";
        //(id, title, CateID)
        public const string SQL_INSERT_PTECTITLE = "insert into PTecTitle(id, title, CateID) values(@p0, @p1, @p2)";
        //(title, id, CateID)
        public const string SQL_UPDATE_PTECTITLE = "update PTecTitle set title = @p0 where id = @p1 and CateID = @p2";
        //(id, title, CateID)
        public const string SQL_DELETE_PTECTITLE_ID = "delete from PTecTitle where id = {0} and CateID = {2}";
        //(CateID)
        public const string SQL_DELETE_PTECTITLE = "delete from PTecTitle where CateID = {0}";

        /// <summary>
        /// Requirement ids repeat across subjects and templates (id 0 exists under titleid 0 in
        /// CateID 0 and in CateID 1), so the statements for one row or a list of rows also filter
        /// on titleid and CateID. max(id) yields NULL for a subject without rows, the insert leaves
        /// useorder at its default 0, and the {0} of SQL_DELETE_PTECMULTI must be a parenthesised
        /// list such as (0,1).
        /// </summary>
        public const string SQL_SELECT_PTEC = "select id, titleid, content, CateID, useorder from PTec";
        //(titleid, CateID)
        public const string SQL_SELECT_MAXIDPTEC = "select max(id) from PTec where titleid = {0} and CateID = {1}";
        //(id, titleid, content, CateID)
        public const string SQL_INSERT_PTEC = "insert into PTec(id, titleid, content, CateID) values(@p0, @p1, @p2, @p3)";
        //(content, id, titleid, CateID)
        public const string SQL_UPDATE_PTEC_CONTENT = "update PTec set content = @p0 where id = @p1 and titleid = @p2 and CateID = @p3";
        //(content, useorder, id, titleid, CateID)
        public const string SQL_UPDATE_PTEC_EDIT = "update PTec set content = @p0, useorder = @p1 where id = @p2 and titleid = @p3 and CateID = @p4";
        //(useorder, id, titleid, CateID)
        public const string SQL_UPDATE_PTEC_ORDER = "update PTec set useorder = {0} where id = {1} and titleid = {2} and CateID = {3}";
        //("(1,2,…)", titleid, CateID)
        public const string SQL_DELETE_PTECMULTI = "delete from PTec where id in {0} and titleid = {1} and CateID = {2}";
        //(CateID, id, titleid)
        public const string SQL_DELETE_PTEC_ID = "delete from PTec where CateID = {0} and id = {1} and titleid = {2}";
        //(CateID, titleid)
        public const string SQL_DELETE_PTEC_TITLE = "delete from PTec where CateID = {0} and titleid = {1}";
        //(CateID)
        public const string SQL_DELETE_PTEC = "delete from PTec where CateID = {0}";
    }
}
