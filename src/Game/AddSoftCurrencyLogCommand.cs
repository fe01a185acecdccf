/*
 * Writes one soft-currency log row for profile 0 from the injected data. The action column stores
 * the action's Description text.
 */
using System;
using Velnotra;

namespace Game
{
	public class AddSoftCurrencyLogCommand : DatabaseCommand
	{
		private Record record = new Record(SoftCurrencyLogRd.GetInstance());
		
		[Inject]
		public SoftCurrencyLogData data { set; get; }
		
		protected override void Execute (Connection conn)
		{
			// The record is a reused field, so it is cleared before each insert.
			this.record.ClearAll();
			
			record.SetValue("profile_id", 0);
			record.SetValue("action", this.data.Action.Description);
			record.SetValue("value", this.data.Value);
			record.SetValue("actor_desc", this.data.Actor);
			record.Insert(conn);
		}
	}
}
