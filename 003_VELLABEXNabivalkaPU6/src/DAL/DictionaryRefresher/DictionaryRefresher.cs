/*
 * Declares three operations without implementing them, so subclasses supply the behavior. Each
 * takes a list of table names and a source and target connection. Nothing here opens, closes or
 * checks those connections.
 */
using System.Collections.Generic;
using System.Data;

namespace VELLABEX.Nabivalka.PU6.DAL.DictionaryRefresher
{
	public abstract class DictionaryRefresher
	{
		public abstract void UpdateTables(
			IEnumerable<string> tableList,
			IDbConnection sourceConnection,
			IDbConnection targetConnection);

		public abstract void UpdateTablesWithAutoIncrementId(
			IEnumerable<string> tableList,
			IDbConnection sourceConnection,
			IDbConnection targetConnection);

		public abstract void UpdateTablesWithOnlySourceColumns(
			IEnumerable<string> tableList,
			IDbConnection sourceConnection,
			IDbConnection targetConnection);
	}
}
