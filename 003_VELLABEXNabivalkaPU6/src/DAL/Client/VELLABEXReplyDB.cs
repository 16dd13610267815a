/*
 * Loads the reply stored for a report, together with its messages. LoadFromDB reads the first
 * tblVELLABEXReply row for the report id and maps its id, status and date. It then calls
 * LoadMessagesFromDB, which fills the reply's Messages dictionary keyed by the order number of the
 * report row each message refers to.
 */
using VELLABEX.Domain.PU6.DTO;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class VELLABEXReplyDB : BaseDB
    {
        /// <summary>
        /// Returns null when the report has no reply row; if several rows exist, only the first one
        /// read is used.
        /// </summary>
        public VELLABEXReply LoadFromDB(int reportID)
        {
            VELLABEXReply reply = null;
            // Загружаем подтверждение
            string query = @"select vellabexReplyID, vellabexReportID, vellabexStatus, payerID,formDate from tblVELLABEXReply where vellabexReportID = " + reportID;
            using (SQLiteCommand cmd = new SQLiteCommand(query, BaseDB.GetConnection()))
            {
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    reply = new VELLABEXReply();

                    reply.ReplyId = Convert.ToInt32(reader.GetDecimal(0));
                    reply.ReportId = Convert.ToInt32(reader.GetDecimal(1));
                    // Status has two outcomes here: only a stored value equal to
                    // ReplyStatusEnum.ERROR maps to ERROR, and every other stored number maps to
                    // OK.
                    reply.Status = Convert.ToInt32(reader.GetInt16(2)) == Convert.ToInt32(ReplyStatusEnum.ERROR)
                                ? ReplyStatusEnum.ERROR : ReplyStatusEnum.OK;
                    // A NULL formDate becomes DateTime.MinValue; any other value goes through
                    // Convert.ToDateTime.
                    reply.Date = reader.IsDBNull(4) ? DateTime.MinValue : Convert.ToDateTime(reader.GetValue(4));
                    LoadMessagesFromDB(reply);
                }
                reader.Close();
            }
            return reply;
        }

        /// <summary>
        /// Collects the reply's messages into reply.Messages. rowNum keeps its previous value when
        /// ORDERNUM is NULL, and SQLite sorts NULLs first in ascending order, so messages with no
        /// matching report row come first and are grouped under key 0.
        /// </summary>
        private void LoadMessagesFromDB(VELLABEXReply reply)
        {
            const string query = @"
SELECT row.ORDERNUM, rm.MESSAGE 
FROM tblVELLABEXReply AS reply
INNER JOIN 
  tblVELLABEXReplyMessage AS rm ON reply.vellabexReplyId = rm.vellabexReplyId
LEFT OUTER JOIN 
  tblVELLABEXReportRow AS row ON row.vellabexReportRowId = rm.vellabexRowId 
WHERE (reply.vellabexReplyId = @ReplyId)
ORDER BY row.orderNum";
            using (SQLiteCommand cmd = new SQLiteCommand(query, GetConnection()))
            {
                cmd.Parameters.Add(CreateInputParameter("@ReplyId", DbType.Int32, reply.ReplyId));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    int rowNum = 0;
                    string msg = "";
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                            rowNum = reader.GetInt32(0);
                        msg = reader.GetString(1);
                        // Repeated keys concatenate with no separator; for example, messages "A"
                        // then "B" for row 3 give "AB".
                        if (reply.Messages.ContainsKey(rowNum))
                            reply.Messages[rowNum] += msg; // Объединяем сообщения, отображаемые в одной ячейке.
                        else reply.Messages.Add(rowNum, msg);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a status to its stored integer, accepting only OK and ERROR and throwing a
        /// plain Exception for any other enum value.
        /// </summary>
        private int ReplyStatusToDB(ReplyStatusEnum status)
        {
            switch (status)
            {
                case ReplyStatusEnum.OK:
                case ReplyStatusEnum.ERROR:
                    return Convert.ToInt32(status);
                default:
                    throw new Exception();
            }
        }
    }
}
