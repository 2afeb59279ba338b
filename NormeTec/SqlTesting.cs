/*
 * Times repeated statements against the local SQL Server table t_test through SQLSqlServer, which
 * opens and closes its connection on every call. startTesting inserts rows with ids 0 to 10000 and
 * names str0, str1 and so on. startTestingUpdate rewrites the names of ids 0 to 100 and then
 * deletes every row in t_test. The first call of each loop is left out of the summed times, and
 * the sums are not returned.
 */
using System;
using System.Linq;
using System.Data.SqlClient;


namespace NormeTec
{
    public class SqlTesting
    {
        SQLSqlServer DoNormeTec = new SQLSqlServer();


        public void startTesting()
        {

            

            int testTime = 10000+1;
            double totalMessTime = 0;

            string sql = "insert into t_test values({0},'{1}')";
            for (int lp = 0; lp < testTime; lp++)
            {
                DateTime dt = DateTime.Now;
                DoNormeTec.SendWithNoReceipt(string.Format(sql,lp,"str"+lp));
                TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - dt.Ticks);
                if (lp != 0)
                {
                    totalMessTime = totalMessTime + ts.Milliseconds;
                }
            }
        }

        public void startTestingUpdate()
        {
            int testTime = 100 + 1;
            int totalMessTime = 0;
            string sql = "update  t_test set id={0},name='{1}' where id={0}";
            for (int lp = 0; lp < testTime; lp++)
            {
                DateTime dt = DateTime.Now;
                DoNormeTec.SendWithNoReceipt(string.Format(sql, lp, "strf" + lp));
                TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - dt.Ticks);
                if (lp != 0)
                {
                    totalMessTime = totalMessTime + ts.Milliseconds;
                }
            }
            DoNormeTec.SendWithNoReceipt("delete from t_test");

        }
    }
}
