/*
 * Stores and loads PU6 contribution rows in the SQLite table tblPU6Contribution, mapping each row
 * to a ContributionDTO and back. Reads run on the connection from GetConnection, while writes run
 * on a connection and transaction supplied by the caller, so several writes can commit or roll
 * back together. SaveContribution assigns the row key itself by reading the current maximum key
 * and adding one, then inserts the row. Fields marked null in the DTO are written as DBNull, and
 * NULL columns are read back as the DTO's null marker for that field.
 */
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    /// <summary>
    /// Data access for contribution rows that belong to one PU6 record, identified by PU6Id.
    /// </summary>
    public class ContributionDB : BaseDB
    {
        /// <summary>
        /// The column order here sets the ordinals 0 to 8 that ParseReader reads, so any change to
        /// this list must also change ParseReader.
        /// </summary>
        public static string selectCommandByPU6Id = @"select PU6CID, PU6ID, PUPID, PAYERID, YEAR, MONTH, 
            PAYMENTSUM, CONTRIBUTIONSUM, TARIFF from tblPU6Contribution where PU6Id = @PU6Id;";
        
        /// <summary>
        /// The key PU6CID is supplied by the caller rather than generated by the database;
        /// SaveContribution computes it before this insert runs.
        /// </summary>
        public static string insertCommand = @"insert into tblPU6Contribution (PU6CID, PU6ID, PUPID, PAYERID, YEAR, MONTH, 
            PAYMENTSUM, CONTRIBUTIONSUM, TARIFF) 
            values (@PU6CID, @PU6ID, @PUPID, @PAYERID, @YEAR, @MONTH,  
            @PAYMENTSUM, @CONTRIBUTIONSUM, @TARIFF);";

        public static string updateCommand = @"update tblPU6Contribution set PU6ID = @PU6Id, 
            PUPID = @PUPId, PAYERID = @PayerId, YEAR = @Year, MONTH = @Month, 
            PAYMENTSUM = @PaymentSum, CONTRIBUTIONSUM = @ContributionSum, TARIFF = @Tariff 
            where PU6CID = @PU6CId;";

        public static string deleteCommand = "delete from tblPU6Contribution where PU6CID = @PU6CId;";

        public static string isExitsContribution = "select count(*) from tblPU6Contribution where PU6CId = @PU6CId";

        public static string getMaxPU6CIdCommand = $"select max(PU6CId) from tblPU6Contribution;";

        /// <summary>
        /// Removes every contribution of one PU6 record at once, not a single row.
        /// </summary>
        public static string deleteContributionsByPU6Id = @"delete from tblPU6Contribution where PU6Id = @PU6Id;";
        /// <summary>
        /// Returns all contributions of the given PU6 record in the order the reader yields them,
        /// or an empty list when none match.
        /// </summary>
        public List<ContributionDTO> GetContributions(long pu6Id)
        {
            List<ContributionDTO> retval = new List<ContributionDTO>();
            
            // No transaction is passed here, so rows written but not yet committed in another
            // transaction may not be visible to this read.
            using (SQLiteCommand dbCommand = new SQLiteCommand(selectCommandByPU6Id, GetConnection()))
            {
                dbCommand.Parameters.Add(CreateInputParameter("@PU6Id", DbType.Int64, pu6Id));
                using (SQLiteDataReader dr = dbCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        ContributionDTO contribution = ParseReader(dr);
                        retval.Add(contribution);
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// The DTO is changed in place: its PU6CId is overwritten with the new key, and the same
        /// instance is returned. The max lookup and the insert use the same connection and
        /// transaction, so both take part in the caller's commit or rollback.
        /// </summary>
        public ContributionDTO SaveContribution(ContributionDTO contributionDTO, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            // Stays 0 when the table is empty, because max over no rows returns NULL.
            long MaxNumber = 0;
            using (SQLiteCommand dbCommand = new SQLiteCommand(getMaxPU6CIdCommand, connection, transaction))
            {
                using (SQLiteDataReader dr = dbCommand.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // max returns a single row, so this loop runs once; a NULL result is
                        // treated as 0.
                        MaxNumber = dr.IsDBNull(0) ? 0 : dr.GetInt64(0);
                    }
                }
            }
            // For example, a stored maximum of 41 gives the new row the key 42, and an empty table
            // gives it the key 1.
            contributionDTO.PU6CId = MaxNumber + 1;
            InsertContribution(contributionDTO, connection, transaction);
            return contributionDTO;
        }
        /// <summary>
        /// Each value is bound as DBNull when the DTO marks it as null, so the column stores NULL
        /// and is not given the DTO's marker value.
        /// </summary>
        private void InsertContribution(ContributionDTO contribution, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            using (SQLiteCommand dbCommand = new SQLiteCommand(insertCommand, connection, transaction))
            {
                dbCommand.Parameters.Add(CreateInputParameter("@PU6CID", DbType.Int64, ContributionDTO.IsNullValue(contribution.PU6CId) ? DBNull.Value : (object)contribution.PU6CId));
                dbCommand.Parameters.Add(CreateInputParameter("@PU6ID", DbType.Int64, ContributionDTO.IsNullValue(contribution.PU6Id) ? DBNull.Value : (object)contribution.PU6Id));
                dbCommand.Parameters.Add(CreateInputParameter("@PUPID", DbType.Int64, ContributionDTO.IsNullValue(contribution.PUPId) ? DBNull.Value : (object)contribution.PUPId));
                dbCommand.Parameters.Add(CreateInputParameter("@PAYERID", DbType.Int32, ContributionDTO.IsNullValue(contribution.PayerId) ? DBNull.Value : (object)contribution.PayerId));
                dbCommand.Parameters.Add(CreateInputParameter("@YEAR", DbType.Int32, ContributionDTO.IsNullValue(contribution.Year) ? DBNull.Value : (object)contribution.Year));
                dbCommand.Parameters.Add(CreateInputParameter("@MONTH", DbType.Int32, ContributionDTO.IsNullValue(contribution.Month) ? DBNull.Value : (object)contribution.Month));
                dbCommand.Parameters.Add(CreateInputParameter("@PAYMENTSUM", DbType.Decimal, ContributionDTO.IsNullValue(contribution.PaymentSum) ? DBNull.Value : (object)contribution.PaymentSum));
                dbCommand.Parameters.Add(CreateInputParameter("@CONTRIBUTIONSUM", DbType.Decimal, ContributionDTO.IsNullValue(contribution.ContributionSum) ? DBNull.Value : (object)contribution.ContributionSum));
                dbCommand.Parameters.Add(CreateInputParameter("@TARIFF", DbType.Decimal, ContributionDTO.IsNullValue(contribution.Tariff) ? DBNull.Value : (object)contribution.Tariff));
                dbCommand.ExecuteNonQuery();
            }
        }
        private void UpdateContribution(ContributionDTO contribution, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            using (SQLiteCommand dbCommand = new SQLiteCommand(updateCommand, connection, transaction))
            {
                dbCommand.Parameters.Add(CreateInputParameter("@PU6CID", DbType.Int64, ContributionDTO.IsNullValue(contribution.PU6CId) ? DBNull.Value : (object)contribution.PU6CId));
                dbCommand.Parameters.Add(CreateInputParameter("@PU6ID", DbType.Int64, ContributionDTO.IsNullValue(contribution.PU6Id) ? DBNull.Value : (object)contribution.PU6Id));
                dbCommand.Parameters.Add(CreateInputParameter("@PUPID", DbType.Int64, ContributionDTO.IsNullValue(contribution.PUPId) ? DBNull.Value : (object)contribution.PUPId));
                dbCommand.Parameters.Add(CreateInputParameter("@PAYERID", DbType.Int32, ContributionDTO.IsNullValue(contribution.PayerId) ? DBNull.Value : (object)contribution.PayerId));
                dbCommand.Parameters.Add(CreateInputParameter("@YEAR", DbType.Int32, ContributionDTO.IsNullValue(contribution.Year) ? DBNull.Value : (object)contribution.Year));
                dbCommand.Parameters.Add(CreateInputParameter("@MONTH", DbType.Int32, ContributionDTO.IsNullValue(contribution.Month) ? DBNull.Value : (object)contribution.Month));
                dbCommand.Parameters.Add(CreateInputParameter("@PAYMENTSUM", DbType.Decimal, ContributionDTO.IsNullValue(contribution.PaymentSum) ? DBNull.Value : (object)contribution.PaymentSum));
                dbCommand.Parameters.Add(CreateInputParameter("@CONTRIBUTIONSUM", DbType.Decimal, ContributionDTO.IsNullValue(contribution.ContributionSum) ? DBNull.Value : (object)contribution.ContributionSum));
                dbCommand.Parameters.Add(CreateInputParameter("@TARIFF", DbType.Decimal, ContributionDTO.IsNullValue(contribution.Tariff) ? DBNull.Value : (object)contribution.Tariff));
                dbCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Uses the caller's transaction, so the deletion is undone if that transaction rolls back.
        /// </summary>
        public void DeleteContributions(long pu6Id, SQLiteConnection con,  SQLiteTransaction transaction)
        {
            using (SQLiteCommand dbCommand = new SQLiteCommand(deleteContributionsByPU6Id, con, transaction))
            {
                dbCommand.Parameters.Add(CreateInputParameter("@PU6Id", DbType.Int64, pu6Id));
                dbCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Builds a DTO from the current reader row; a NULL column is replaced by the DTO's null
        /// marker for that field's type, which keeps NULLs symmetric with how InsertContribution
        /// writes them.
        /// </summary>
        private ContributionDTO ParseReader(SQLiteDataReader reader)
        {
            ContributionDTO retval = new ContributionDTO();
            // GetNullValue takes the field's current value only to select the overload that
            // matches its type.
            retval.PU6CId = reader.IsDBNull(0) ? ContributionDTO.GetNullValue(retval.PU6CId) : reader.GetInt64(0);
            retval.PU6Id = reader.IsDBNull(1) ? ContributionDTO.GetNullValue(retval.PU6Id) : reader.GetInt64(1); 
            retval.PUPId = reader.IsDBNull(2) ? ContributionDTO.GetNullValue(retval.PUPId) : reader.GetInt64(2); 
            retval.PayerId = reader.IsDBNull(3) ? ContributionDTO.GetNullValue(retval.PayerId) : reader.GetInt32(3);
            // Year and Month are read as 16-bit integers here, although the insert binds them as
            // 32-bit integers.
            retval.Year = reader.IsDBNull(4) ? ContributionDTO.GetNullValue(retval.Year) : reader.GetInt16(4); 
            retval.Month = reader.IsDBNull(5) ? ContributionDTO.GetNullValue(retval.Month) : reader.GetInt16(5);
            retval.PaymentSum = reader.IsDBNull(6) ? ContributionDTO.GetNullValue(retval.PaymentSum) : reader.GetDecimal(6); 
            retval.ContributionSum = reader.IsDBNull(7) ? ContributionDTO.GetNullValue(retval.ContributionSum) : reader.GetDecimal(7); 
            retval.Tariff = reader.IsDBNull(8) ? ContributionDTO.GetNullValue(retval.Tariff) : reader.GetDecimal(8);
            return retval;
        }
    }
}
