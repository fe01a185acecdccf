/*
 * A plain-object ISomeManager whose DoManagement only writes a debug log line.
 */
using UnityEngine;

namespace Game
{
	public class ManagerAsNormalClass : ISomeManager
	{
		public ManagerAsNormalClass()
		{
		}
		public void DoManagement()
		{
			Debug.Log("Manager implemented as a normal class");
		}
	}
}
