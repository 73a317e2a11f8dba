/*
 * Checks the SQL constants against SQLiteSingleton on a throwaway database: each test gets its own
 * temp file, seeded by the constructor and deleted by Dispose, since xUnit builds a new class
 * instance for each test. Rows are read back, joined into strings and sorted, so the assertions
 * ignore row order.
 */
using AutoWriteTechnic.Public;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace AutoWriteTechnic.Tests
{
    // The data rules MainViewModel's commands rest on, called as MainViewModel calls them,
    // on a new database that SQLiteSingleton creates from the schema.
    public class DataRulesTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid name means the file does not exist yet, so the first call creates the
        /// tables.
        /// </summary>
        private readonly string dbSource = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly SQLiteSingleton sqlite = SQLiteSingleton.GetInstance();

        public DataRulesTests()
        {
            // as ImportCommand writes two templates; template 0 subject 1 holds a picked requirement with id 1
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTECHNICCATEGORY, 0, "甲");
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTECTITLE, 0, "一般要求", 0);
            // Arguments follow the column order of the insert (id, titleid, content, CateID);
            // useorder is left at its default of 0.
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTEC, 0, 0, "未注倒角C1", 0);
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTEC, 1, 0, "去毛刺", 0);
            // Quotes in titles and contents travel as bound parameters, without escaping.
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTECTITLE, 1, "热处理'调质'", 0);
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTEC, 1, 1, "调质'HB220'", 0);
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTECHNICCATEGORY, 1, "乙");
            // Template 1 reuses subject id 0 and requirement ids 0 and 1, so ids are unique only
            // within a subject and template.
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTECTITLE, 0, "一般要求", 1);
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTEC, 0, 0, "锐边倒钝", 1);
            sqlite.InsertData(dbSource, SQLConst.SQL_INSERT_PTEC, 1, 0, "表面发黑", 1);
        }

        public void Dispose()
        {
            File.Delete(dbSource);
        }

        private List<DataRow> Rows(string sql)
        {
            return sqlite.SelectData(dbSource, sql).Tables[0].Rows.Cast<DataRow>().ToList();
        }

        // (id, titleid, CateID, content, useorder) of every requirement, as FillCategory reads them
        private List<string> Details()
        {
            // Integer columns come back as Int64, hence Convert.ToInt32 before formatting.
            return Rows(SQLConst.SQL_SELECT_PTEC).Select(dr =>
                $"{Convert.ToInt32(dr["id"])},{Convert.ToInt32(dr["titleid"])},{Convert.ToInt32(dr["CateID"])},{dr["content"]},{Convert.ToInt32(dr["useorder"])}")
                .OrderBy(x => x).ToList();
        }

        private object MaxId(int titleid, int cateid)
        {
            // max() always yields one row, so [0][0] exists even when the subject has no
            // requirements.
            return Rows(string.Format(SQLConst.SQL_SELECT_MAXIDPTEC, titleid, cateid))[0][0];
        }

        [Fact]
        public void ImportedTemplatesLoadBack()
        {
            Assert.Equal(new[] { "0,甲", "1,乙" },
                Rows(SQLConst.SQL_SELECT_PTECHNICCATEGORY).Select(dr => $"{Convert.ToInt32(dr["id"])},{dr["CategoryName"]}").OrderBy(x => x));
            Assert.Equal(new[] { "0,一般要求,0", "0,一般要求,1", "1,热处理'调质',0" },
                Rows(SQLConst.SQL_SELECT_PTECTITLE).Select(dr => $"{Convert.ToInt32(dr["id"])},{dr["title"]},{Convert.ToInt32(dr["CateID"])}").OrderBy(x => x));
            Assert.Equal(new[] { "0,0,0,未注倒角C1,0", "0,0,1,锐边倒钝,0", "1,0,0,去毛刺,0", "1,0,1,表面发黑,0", "1,1,0,调质'HB220',0" }, Details());

            // AddOriTitle numbers after the largest id of the subject
            Assert.Equal(1, Convert.ToInt32(MaxId(1, 0)));
            // A subject with no requirements gives DBNull, not 0, so callers must handle that case
            // before numbering a new requirement.
            Assert.Equal(DBNull.Value, MaxId(2, 0));
        }

        [Fact]
        public void EachUpdateTouchesOnlyItsRow()
        {
            // Addresses id 1 of subject 0 in template 0; id 1 exists in three rows, yet only one
            // row changes.
            Assert.Equal(1, sqlite.UpdateData(dbSource, SQLConst.SQL_UPDATE_PTEC_CONTENT, "去毛刺，'锐边'倒钝", 1, 0, 0));
            // Same id and subject in template 1: content and useorder change together.
            Assert.Equal(1, sqlite.UpdateData(dbSource, SQLConst.SQL_UPDATE_PTEC_EDIT, "表面镀锌", 5, 1, 0, 1));
            // The list form returns the sum over its statements, one row each here: useorder 3 for
            // (1,1,0) and useorder 2 for (0,0,0).
            Assert.Equal(2, sqlite.UpdateData(dbSource, new List<string>
            {
                string.Format(SQLConst.SQL_UPDATE_PTEC_ORDER, 3, 1, 1, 0),
                string.Format(SQLConst.SQL_UPDATE_PTEC_ORDER, 2, 0, 0, 0)
            }));
            // Renames subject 0 of template 1 only; subject 0 of template 0 keeps its title.
            Assert.Equal(1, sqlite.UpdateData(dbSource, SQLConst.SQL_UPDATE_PTECTITLE, "技术条件", 0, 1));

            Assert.Equal(new[] { "0,0,0,未注倒角C1,2", "0,0,1,锐边倒钝,0", "1,0,0,去毛刺，'锐边'倒钝,0", "1,0,1,表面镀锌,5", "1,1,0,调质'HB220',3" }, Details());
            Assert.Equal(new[] { "一般要求", "技术条件", "热处理'调质'" }, Rows(SQLConst.SQL_SELECT_PTECTITLE).Select(dr => dr["title"].ToString()).OrderBy(x => x));

            // one transaction: a failing statement leaves the list's earlier ones undone
            Assert.ThrowsAny<Exception>(() => sqlite.UpdateData(dbSource, new List<string>
            {
                string.Format(SQLConst.SQL_UPDATE_PTEC_ORDER, 9, 0, 0, 1),
                "update PTec set nosuchcolumn = 1"
            }));
            // The useorder of 9 that the first statement set on (0,0,1) was rolled back.
            Assert.Contains("0,0,1,锐边倒钝,0", Details());
        }

        [Fact]
        public void DeletesKeepTheOtherRows()
        {
            // DeleteCommand: the selected requirements of the current subject
            sqlite.DeleteData(dbSource, string.Format(SQLConst.SQL_DELETE_PTECMULTI, "(0,1)", 0, 0));
            // Ids 0 and 1 leave subject 0 of template 0 only; the rows of template 1 with those
            // ids stay.
            Assert.Equal(new[] { "0,0,1,锐边倒钝,0", "1,0,1,表面发黑,0", "1,1,0,调质'HB220',0" }, Details());

            // PpcgDeleteCommand: a subject and its requirements
            sqlite.DeleteData(dbSource, string.Format(SQLConst.SQL_DELETE_PTECTITLE_ID, 1, "热处理'调质'", 0));
            // The delete above got the title as an unused middle argument and removed subject 1 of
            // template 0 by id and CateID; this line removes that subject's requirement (1,1,0).
            sqlite.DeleteData(dbSource, string.Format(SQLConst.SQL_DELETE_PTEC_TITLE, 0, 1));
            Assert.Equal(new[] { "0,0", "0,1" }, Rows(SQLConst.SQL_SELECT_PTECTITLE).Select(dr => $"{dr["id"]},{dr["CateID"]}").OrderBy(x => x));
            Assert.Equal(new[] { "0,0,1,锐边倒钝,0", "1,0,1,表面发黑,0" }, Details());

            // DelCateCommand: a template with its subjects and requirements
            sqlite.DeleteData(dbSource, string.Format(SQLConst.SQL_DELETE_PTEC, 1));
            // Three separate calls, each with its own connection, not one transaction.
            sqlite.DeleteData(dbSource, string.Format(SQLConst.SQL_DELETE_PTECTITLE, 1));
            sqlite.DeleteData(dbSource, string.Format(SQLConst.SQL_DELETE_PTECHNICCATEGORY, 1));
            Assert.Equal(new[] { "甲" }, Rows(SQLConst.SQL_SELECT_PTECHNICCATEGORY).Select(dr => dr["CategoryName"].ToString()));
            Assert.Equal(new[] { "0,0" }, Rows(SQLConst.SQL_SELECT_PTECTITLE).Select(dr => $"{dr["id"]},{dr["CateID"]}"));
            // Template 0 lost its requirements to the earlier deletes, and the requirements of
            // template 1 went with its CateID.
            Assert.Empty(Details());
        }
    }
}
