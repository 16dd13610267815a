/*
 * Refreshes a local SQLite database from protobuf data. Each table is emptied and refilled with
 * the records that ProtobufHelper.ReadDataFromFile returns, and a few SQL updates then normalize
 * the loaded values. WriteDataToSqlite is the single entry point. It opens the shared connection,
 * sets the journal mode, and runs the payer, average-salary, report, PU6 and person loads inside
 * one transaction, so the whole refresh commits or rolls back as a unit. The section loaders share
 * one command for table deletes, while each Write method builds its own positional insert command
 * on the same connection. Order matters: a table is cleared before it is filled, and fix-up
 * updates and import dates run only after the rows they read or change are in place.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using VELLABEX.Domain.Protobuf;
using VELLABEX.Domain.Protobuf.ProtoModel;

namespace VELLABEX.Nabivalka.PU6.Utils
{
    /// <summary>
    /// Holds one connection for one refresh. WriteDataToSqlite disposes that connection in its
    /// finally block, so an instance serves a single call.
    /// </summary>
    public class SqLiteDataWriter
    {
        /// <summary>
        /// The Data Source is a relative path, so pu6.sqlite3 is resolved against the process
        /// working directory. The connection object is created with the instance but is not opened
        /// until WriteDataToSqlite runs.
        /// </summary>
        private readonly SQLiteConnection _dbConnection = new SQLiteConnection("Data Source=pu6.sqlite3;Version=3;");

        /// <summary>
        /// Entry point for the whole refresh. The connection is opened here and disposed at the end
        /// whether the load succeeds or fails.
        /// </summary>
        public void WriteDataToSqlite()
        {
            try
            {
                _dbConnection.Open();

                // This one command is passed to every section loader, where ClearTable reuses it
                // for its delete statements. Its CommandText is therefore overwritten many times
                // during a run.
                SQLiteCommand cmd = _dbConnection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // Issued before BeginTransaction, so the journal setting is already in effect for
                // the connection when the transaction's writes happen.
                cmd.CommandText = @"PRAGMA journal_mode = DELETE;";
                cmd.ExecuteNonQuery();

                // SQLite transactions belong to the connection, so every statement below runs
                // inside this one, including commands created before it. If any step throws,
                // Commit is skipped and disposing the transaction rolls back all deletes and
                // inserts, leaving the file's previous contents.
                using (SQLiteTransaction trans = _dbConnection.BeginTransaction())
                {              
                    // Sections run in this order: payers, salaries, reports, PU6 data, then
                    // persons. Within a section, later steps depend on tables written by earlier
                    // ones, as described on each loader.
                    WritePayerData(cmd);
                    WriteAVGSalaryData(cmd);
                    WriteReportsData(cmd);
                    WritePU6Data(cmd);
                    WritePersonData(cmd);

                    trans.Commit();
                }
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                // Callers receive a System.Exception whose Message is the original message,
                // whatever type the original exception had.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Disposal closes the connection on both the success and the failure path. After
                // this, the field cannot be opened again by this instance.
                _dbConnection.Dispose();
            }
        }

        /// <summary>
        /// Reads the payer records before clearing tblPayer, then inserts them. A failing read
        /// therefore happens before this table's delete runs.
        /// </summary>
        private void WritePayerData(SQLiteCommand cmd)
        {
            List<TBLPAYER> payerData = ProtobufHelper.ReadDataFromFile<TBLPAYER>(false);
            ClearTable(cmd, "tblPayer");
            WriteTblPayer(payerData);
        }

        /// <summary>
        /// Same read, clear, insert sequence for tblAverageSalary.
        /// </summary>
        private void WriteAVGSalaryData(SQLiteCommand cmd)
        {
            List<TBLAVERAGESALARY> avgSalaryData = ProtobufHelper.ReadDataFromFile<TBLAVERAGESALARY>(false);
            ClearTable(cmd, "tblAverageSalary");
            WriteTblAvgSalary(avgSalaryData);
        }

        /// <summary>
        /// Loads the four report tables with the read, clear, insert pattern, then rebuilds the
        /// addition table and applies the row fix-ups. The fix-ups read and change only rows
        /// inserted in this call, because each table was cleared first.
        /// </summary>
        private void WriteReportsData(SQLiteCommand cmd)
        {
            List<TBLPPSREPORTROW> vellabexReportRowData = ProtobufHelper.ReadDataFromFile<TBLPPSREPORTROW>(false);
            ClearTable(cmd, "tblVELLABEXReportRow");
            WriteTblVELLABEXReportRow(vellabexReportRowData);

            List<TBLPPSREPORT> vellabexReportData = ProtobufHelper.ReadDataFromFile<TBLPPSREPORT>(false);
            ClearTable(cmd, "tblVELLABEXReport");
            WriteTblVELLABEXReport(vellabexReportData);

            List<TblVELLABEXReply> vellabexReplyData = ProtobufHelper.ReadDataFromFile<TblVELLABEXReply>(false);
            ClearTable(cmd, "tblVELLABEXReply");
            WriteTblVELLABEXReply(vellabexReplyData);

            List<TBLPPSREPLYMESSAGE> vellabexReplyMessageData = ProtobufHelper.ReadDataFromFile<TBLPPSREPLYMESSAGE>(false);
            ClearTable(cmd, "tblVELLABEXReplyMessage");
            WriteTblVELLABEXReplyMessage(vellabexReplyMessageData);

            // tblVELLABEXReportAddition gets no protobuf data. It is emptied here and refilled
            // from the report IDs just inserted, so this must come after WriteTblVELLABEXReport.
            ClearTable(cmd, "tblVELLABEXReportAddition");
            InsertImportDateForReports();
            // The two row updates and the tariff rounding must follow WriteTblVELLABEXReportRow.
            // Run earlier, they would act on a table that was just emptied.
            UpdateComplexDoctorCodeForReportRows();
            UpdateOkrbProfessionSubCodeForReportRows();
            RoundTariffs("tblVELLABEXReportRow");
        }

        /// <summary>
        /// Loads packs, payments, declarations, activity periods and contributions. Three tables
        /// also have a second, chunked source. For those, ClearTable runs once, before the main
        /// data, and the chunk is appended without clearing. A ClearTable placed between the two
        /// writes would wipe the main rows.
        /// </summary>
        private void WritePU6Data(SQLiteCommand cmd)
        {           
            // Runs first in this section. It resets the stored parameters but keeps the rows of
            // tblPU6Param.
            ClearPU6Params();

            List<TBLPU6PACK> pu6PackData = ProtobufHelper.ReadDataFromFile<TBLPU6PACK>(false);
            ClearTable(cmd, "tblPU6Pack");
            WriteTblPU6Pack(pu6PackData);

            List<TBLASURPAID> asurPaidData = ProtobufHelper.ReadDataFromFile<TBLASURPAID>(false);
            ClearTable(cmd, "tblASURPaid");
            WriteTblASURPaid(asurPaidData);

            List<tblPU6> pu6Data = ProtobufHelper.ReadDataFromFile<tblPU6>(false); // Основные данные
            ClearTable(cmd, "tblPU6");
            WriteTblPU6(pu6Data);

            // Passing true to ReadDataFromFile returns the chunk described in the inline comment,
            // and its rows are added on top of the main data. An ID present in both sets yields
            // either a second row or a constraint error that rolls back the whole run, depending
            // on the table definition.
            List<tblPU6> pu6WorkDataParts = ProtobufHelper.ReadDataFromFile<tblPU6>(true); // Чанк рабочих данных
            WriteTblPU6(pu6WorkDataParts);


            List<TBLPU6ACTIVITYPERIOD> actPeriodData = ProtobufHelper.ReadDataFromFile<TBLPU6ACTIVITYPERIOD>(false); // Основные данные
            ClearTable(cmd, "tblPU6ActivityPeriod");
            WriteTblActivityPeriod(actPeriodData);

            List<TBLPU6ACTIVITYPERIOD> actPeriodWorkDataParts = ProtobufHelper.ReadDataFromFile<TBLPU6ACTIVITYPERIOD>(true); // Чанк рабочих данных
            WriteTblActivityPeriod(actPeriodWorkDataParts);


            List<TBLPU6CONTRIBUTION> contribData = ProtobufHelper.ReadDataFromFile<TBLPU6CONTRIBUTION>(false); // Основные данные
            ClearTable(cmd, "tblPU6Contribution");
            WriteTblContribution(contribData);

            List<TBLPU6CONTRIBUTION> contribWorkDataParts = ProtobufHelper.ReadDataFromFile<TBLPU6CONTRIBUTION>(true); // Чанк рабочих данных
            WriteTblContribution(contribWorkDataParts);

            // Runs after both tblPU6 writes, so the flag is recomputed for rows from the main data
            // and from the chunk alike.
            UpdateIsOkrbFlagInPU6();

            // Rounding for tblPU6 and tblPU6Contribution also waits until both of their sources
            // have been written.
            RoundTariffs("tblPU6");
            RoundTariffs("tblPU6Contribution");
        }

        /// <summary>
        /// Read, clear, insert for persons. SQLite table names are case-insensitive, so this casing
        /// addresses the same table as any other spelling.
        /// </summary>
        private void WritePersonData(SQLiteCommand cmd)
        {
            List<TBLPU6PERSON> personData = ProtobufHelper.ReadDataFromFile<TBLPU6PERSON>(false);
            ClearTable(cmd, "TBLPU6Person");
            WriteTblPU6Person(personData);
        }

        #region WRITE METHODS

            private void WriteTblPayer(List<TBLPAYER> payerData)
            {
                // Each Write method builds one insert command per call and reuses it for every
                // record. The ? placeholders bind by position, so the Add calls must follow the
                // column list exactly. Adding a column means adding both a ? and an Add at the
                // matching place.
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                tblPayer (payerId, unp, cShortName, FSZNREGDATE, CREGDATE, DONOTCHECKREGANDLIQDATES, LiqSolutionDate, CPAYERSTATECODE, isConclusion)
                VALUES (?,?,?,?,?,?,?,?,?)", _dbConnection);
                // An empty list inserts nothing, which leaves the table empty after the earlier
                // delete.
                foreach (TBLPAYER payer in payerData)
                {
                    // Clearing is needed because Add appends. Without it, each record's parameters
                    // would pile up behind those of the previous records.
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, payer.PayerId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, payer.UNP));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, payer.cShortName));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, payer.FSZNRegDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, payer.cRegDate));
                    // Flag-like values such as DoNotCheckRegAndLiqDates are bound as Byte, while
                    // IsConclusion below uses Int32.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Byte, payer.DoNotCheckRegAndLiqDates));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, payer.LiqSolutionDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Byte, payer.cPayerStateCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, payer.IsConclusion));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            private void WriteTblAvgSalary(List<TBLAVERAGESALARY> avgSalaryData)
            {
                // One row per (Year, Month, Value) record, in list order.
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                tblAverageSalary (Year, Month, Value)
                VALUES (?,?,?)", _dbConnection);
                foreach (TBLAVERAGESALARY avgSalary in avgSalaryData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, avgSalary.Year));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, avgSalary.Month));
                    // Currency is the DbType this class uses for money amounts such as salaries,
                    // payment sums and contributions.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, avgSalary.Value));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            private void WriteTblVELLABEXReport(List<TBLPPSREPORT> vellabexReportData)
            {
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                    tblVELLABEXReport (VELLABEXREPORTID, PAYERID, VELLABEXREPORTFORMDATE, FILENUM, VELLABEXPAYERREPORTFILEID, REPORTTYPE, 
                    XMLVERSION, PAYERDOCNUM, STARTDATE, VELLABEXREPORTNUM, ISCLOSED, PAYERDOCTYPEID, PAYERDOCDATE, VELLABEXREPORTUNLOADDATE)
                VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?)", _dbConnection);
                foreach (TBLPPSREPORT vellabexReport in vellabexReportData)
                {
                    // Same per-record rebuild of the positional parameters as in the other Write
                    // methods.
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReport.VELLABEXReportId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReport.PayerId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, vellabexReport.VELLABEXReportFormDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReport.FileNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReport.VELLABEXPayerReportFileId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReport.ReportType));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReport.XmlVersion));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReport.PayerDocNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, vellabexReport.StartDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReport.VELLABEXReportNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Byte, vellabexReport.IsClosed));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReport.PayerDocTypeId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, vellabexReport.PayerDocDate));
                    // VELLABEXReportUnloadDate is the only date in this insert bound as DateTime,
                    // so it keeps its time part. The other dates here use Date.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, vellabexReport.VELLABEXReportUnloadDate));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            private void WriteTblVELLABEXReportRow(List<TBLPPSREPORTROW> vellabexReportRowData)
            {
                // The values are stored as read. Tariff, ComplexDoctorCode and SubCode are
                // adjusted afterwards by RoundTariffs and the two update methods called from
                // WriteReportsData.
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                    tblVELLABEXReportRow (VELLABEXREPORTROWID, ORDERNUM, REASON, OKRBCODE, PAYERSUBDIVISION, SPECIALMARK, ACTIVITYTYPECODE, 
                    tariff, VELLABEXPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID, VELLABEXREPORTID, VELLABEXPROFESSIONNAME, VELLABEXREPORTNUM, 
                    VELLABEXREPORTROWNUM, PAYERID, REASONID, SUBDIVISIONCODE, SUBCODE, SPECIALMARK2, WORKPLACESAMOUNT, BEGINDATE, ENDDATE, ROWTYPE, 
                    CANCELDATE, PARENTID, DELETEDBYROW, COMPLEXDOCTORCODE, isProfessionByUse, DeletedByReportNum, payerSubdivisionId,
                    isOKRBProfession, CertificationOrderDate, CertificationOrderNum)
                VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", _dbConnection);
                // The 34 Add calls per record match the 34 columns listed in the statement.
                foreach (TBLPPSREPORTROW vellabexReportRow in vellabexReportRowData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.VELLABEXReportRowId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.OrderNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.Reason));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.OKRBCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.PayerSubDivision));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.SpecialMark));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.ActivityTypeCode));
                    // Tariff is bound as Decimal rather than Currency. RoundTariffs later reduces
                    // it to one decimal place.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Decimal, vellabexReportRow.Tariff));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.VELLABEXProfessionId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.ProfessionId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.ProfessionDetailId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.VELLABEXReportId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.VELLABEXProfessionName));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.VELLABEXReportNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.VELLABEXReportRowNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.PayerId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.ReasonId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.SubDivisionCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.SubCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.SpecialMark2));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.WorkPlacesAmount));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, vellabexReportRow.BeginDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, vellabexReportRow.EndDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.RowType));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, vellabexReportRow.CancelDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.ParentId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.DeletedByRow));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.ComplexDoctorCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Byte, vellabexReportRow.IsProfessionByUse));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.DeletedByReportNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReportRow.PayerSubDivisionId));
                    // IsOKRBProfession is bound as Boolean, while the other flags in this row use
                    // Byte.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Boolean, vellabexReportRow.IsOKRBProfession));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Date, vellabexReportRow.CertificationOrderDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReportRow.CertificationOrderNum));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            private void WriteTblVELLABEXReply(List<TblVELLABEXReply> vellabexReplyData)
            {
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                tblVELLABEXReply (VELLABEXREPLYID, VELLABEXREPORTID, VELLABEXSTATUS, PAYERID, FORMDATE)
                VALUES (?,?,?,?,?)", _dbConnection);
                // Each reply record becomes one tblVELLABEXReply row. Its message lines go to a
                // separate table, written right after this one.
                foreach (TblVELLABEXReply vellabexReply in vellabexReplyData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReply.VELLABEXReplyId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReply.VELLABEXReportId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReply.VELLABEXStatus));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReply.PayerId));
                    // FormDate is bound as DateTime, so the time of day is kept.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, vellabexReply.FormDate));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }
            
            private void WriteTblVELLABEXReplyMessage(List<TBLPPSREPLYMESSAGE> vellabexReplyMessageData)
            {
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                tblVELLABEXReplyMessage (VELLABEXREPLYID, VELLABEXROWID, MESSAGE)
                VALUES (?,?,?)", _dbConnection);
                // Messages carry the reply ID and row ID they refer to, and are stored without
                // further processing.
                foreach (TBLPPSREPLYMESSAGE vellabexReplyMessage in vellabexReplyMessageData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReplyMessage.VELLABEXReplyId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, vellabexReplyMessage.VELLABEXRowId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, vellabexReplyMessage.Message));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            private void WriteTblPU6Pack(List<TBLPU6PACK> pu6PackData)
            {
                // The pack key and the pack reference in tblPU6 are both bound as Int64, so their
                // stored types agree.
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                    tblPU6Pack (PU6PACKID, PACKNUM, PAYERID, UNN, PAYERNAME, PU6TYPE, YEAR, QUARTER, PaymentSum, ContributionSum, 
                        Contribution, PU6COUNT, ISECP, PORTALQUERYID, IMPDATE, CREATIONDATE, PAYEDYEAR, ASURPaidMonth1, ASURPaidMonth2, ASURPaidMonth3)
                VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", _dbConnection);
                foreach (TBLPU6PACK pu6Pack in pu6PackData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, pu6Pack.PU6PackId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6Pack.PackNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6Pack.PayerId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6Pack.UNN));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6Pack.PayerName));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6Pack.PU6Type));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6Pack.Year));
                    // Quarter is bound as Byte here, but as Int16 in tblPU6 and as Byte again in
                    // tblASURPaid.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Byte, pu6Pack.Quarter));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6Pack.PaymentSum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6Pack.ContributionSum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6Pack.Contribution));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6Pack.PU6Count));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6Pack.IsECP));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6Pack.PortalQueryId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, pu6Pack.ImpDate));
                    // The CREATIONDATE column is filled from the CreationTime property.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, pu6Pack.CreationTime));
                    // PayedYear is bound as Currency, like the three monthly ASUR amounts that
                    // follow.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6Pack.PayedYear));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6Pack.ASURPaidMonth1));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6Pack.ASURPaidMonth2));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6Pack.ASURPaidMonth3));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            private void WriteTblASURPaid(List<TBLASURPAID> asurPaidData)
            {
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                    tblASURPaid (Id, Year, Quarter, PAYEDYEAR, Month1, Month2, Month3, EditDate)
                VALUES (?,?,?,?,?,?,?,?)", _dbConnection);
                // Each payment record gives Year, Quarter, a yearly amount and three monthly
                // amounts, plus an edit timestamp.
                foreach (TBLASURPAID asurPaid in asurPaidData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, asurPaid.Id));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, asurPaid.Year));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Byte, asurPaid.Quarter));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, asurPaid.PayedYear));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, asurPaid.Month1));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, asurPaid.Month2));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, asurPaid.Month3));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, asurPaid.EditDate));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            /// <summary>
            /// Called twice per run with the same statement: once for the main set and once for the
            /// chunk.
            /// </summary>
            private void WriteTblPU6(List<tblPU6> pu6Data)
            {
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                tblPU6 (PU6ID, PU6PACKID,PUPID,PU6TYPE,PAYERID,ENSURANCENUM,LNAME,FNAME,MNAME,
                    YEAR,QUARTER,TARIFF,PaymentSum,ContributionSum,Contribution,ACTIVITYPERIODCOUNT,
                    CONTRIBUTIONCOUNT,FILLDATE,PHONE,ACTIVITYTYPECODE,PPSPROFESSIONID,PROFESSIONID,
                    PROFESSIONDETAILID,COMPLEXDOCTORCODE,IMPDATE,ISCANCEL,DOP,SPECIALMARK1,SPECIALMARK2,
                    PROFESSIONCODE,PROFESSIONSUBCODE,ISOKRB,BYCONCLUSION)
                VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", _dbConnection);
                // Identifiers PU6Id, PU6PackId and Pupid are Int64, while PayerId stays Int32 as
                // in the other tables.
                foreach (tblPU6 pu6 in pu6Data)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, pu6.PU6Id));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, pu6.PU6PackId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, pu6.Pupid));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.PU6Type));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6.PayerId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.EnsuranceNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.LName));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.FName));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.MName));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, pu6.Year));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, pu6.Quarter));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Decimal, pu6.Tariff));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6.PaymentSum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6.ContributionSum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, pu6.Contribution));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, pu6.ActivityPeriodCount));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, pu6.ContributionCount));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, pu6.FillDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.Phone));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.ActivityTypeCode));
                    // The PPSPROFESSIONID column is filled from VELLABEXProfessionId.
                    // UpdateIsOkrbFlagInPU6 later sets ISOKRB from whether this column is null,
                    // replacing the IsOKRB value bound below on every row.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6.VELLABEXProfessionId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6.ProfessionId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6.ProfessionDetailId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6.ComplexDoctorCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, pu6.ImpDate));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, pu6.IsCancel));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, pu6.DOP));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.SpecialMark1));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, pu6.SpecialMark2));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6.ProfessionCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, pu6.ProfessionSubCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, pu6.IsOKRB));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, pu6.ByConclusion));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            /// <summary>
            /// Called for both the main activity periods and the chunk. Each period refers to its
            /// declaration through PU6ID.
            /// </summary>
            private void WriteTblActivityPeriod(List<TBLPU6ACTIVITYPERIOD> actPeriodData)
            {
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                tblPU6ActivityPeriod (PU6AID, PU6ID, PUPID, PAYERID, DETEFROM, DATETO, 
                ACTIVITYTYPECODE, PROFESSIONCODETEXT, PROFESSIONCODE, PROFESSIONSUBCODE,
                PROFESSIONDETAILCODE, COMPLEXDOCTORCODE, ISOKRB, SPECIALMARK1, SPECIALMARK2,
                EXTRA1, EXTRA2, PPSPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID, ISCANCEL)
                VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", _dbConnection);
                foreach (TBLPU6ACTIVITYPERIOD actPeriod in actPeriodData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, actPeriod.PU6AId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, actPeriod.PU6Id));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, actPeriod.Pupid));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, actPeriod.PayerId));
                    // DateFrom goes into the DETEFROM column and DateTo into DATETO, both bound as
                    // DateTime.
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, actPeriod.DateFrom));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, actPeriod.DateTo));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, actPeriod.ActivityTypeCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, actPeriod.ProfessionCodeText));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, actPeriod.ProfessionCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, actPeriod.ProfessionSubCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, actPeriod.ProfessionDetailCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, actPeriod.ComplexDoctorCode));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Byte, actPeriod.IsOKRB));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, actPeriod.SpecialMark1));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, actPeriod.SpecialMark2));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, actPeriod.Extra1));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, actPeriod.Extra2));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, actPeriod.VELLABEXProfessionId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, actPeriod.ProfessionId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, actPeriod.ProfessionDetailId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, actPeriod.IsCancel));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            /// <summary>
            /// Called for both contribution sources. The TARIFF column is rounded to one decimal
            /// after both writes.
            /// </summary>
            private void WriteTblContribution(List<TBLPU6CONTRIBUTION> contribData)
            {
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                tblPU6Contribution (PU6CID, PU6ID, PUPID, PAYERID, YEAR, MONTH, PaymentSum, ContributionSum, TARIFF)
                VALUES (?,?,?,?,?,?,?,?,?)", _dbConnection);
                // One row per monthly contribution, linked to its declaration by PU6ID.
                foreach (TBLPU6CONTRIBUTION contrib in contribData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, contrib.PU6CId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, contrib.PU6Id));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, contrib.PUPID));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, contrib.PayerId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, contrib.Year));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int16, contrib.Month));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, contrib.PaymentSum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Currency, contrib.ContributionSum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Decimal, contrib.Tariff));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

            /// <summary>
            /// Person rows are written last, after every PU6 table has been filled.
            /// </summary>
            private void WriteTblPU6Person(List<TBLPU6PERSON> personData)
            {
                SQLiteCommand insertSQL = new SQLiteCommand(@"insert into 
                TBLPU6Person (PersonId, EnsuranceNum, lName, fName, mName)
                VALUES (?,?,?,?,?)", _dbConnection);
                foreach (TBLPU6PERSON person in personData)
                {
                    insertSQL.Parameters.Clear();
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int64, person.PersonId));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, person.EnsuranceNum));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, person.LName));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, person.FName));
                    insertSQL.Parameters.Add(CreateParam(System.Data.DbType.String, person.MName));
                    insertSQL.ExecuteNonQuery();
                }
                insertSQL.Dispose();
            }

        #endregion


        #region WRITE BINDINGS

            /// <summary>
            /// Gives each loaded report one tblVELLABEXReportAddition row stamped with today's
            /// date. The addition table was cleared just before this call.
            /// </summary>
            private void InsertImportDateForReports()
            {
                // Builds today's date with the time set to midnight. For example, a run at 14:30
                // stores 00:00 of that same day.
                DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // IDs are collected into a list first, so the reader is closed before any insert
                // runs on the same connection.
                List<long> reportNumsList = new List<long>();
                using (SQLiteCommand selectSQL = new SQLiteCommand("select VELLABEXReportId from tblVELLABEXReport", _dbConnection))
                {
                    using (SQLiteDataReader sqlite_datareader = selectSQL.ExecuteReader())
                    while (sqlite_datareader.Read())
                    {
                        // The value is read with GetDecimal and cast to long. Any fractional part
                        // is dropped, so 15.0 becomes 15.
                        reportNumsList.Add((long)sqlite_datareader.GetDecimal(0));
                    }
                }
                // An empty report table produces no addition rows. A separate insert command is
                // created and disposed for each ID.
                foreach (long reportNum in reportNumsList)
                {
                    using (SQLiteCommand insertSQL = new SQLiteCommand(@"insert into tblVELLABEXReportAddition (VELLABEXReportId, ImportDate) values (?, ?)", _dbConnection))
                    {
                        insertSQL.Parameters.Add(CreateParam(System.Data.DbType.Int32, reportNum));
                        insertSQL.Parameters.Add(CreateParam(System.Data.DbType.DateTime, dateTime));
                        insertSQL.ExecuteNonQuery();
                    }
                }
            }

            /// <summary>
            /// In report rows, replaces a ComplexDoctorCode of 0 with NULL and leaves every other
            /// value alone. For example, 0 becomes NULL and 5 stays 5.
            /// </summary>
            private void UpdateComplexDoctorCodeForReportRows()
            {
                using (SQLiteCommand cmd = _dbConnection.CreateCommand())
                {
                    cmd.CommandText = @"update tblVELLABEXReportRow set ComplexDoctorCode = null where ComplexDoctorCode = 0;";
                    cmd.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// For rows that have a professionId but a NULL SubCode, sets SubCode to 0. Rows with a
            /// NULL professionId keep their NULL SubCode, and existing SubCode values are
            /// unchanged. For example, professionId 12 with a NULL SubCode ends with SubCode 0.
            /// </summary>
            private void UpdateOkrbProfessionSubCodeForReportRows()
            {
                SQLiteCommand cmd = _dbConnection.CreateCommand();
                cmd.CommandText = @"update tblVELLABEXReportRow set SubCode = 0 where professionId is not null and subCode is null;";
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }

        #endregion


            /// <summary>
            /// Rounds the tariff column of the given table to one decimal place, so 12.36 becomes
            /// 12.4 and 7.04 becomes 7.0. SQLite round returns NULL for NULL, so empty tariffs stay
            /// empty. The table name is placed directly into the SQL text, and the callers here
            /// pass fixed names.
            /// </summary>
            private void RoundTariffs(string destTable)
            {
                SQLiteCommand cmd = _dbConnection.CreateCommand();
                cmd.CommandText = $"update {destTable} set tariff = round(tariff, 1);";
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }

            /// <summary>
            /// Deletes every row of the named table through the shared command, replacing whatever
            /// CommandText it held. Because it runs inside the open transaction, the delete is
            /// undone if a later step fails.
            /// </summary>
            private void ClearTable(SQLiteCommand cmd, string tblName)
            {
                cmd.CommandText = $@"delete from {tblName};";
                cmd.ExecuteNonQuery();
            }

            /// <summary>
            /// Recomputes isOkrb for every tblPU6 row: 1 where PPSProfessionId is null, 0
            /// otherwise. The two conditions are complementary, so no row is skipped and their
            /// order does not matter.
            /// </summary>
            private void UpdateIsOkrbFlagInPU6()
            {
                SQLiteCommand cmd = _dbConnection.CreateCommand();
                cmd.CommandText = @"update tblPU6 set isOkrb = 1 where PPSProfessionId is null;";
                cmd.ExecuteNonQuery();
                cmd.CommandText = @"update tblPU6 set isOkrb = 0 where PPSProfessionId is not null;";
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }

            /// <summary>
            /// Nulls the listed columns in every tblPU6Param row without deleting any rows. An
            /// empty table is left as it is.
            /// </summary>
            private void ClearPU6Params()
            {
                SQLiteCommand cmd = _dbConnection.CreateCommand();
                cmd.CommandText = @"update tblPU6Param set Phone = null, DefaultPU6Type = null, DefaultYear = null, DefaultQuarter = null, ChiefFIO = null;";
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }

            /// <summary>
            /// Wraps a value in an unnamed SQLiteParameter of the given DbType. Because there is no
            /// name, binding depends only on the order in which parameters are added to the
            /// command.
            /// </summary>
            private SQLiteParameter CreateParam(System.Data.DbType inputType, object inValue)
            {
                SQLiteParameter param = new SQLiteParameter(inputType);
                param.Value = inValue;
                return param;
            }

    }
}
