/*
 * Base class for commands that each run in one transaction. Execute opens and begins a connection,
 * runs the subclass's Execute(conn) and commits. On any exception it rolls back, logs and
 * rethrows, and it always closes the connection.
 */
using System;
using Common.Logger;
using Velnotra;
using strange.extensions.command.impl;

namespace Game
{
	public abstract class DatabaseCommand : Command
	{
		[Inject]
		public Database database { get; set; }
	
		public override void Execute ()
		{
			Connection conn = this.database.RequestConnection();
			Assertion.AssertNotNull(conn);
			conn.Open();
			conn.Begin();
			try
			{
				this.Execute(conn);
				conn.Commit();
			}
			catch (Exception e)
			{
				conn.Rollback();
				Logger.GetInstance().LogError(e.Message);
				Logger.GetInstance().LogError(e.StackTrace);
				throw e;
			}
			finally
			{
				conn.Close();
			}
		}
		
		protected abstract void Execute (Connection conn);
		
		protected static string EscapeSql(string value)
		{
			// Doubles single quotes, e.g. it's becomes it''s, for the quoted SQL literals the
			// subclasses build; null passes through.
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
